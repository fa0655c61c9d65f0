/*
 * Exercises the five board windows through their real controls. Plug.Started creates the windows
 * once, and every test shares them; each test resets Module1 and hides all the windows at its end.
 * Window maps a board number to its window (5 stepper, 10 5LPT, 4 MK44, 6 ISOBOB, any other the
 * plain dialog). Control finds a control by name anywhere in a form. Tests set Module1's words and
 * flags, let the window's code run, then read back images, colours and fields.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using TELVATIX;
using Xunit;

// The five board windows: opened from the host's menu item, their handlers, their refresh and the
// input-function grid.
public unsafe class WindowTests : IDisposable
{
	internal static Form[] Windows => new Form[] { MG.xyzDemoDialog, MG.UC300stepperio, MG.UC3005lpt, MG.MK44A, MG.ISOBOB };

	internal static Form Window(int board) => board == 5 ? MG.UC300stepperio : board == 10 ? MG.UC3005lpt : board == 4 ? MG.MK44A : board == 6 ? (Form)MG.ISOBOB : MG.xyzDemoDialog;

	/// <summary>
	/// Single throws unless the form holds exactly one control of that name.
	/// </summary>
	internal static T Control<T>(Form form, string name) where T : Control => (T)form.Controls.Find(name, true).Single();

	public static TheoryData<int> Boards => new TheoryData<int> { 5, 10, 4, 6, 0 };

	public WindowTests()
	{
		// Creates the windows only on the first run; every run resets Module1 and the blocks.
		Plug.Started();
	}

	public void Dispose()
	{
		// Hidden, not closed, so the next test reuses the same windows.
		foreach (Form form in Windows)
			form.Visible = false;
	}

	[Theory]
	[MemberData(nameof(Boards))]
	public void MenuOpensTheBoardsWindow(int board)
	{
		Module1.MBNUM = board;
		Module1.piNotify(Module1.menuStart);
		// Exactly one window is visible: the one Window gives for MBNUM.
		Assert.Equal(new[] { Window(board) }, Windows.Where(form => form.Visible));
		Window(board).Close();
		Assert.False(Window(board).Visible);
		Assert.False(Window(board).IsDisposed);
	}

	// Each window's step rate, prescaler, first DRO box and spindle override box (where it has one)
	// reach Module1's functions for it.
	[Theory]
	[MemberData(nameof(Boards))]
	public void WiredHandlersReachModule1(int board)
	{
		Form form = Window(board);
		form.Show();
		ComboBox rate = Control<ComboBox>(form, "comboBox1");
		// Index 2 on a shown window raises one message box, sets MaxStepRate to 2 and puts 25000
		// on the first axis.
		Assert.Equal(1, Plug.ClosingMessageBoxes(() => rate.SelectedIndex = 2));
		Assert.Equal(2, Module1.MaxStepRate);
		Assert.Equal(25000.0, *(double*)(Plug.P + 2384280));
		Control<TextBox>(form, "textBox1").Text = "7";
		Assert.Equal(7, Module1.IndexPrescale);
		TextBox dro = Control<TextBox>(form, "textBox2");
		dro.Text = "1500";
		Assert.Equal(1500, Module1.UserDROAnIn1);
		// Non-digits store 0 and turn the box red.
		dro.Text = "15x";
		Assert.Equal(0, Module1.UserDROAnIn1);
		Assert.Equal(Color.Red, dro.BackColor);
		if (form.Controls.Find("checkBox1", true).SingleOrDefault() is CheckBox analog)
		{
			Module1.SROIn = false;
			// Taking spindle override from analog sets SROIn and disables the first DRO box.
			analog.Checked = true;
			Assert.True(Module1.SROIn && !dro.Enabled);
		}
	}

	// An output and an input lamp follow their bit ((n-1)%16 of word (n-1)/16, n from the board's
	// table), a status lamp its flag.
	[Theory]
	[InlineData(10, "L2Out1", "L1Inp13")]
	[InlineData(4, "L5Out26", "L4Inp33")]
	[InlineData(5, "L1Out3", "L1Inp8")]
	[InlineData(6, "L1Out12", "L1Inp15")]
	[InlineData(0, "Out41", "Inp54")]
	public void RefreshShowsTheWords(int board, string output, string input)
	{
		Func<int, int, int> konvOut = board == 10 ? Module1.LPTKonvOut : board == 4 ? Module1.MK44KonvOut : board == 6 ? Module1.ISOBOBKonvOut : board == 5 ? (pin, port) => Module1.StepperKonvOut(pin) : (Func<int, int, int>)((pin, port) => pin);
		Func<int, int, int> konvInp = board == 10 ? Module1.LPTKonvInp : board == 4 ? Module1.MK44KonvInp : board == 6 ? Module1.ISOBOBKonvInp : board == 5 ? (pin, port) => Module1.StepperKonvInp(pin) : (Func<int, int, int>)((pin, port) => pin);
		// A lamp's name carries the port at index 1 and the pin from index 5, so "L4Inp33" is port
		// 4, pin 33; the plain dialog's lamps are numbered 41 and 54 outright.
		int o = board == 0 ? 41 : konvOut(int.Parse(output.Substring(5)), output[1] - '0');
		int i = board == 0 ? 54 : konvInp(int.Parse(input.Substring(5)), input[1] - '0');
		Form form = Window(board);
		form.Show();
		Module1.MBNUM = board;
		Module1.USBconnect = true;
		foreach (bool set in new[] { true, false })
		{
			// When set, only the lamp's bit is 1; when cleared, every bit but it is 1. For output
			// 41, (41-1)/16 = 2 and (41-1)%16 = 8, so it is bit 8 of OutS3.
			int[] words = Enumerable.Repeat(set ? 0 : 65535, 4).ToArray();
			words[(o - 1) / 16] ^= 1 << ((o - 1) % 16);
			Module1.OutS1 = words[0];
			Module1.OutS2 = words[1];
			Module1.OutS3 = words[2];
			words = Enumerable.Repeat(set ? 0 : 65535, 4).ToArray();
			words[(i - 1) / 16] ^= 1 << ((i - 1) % 16);
			Module1.INPA = words[0];
			Module1.INPB = words[1];
			Module1.INPC = words[2];
			Module1.INPD = words[3];
			Module1.Jog = set;
			Module1.InOutMonitor();
			Assert.Same(set ? BoardLayout.Bekapcs : BoardLayout.Kikapcs, Control<PictureBox>(form, output).Image);
			Assert.Same(set ? BoardLayout.InpOn : BoardLayout.InpOff, Control<PictureBox>(form, input).Image);
			Assert.Equal(set ? Color.Red : Color.LightGray, Control<PictureBox>(form, "JogLampa").BackColor);
		}
	}

	// A click on a row's negate cell flips its negation; once the grid was disabled and enabled
	// again, which leaves it no current cell, a click that sets none changes nothing.
	[Theory]
	[InlineData(10)]
	[InlineData(4)]
	public void NegateClickFlipsTheCurrentRowAndNothingWithoutOne(int board)
	{
		Form form = Window(board);
		form.Show();
		DataGridView grid = Control<DataGridView>(form, "dataGridView1");
		CheckBox enabled = Control<CheckBox>(form, "checkBox4");
		// OnCellMouseClick is protected, so reflection raises a click in column 3, row 0, without
		// a mouse.
		MethodInfo onClick = typeof(DataGridView).GetMethod("OnCellMouseClick", BindingFlags.Instance | BindingFlags.NonPublic);
		Action click = () => onClick.Invoke(grid, new object[] { new DataGridViewCellMouseEventArgs(3, 0, 0, 0, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0)) });
		enabled.Checked = true;
		grid.CurrentCell = grid.Rows[0].Cells[3];
		click();
		Assert.True(Module1.Negate[0]);
		enabled.Checked = false;
		// Disabling and re-enabling the grid through checkBox4 leaves it without a current cell.
		enabled.Checked = true;
		Assert.Null(grid.CurrentCell);
		click();
		Assert.True(Module1.Negate[0]);
	}

	// While IPFE is set, a row's function (1 stop, 2 reset) runs when its input turns active,
	// negation (CheckNegate toggles it) applied; not while it stays active.
	[Theory]
	[InlineData(true, false, 1, false, true, true)]
	[InlineData(true, false, 2, false, true, true)]
	[InlineData(true, true, 1, true, false, true)]
	[InlineData(true, false, 1, true, true, false)]
	[InlineData(true, true, 1, false, true, false)]
	[InlineData(false, false, 1, false, true, false)]
	public void GridFunctionRunsWhenItsInputTurnsActive(bool ipfe, bool negate, int function, bool before, bool after, bool runs)
	{
		Module1.MBNUM = 10;
		Module1.USBconnect = true;
		Module1.IPFE = ipfe;
		if (Module1.Negate[0] == negate)
			Module1.CheckNegate(0);
		Assert.Equal(negate, Module1.CheckNegate(0));
		Module1.CellFunctionChange(0, function);
		int n = Module1.LPTKonvInp(2, 1);
		// Two monitor passes, before and then after: the function can run only on the second, when
		// the input goes from inactive to active.
		foreach (bool high in new[] { before, after })
		{
			Module1.Stop = Module1.ParamLoad = false;
			Module1.INPA = Module1.INPB = Module1.INPC = Module1.INPD = 0;
			// Inputs are counted from 1 and INPC starts at board input 33, so n - 33 is the pin's
			// bit.
			if (high)
				Module1.INPC = 1 << (n - 33);
			Module1.InOutMonitor();
		}
		Assert.Equal("L1Inp2", MG.UC3005lpt.dataGridView1.Rows[0].Tag);
		Assert.Equal(runs, Module1.Stop);
		Assert.Equal(runs && function == 2, Module1.ParamLoad);
	}
}
