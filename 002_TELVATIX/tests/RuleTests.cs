using System;
using System.Drawing;
using System.Windows.Forms;
using Xunit;

// The rules the jobs rest on.
public unsafe class RuleTests : IDisposable
{
	public void Dispose()
	{
		foreach (Form form in WindowTests.Windows)
			if (form != null)
				form.Visible = false;
	}

	// Each board's KonvOut table names, for a port and pin, the output whose bit OutCheck copies
	// into the host's record for that pin (SetOut on board 10, SetOutN on boards 4 and 6).
	[Theory]
	[InlineData(10)]
	[InlineData(4)]
	[InlineData(6)]
	public void KonvOutTableMatchesOutCheckBits(int board)
	{
		Plug.Reset();
		Module1.MBNUM = board;
		Func<int, int, int> konv = board == 10 ? Module1.LPTKonvOut : board == 4 ? (Func<int, int, int>)Module1.MK44KonvOut : Module1.ISOBOBKonvOut;
		byte* record = Plug.E + 165440 + 7 * 5;
		for (int port = 1; port <= 5; port++)
		{
			for (int pin = 1; pin <= 33; pin++)
			{
				int n = konv(pin, port);
				record[0] = 1;
				record[1] = (byte)pin;
				record[2] = (byte)port;
				record[3] = (byte)(board == 10 ? 1 : 0);
				foreach (bool set in new[] { true, false })
				{
					int[] words = new int[3];
					for (int w = 0; w < 3; w++)
						words[w] = set ? 0 : 65535;
					if (n > 0)
						words[(n - 1) / 16] ^= 1 << ((n - 1) % 16);
					Module1.OutS1 = words[0];
					Module1.OutS2 = words[1];
					Module1.OutS3 = words[2];
					record[4] = 2;
					Module1.OutCheck();
					Assert.True((n == 0 ? 2 : set ? 1 : 0) == record[4], "port " + port + " pin " + pin + " output " + n);
				}
			}
		}
	}

	// A DRO box takes digits from 1000 to 2255 into its field (0-3 UserDROAnIn1-4, 4-7
	// UserDROAnOut1-4), else turns red and stores 0; the window (0 default, 1 5LPT, 2 stepper,
	// 3 MK44, 4 ISOBOB) leaves the fields it lacks alone.
	[Theory]
	[InlineData(0, 0)]
	[InlineData(10, 1)]
	[InlineData(5, 2)]
	[InlineData(4, 3)]
	[InlineData(6, 4)]
	public void DroBoxesTakeDigitsFrom1000To2255(int board, int window)
	{
		Plug.Started();
		Form form = WindowTests.Window(board);
		int[] fields = window == 0 ? new[] { 0, 1, 2, 3, 4, 5, 6, 7 } : new[] { 0, 1, 4, 5 };
		for (int i = 0; i < fields.Length; i++)
		{
			TextBox box = WindowTests.Control<TextBox>(form, "textBox" + (i + 2));
			box.Text = ""; // text another test left in it would fire no change
			foreach (string text in new[] { "1000", "999", "2255", "2256", "1000", "", "2255", "1x00" })
			{
				box.Text = text;
				int expected = text == "2255" || text == "1000" ? int.Parse(text) : 0;
				Assert.Equal(expected, new[] { Module1.UserDROAnIn1, Module1.UserDROAnIn2, Module1.UserDROAnIn3, Module1.UserDROAnIn4, Module1.UserDROAnOut1, Module1.UserDROAnOut2, Module1.UserDROAnOut3, Module1.UserDROAnOut4 }[fields[i]]);
				Assert.Equal(expected == 0 ? Color.Red : SystemColors.Window, box.BackColor);
			}
		}
		if (window == 0)
			return;
		Module1.UserDROAnIn3 = Module1.UserDROAnIn4 = Module1.UserDROAnOut3 = Module1.UserDROAnOut4 = 1500;
		foreach (int field in new[] { 2, 3, 6, 7 })
			Module1.OemDroChange(field, window);
		Assert.Equal(new[] { 1500, 1500, 1500, 1500 }, new[] { Module1.UserDROAnIn3, Module1.UserDROAnIn4, Module1.UserDROAnOut3, Module1.UserDROAnOut4 });
		Module1.UserDROAnIn3 = Module1.UserDROAnIn4 = Module1.UserDROAnOut3 = Module1.UserDROAnOut4 = 0;
	}

	// IndexChange to IndexChange4: the prescaler takes 1 to 999; out of range or non-digits put
	// 1 in it and in the box, an empty box with a message.
	[Theory]
	[MemberData(nameof(WindowTests.Boards), MemberType = typeof(WindowTests))]
	public void PrescalerOutsideOneTo999FallsBackToOne(int board)
	{
		Plug.Started();
		TextBox box = WindowTests.Control<TextBox>(WindowTests.Window(board), "textBox1");
		foreach (string text in new[] { "999", "1000", "0", "5x", "" })
		{
			Module1.IndexPrescale = 50;
			Assert.Equal(text == "" ? 1 : 0, Plug.ClosingMessageBoxes(() => box.Text = text));
			Assert.Equal(text == "999" ? 999 : 1, Module1.IndexPrescale);
			Assert.Equal(text == "999" ? "999" : "1", box.Text);
		}
	}

	// Klikk to KlikkMK44: a hidden window's step rate changes nothing; a shown one's asks for a
	// restart and puts the rate (no choice clamped to 100 kHz) on the seven axes, reloading and
	// stopping the host.
	[Theory]
	[MemberData(nameof(WindowTests.Boards), MemberType = typeof(WindowTests))]
	public void StepRateIsTakenFromAShownWindowOnly(int board)
	{
		Plug.Started();
		Form form = WindowTests.Window(board);
		ComboBox rate = WindowTests.Control<ComboBox>(form, "comboBox1");
		double* rates = (double*)(Plug.P + 2384280);
		Module1.MaxStepRate = 9;
		Assert.Equal(0, Plug.ClosingMessageBoxes(() => { rate.SelectedIndex = 2; rate.SelectedIndex = 0; }));
		Assert.True(Module1.MaxStepRate == 9 && !Module1.ParamLoad && Plug.E[166367] == 0 && rates[0] == 0);
		form.Show();
		foreach (int index in new[] { 1, -1 })
		{
			Module1.ParamLoad = false;
			Plug.E[166367] = 0;
			Assert.Equal(1, Plug.ClosingMessageBoxes(() => rate.SelectedIndex = index));
			Assert.Equal(index == 1 ? 1 : 0, Module1.MaxStepRate);
			for (int axis = 0; axis < 7; axis++)
				Assert.Equal(index == 1 ? 50000.0 : 100000.0, rates[axis]);
			Assert.True(Module1.ParamLoad);
			Assert.Equal(1, Plug.E[166367]);
		}
	}
}
