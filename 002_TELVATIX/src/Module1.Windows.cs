using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using TELVATIX;

/// <summary>
/// The refresh of part 002's board windows (InOutMonitor picks one by MBNUM) and the input-function
/// grid's rules.
/// </summary>
internal partial class Module1
{
	// The grid's functions: only actions Module1 already performs (a stop as piNotify(10), piReset).
	internal static readonly string[] InputFunctions = { "None", "Stop", "Reset" };

	// A grid row each: its negation, its function's index, and whether it was active last update.
	internal static bool[] Negate = new bool[64];
	internal static int[] InputFunction = new int[64];
	internal static bool[] InputWasActive = new bool[64];

	internal static void NormalWindows() => BoardWindows(MG.xyzDemoDialog, (pin, port) => pin, (pin, port) => pin);

	internal static void LPTWindows() => BoardWindows(MG.UC3005lpt, LPTKonvOut, LPTKonvInp);

	internal static void MK44Windows() => BoardWindows(MG.MK44A, MK44KonvOut, MK44KonvInp);

	internal static void StepperWindows() => BoardWindows(MG.UC300stepperio, (pin, port) => StepperKonvOut(pin), (pin, port) => StepperKonvInp(pin));

	internal static void ISOBOBWindows() => BoardWindows(MG.ISOBOB, ISOBOBKonvOut, ISOBOBKonvInp);

	/// <summary>
	/// True when line n is set in its word: bit (n-1)%16 of word (n-1)/16, the bits OutCheck uses.
	/// 0 is no line.
	/// </summary>
	internal static bool LineHigh(int n, params int[] words) => n > 0 && n <= words.Length * 16 && ((words[(n - 1) / 16] >> ((n - 1) % 16)) & 1) != 0;

	// Whether a lamp's line (named L<port>Out<pin>, L<port>Inp<pin>, Out<n> or Inp<n>) is high,
	// through the board's tables.
	private static bool LampHigh(Match m, Func<int, int, int> konvOut, Func<int, int, int> konvInp)
	{
		int port = m.Groups[1].Success ? int.Parse(m.Groups[1].Value) : 0;
		int pin = int.Parse(m.Groups[3].Value);
		if (m.Groups[2].Value == "Out")
			return LineHigh(konvOut(pin, port), OutS1, OutS2, OutS3);
		return LineHigh(konvInp(pin, port), INPA, INPB, INPC, INPD);
	}

	private static IEnumerable<Control> AllControls(Control parent) => parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(AllControls(c)));

	private static Control Find(Form form, string name) => form.Controls.Find(name, true).FirstOrDefault();

	/// <summary>
	/// Refreshes a board's window, as part 001's InOutMonitor does its dialog: the output and input
	/// lamps from their words, the status lamps, the spindle, position, buffer, error and time
	/// figures and whether the controller is connected. The input functions run while it is hidden.
	/// </summary>
	internal static unsafe void BoardWindows(Form form, Func<int, int, int> konvOut, Func<int, int, int> konvInp)
	{
		if (form == null)
			return;
		if (Find(form, "dataGridView1") is DataGridView grid)
			RunInputFunctions(grid, konvOut, konvInp);
		if (!form.Visible)
			return;
		foreach (Control control in AllControls(form))
		{
			Match m = BoardLayout.LampName.Match(control.Name);
			if (m.Success && control is PictureBox lamp)
			{
				bool output = m.Groups[2].Value == "Out";
				Image image = LampHigh(m, konvOut, konvInp) ? (output ? BoardLayout.Bekapcs : BoardLayout.InpOn) : (output ? BoardLayout.Kikapcs : BoardLayout.InpOff);
				if (lamp.Image != image)
					lamp.Image = image;
			}
		}

		byte* engine = (byte*)Engine;
		byte* planner = (byte*)MainPlanner;
		bool estop = engine[166367] != 0;
		int dwell = *(int*)(engine + 166476);
		bool idle = !HRUN && !estop;
		bool[] status = { idle && dwell == 0, !idle && !estop, Jog, dwell != 0, Home, estop, SZLIMIT, HLIMIT, BackLash, ProbeJB };
		for (int i = 0; i < status.Length; i++)
			Find(form, BoardLayout.StatusLamps[i]).BackColor = status[i] ? Color.Red : Color.LightGray;

		// The spindle factor shows as a whole percent, 0 when either planner flag is clear; the
		// buffer counts out of 850.
		int spindle = planner[1175696] == 0 || planner[1175733] == 0 ? 0 : (int)(*(double*)(planner + 1176624) * 100d);
		int fill = Math.Min(ZbuffT * 100 / 850, 100);
		string[] figures = { "label4", spindle + "%", "label9", Xp16.ToString(), "label10", Yp16.ToString(), "label11", Zp16.ToString(), "label21", Ap16.ToString(), "label35", Bp16.ToString(), "label37", Cp16.ToString(), "label12", fill + "%", "label13", (TxErr + RxErr1 + RxErr2).ToString(), "label36", Time.ToString() };
		for (int i = 0; i < figures.Length; i += 2)
			Find(form, figures[i]).Text = figures[i + 1];
		((ProgressBar)Find(form, "progressBar1")).Value = Math.Min(Math.Max(ZbuffT, 0), 850);
		((StatusStrip)Find(form, "statusStrip1")).Items["UC300Status"].Text = USBconnect ? "Controller connected" : "Controller not connected";
	}

	/// <summary>
	/// Shows each grid row's input state and, while IPFE is set, runs the row's function when its
	/// input turns active (negation applied).
	/// </summary>
	internal static void RunInputFunctions(DataGridView grid, Func<int, int, int> konvOut, Func<int, int, int> konvInp)
	{
		for (int row = 0; row < grid.Rows.Count && row < Negate.Length; row++)
		{
			bool high = LampHigh(BoardLayout.LampName.Match((string)grid.Rows[row].Tag), konvOut, konvInp);
			DataGridViewCell state = grid.Rows[row].Cells[2];
			if (state.Value != (high ? BoardLayout.InpOn : BoardLayout.InpOff))
				state.Value = high ? BoardLayout.InpOn : BoardLayout.InpOff;
			bool active = high != Negate[row];
			if (IPFE && active && !InputWasActive[row])
				RunInputFunction(InputFunction[row]);
			InputWasActive[row] = active;
		}
	}

	internal static void RunInputFunction(int function)
	{
		if (function == 1)
			piNotify(10);
		else if (function == 2)
			piReset();
	}

	/// <summary>Flips the row's negation and returns it.</summary>
	internal static bool CheckNegate(int row)
	{
		Negate[row] = !Negate[row];
		return Negate[row];
	}

	/// <summary>Sets the row's function by its index in InputFunctions; -1 or 0 is none.</summary>
	internal static void CellFunctionChange(int row, int index)
	{
		InputFunction[row] = Math.Max(index, 0);
	}
}
