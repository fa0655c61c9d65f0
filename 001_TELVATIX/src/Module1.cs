/*
 * Links two externally owned memory blocks, Engine and MainPlanner, which are read and written
 * through raw pointers at fixed byte offsets, to a USB device and its status dialog. piNotify
 * turns notification ids into static flags such as Stop, SpindleOn and ParamLoad for other code to
 * act on, and piDoDwell writes a dwell count into the engine. MyUpdate refreshes the dialog
 * through InOutMonitor, may send command 20, then calls SendBlock nine times. GetOut, OutCheck and
 * SetOut map output records to bits of a 16-bit word through OutputPinMask, while GetInp and
 * InpCheck map input records to bits of inp. Every offset depends on the layout of those blocks,
 * so a layout change must be matched here.
 */
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;

internal partial class Module1
{
	/// <summary>
	/// Zeroes the planner's override double (the value InOutMonitor shows as a percentage) and the
	/// byte it is gated by. Sends command 6 only when USB output is enabled, then writes four
	/// settings back to the profile; if Load fails, nothing is saved.
	/// </summary>
	internal static unsafe void piStopPlug()
	{
		byte* planner = (byte*)MainPlanner;
		*(double*)(planner + 1176624) = 0d;
		*(sbyte*)(planner + 1175696) = 0;
		if (UC100enable)
		{
			USBout(6);
		}
		XMLNetProfile profile = new XMLNetProfile(new string(ProfileName), "UC100", true);
		if (profile.Load())
		{
			profile.WriteInt("MaxStepRate", MaxStepRate);
			profile.WriteInt("IndexPrescale", IndexPrescale);
			profile.WriteBool("THCDwellEnable", THCDwellEnable);
			profile.WriteBool("DereferenceAxisOnEstop", DereferenceAxisOnEstop);
			profile.Save();
		}
	}

	internal static void MyUpdate()
	{
		InOutMonitor();
		// Command 20 is skipped while Indulas or Probe is set, but the nine SendBlock calls run on
		// every call.
		if (!Indulas && !Probe)
		{
			USBout(20);
		}
		for (int block = 0; block < 9; block++)
		{
			SendBlock();
		}
	}

	internal static unsafe void piNotify(int id)
	{
		byte* engine = (byte*)Engine;
		byte* planner = (byte*)MainPlanner;
		// Ids 19, 65535 and -1 all take the stop path. The later else-if chain is separate, and
		// menuStart is tested on its own, so one id can trigger both paths.
		if (id == 19 || id == 65535 || id == -1)
		{
			// The queued word decides between raising PRGRUN and setting PRGNRUN to 20. It and the
			// dwell count that InOutMonitor displays are cleared only after the flags are set.
			int* queued = (int*)(engine + 166492);
			if (*queued != 0)
			{
				PRGRUN = true;
			}
			else
			{
				PRGNRUN = 20;
			}
			// While ProbeJB is set, a stop ends probing by setting ProbeDecLoad to 1 and ProbeEnd,
			// instead of raising Stop.
			if (ProbeJB)
			{
				ProbeDecLoad = 1;
				ProbeEnd = true;
			}
			else
			{
				Stop = true;
			}
			*queued = 0;
			*(int*)(engine + 166476) = 0;
		}
		if (id == 3)
		{
			// Byte 166367 is the estop flag GetOut also tests; a spindle start is ignored while it
			// is set.
			if (engine[166367] == 0)
			{
				int direction = *(int*)(planner + 1176604);
				// A dwell is inserted only when the requested direction differs from SpindleDir
				// and the planner byte at 1175696 is set. A nonzero direction uses the delay at
				// 1176952, and zero uses the one at 1176944.
				if (SpindleDir != direction && planner[1175696] != 0)
				{
					if (direction != 0)
					{
						piDoDwell(*(double*)(planner + 1176952));
					}
					else
					{
						piDoDwell(*(double*)(planner + 1176944));
					}
				}
				SpindleOn = true;
				SpindleOnTemp = true;
				SpindleOff = false;
			}
		}
		else if (id == 4)
		{
			SpindleOff = true;
			SpindleOn = false;
		}
		else if (id == 5)
		{
			if (engine[166367] == 0)
			{
				SpindleSpeed = true;
			}
		}
		else if (id == 10)
		{
			Stop = true;
		}
		else if (id == 6)
		{
			ParamLoad = true;
		}
		else if (id == 7)
		{
			ParamLoad = true;
		}
		else if (id == 12 && !HRUN)
		{
			Rew = true;
		}
		if (id == menuStart)
		{
			TELVATIX.XYZDemoDialog dialog = TELVATIX.MG.xyzDemoDialog;
			dialog.Visible = true;
			dialog.BringToFront();
		}
	}

	/// <summary>
	/// When the planner byte at 1171517 is zero, the time is scaled by 1000. The value is then
	/// truncated, reduced by 200 and clamped at zero. For example, 1.5 becomes 1500 and then 1300,
	/// while 0.1 becomes 100 and then -100, which clamps to 0.
	/// </summary>
	internal static unsafe void piDoDwell(double time)
	{
		byte* planner = (byte*)MainPlanner;
		if (planner[1171517] == 0)
		{
			time = time * 1000d;
		}
		DwellTime = (int)time - 200;
		if (DwellTime < 0)
		{
			DwellTime = 0;
		}
		DwellStartTime = (int)GetTickCount();
		*(int*)((byte*)Engine + 166476) = DwellTime;
	}

	internal static void piReset()
	{
		ParamLoad = true;
		Stop = true;
	}

	internal static void piJogOn(short axis, short dir, double speed)
	{
		JogOnAxis(axis, dir, speed);
	}

	/// <summary>
	/// Gives the bit of a pin in the 16-bit output word, and the same bits drive the output lamps
	/// in InOutMonitor. Pins without an entry give 0, which callers skip.
	/// </summary>
	private static int OutputPinMask(sbyte pin)
	{
		switch (pin)
		{
			case 0: return 16;
			case 1: return 2048;
			case 2: return 1024;
			case 3: return 4096;
			case 4: return 16384;
			case 5: return 256;
			case 6: return 128;
			case 7: return 1;
			case 8: return 2;
			case 9: return 4;
			case 14: return 32768;
			case 16: return 8192;
			case 17: return 512;
			default: return 0;
		}
	}

	/// <summary>
	/// Starts with all 16 bits set and clears the bit of each active output, so a clear bit means
	/// active. Each of the 30 five-byte records counts only if the byte before its pin byte is
	/// nonzero and the byte after it is 1.
	/// </summary>
	internal static unsafe void GetOut()
	{
		@out = 65535;
		byte* engine = (byte*)Engine;
		byte* signal = engine + 165441;
		for (int n = 0; n < 30; n++, signal += 5)
		{
			if (signal[-1] == 0 || *(sbyte*)(signal + 1) != 1)
			{
				continue;
			}
			int mask = OutputPinMask(*(sbyte*)signal);
			if (mask == 0)
			{
				continue;
			}
			// signal[2] is the negation byte and signal[3] the state byte, as SetOut reads them.
			// A set state counts only while the estop flag is clear; the negation byte flips the
			// result, so under estop every output falls back to its idle level.
			bool asserted = signal[3] != 0 && engine[166367] == 0;
			bool active = asserted ? signal[2] == 0 : signal[2] != 0;
			if (active)
			{
				@out = @out & ~mask;
			}
		}
	}

	/// <summary>
	/// Walks 52 sixteen-byte records with the same enable and type test. For pins 10 to 13 and 15
	/// it passes inp bits 1, 2, 4, 8 and 16 to SetInp; records with other pins are left untouched.
	/// </summary>
	internal static unsafe void GetInp()
	{
		byte* signal = (byte*)Engine + 164593;
		for (int n = 0; n < 52; n++, signal += 16)
		{
			if (signal[-1] == 0 || *(sbyte*)(signal + 1) != 1)
			{
				continue;
			}
			switch (*(sbyte*)signal)
			{
				case 10:
					SetInp(n, inp & 1);
					break;
				case 11:
					SetInp(n, inp & 2);
					break;
				case 12:
					SetInp(n, inp & 4);
					break;
				case 13:
					SetInp(n, inp & 8);
					break;
				case 15:
					SetInp(n, inp & 16);
					break;
			}
		}
	}

	/// <summary>
	/// Returns early until the dialog exists. Output lamps turn red when their OutState bit is
	/// clear, which matches the active-low word, and input lamps turn yellow when their inp bit is
	/// set.
	/// </summary>
	internal static unsafe void InOutMonitor()
	{
		TELVATIX.XYZDemoDialog dialog = TELVATIX.MG.xyzDemoDialog;
		if (dialog == null)
		{
			return;
		}
		byte* engine = (byte*)Engine;
		byte* planner = (byte*)MainPlanner;
		bool connected = USBconnect;
		dialog.label38.Visible = !connected;
		dialog.groupBox1.Visible = connected;
		dialog.groupBox2.Visible = connected;
		dialog.groupBox3.Visible = connected;
		dialog.comboBox1.Enabled = connected;
		dialog.textBox1.Enabled = connected;
		dialog.checkBox1.Enabled = connected;
		dialog.checkBox2.Enabled = connected;

		bool showIndex = planner[1170852] != 0;
		dialog.textBox1.Visible = showIndex;
		dialog.label32.Visible = showIndex;
		dialog.checkBox1.Visible = showIndex;

		dialog.pictureBox1.BackColor = (OutState & 2048) != 0 ? Color.LightGray : Color.Red;
		dialog.pictureBox2.BackColor = (OutState & 1024) != 0 ? Color.LightGray : Color.Red;
		dialog.pictureBox3.BackColor = (OutState & 4096) != 0 ? Color.LightGray : Color.Red;
		dialog.pictureBox4.BackColor = (OutState & 16384) != 0 ? Color.LightGray : Color.Red;
		dialog.pictureBox5.BackColor = (OutState & 256) != 0 ? Color.LightGray : Color.Red;
		dialog.pictureBox6.BackColor = (OutState & 128) != 0 ? Color.LightGray : Color.Red;
		dialog.pictureBox7.BackColor = (OutState & 1) != 0 ? Color.LightGray : Color.Red;
		dialog.pictureBox8.BackColor = (OutState & 2) != 0 ? Color.LightGray : Color.Red;
		dialog.pictureBox9.BackColor = (OutState & 4) != 0 ? Color.LightGray : Color.Red;
		dialog.pictureBox14.BackColor = (OutState & 32768) != 0 ? Color.LightGray : Color.Red;
		dialog.pictureBox16.BackColor = (OutState & 8192) != 0 ? Color.LightGray : Color.Red;
		dialog.pictureBox17.BackColor = (OutState & 512) != 0 ? Color.LightGray : Color.Red;

		dialog.pictureBox10.BackColor = (inp & 1) != 0 ? Color.Yellow : Color.LightGray;
		dialog.pictureBox11.BackColor = (inp & 2) != 0 ? Color.Yellow : Color.LightGray;
		dialog.pictureBox12.BackColor = (inp & 4) != 0 ? Color.Yellow : Color.LightGray;
		dialog.pictureBox13.BackColor = (inp & 8) != 0 ? Color.Yellow : Color.LightGray;
		dialog.pictureBox15.BackColor = (inp & 16) != 0 ? Color.Yellow : Color.LightGray;

		bool estop = engine[166367] != 0;
		int dwell = *(int*)(engine + 166476);
		// Without HRUN or estop, pictureBox18 is red only while no dwell is pending. Otherwise
		// pictureBox19 is red only when HRUN is set without estop.
		if (!HRUN && !estop)
		{
			dialog.pictureBox18.BackColor = dwell == 0 ? Color.Red : Color.LightGray;
			dialog.pictureBox19.BackColor = Color.LightGray;
		}
		else
		{
			dialog.pictureBox19.BackColor = estop ? Color.LightGray : Color.Red;
			dialog.pictureBox18.BackColor = Color.LightGray;
		}

		bool idle = *(int*)(engine + 166492) == 0;
		// These controls are enabled only while the controller is connected and no work is
		// queued.
		dialog.comboBox1.Enabled = connected && idle;
		dialog.textBox1.Enabled = connected && idle;

		dialog.pictureBox20.BackColor = Jog ? Color.Red : Color.LightGray;
		dialog.pictureBox21.BackColor = dwell != 0 ? Color.Red : Color.LightGray;
		dialog.pictureBox22.BackColor = Home ? Color.Red : Color.LightGray;
		dialog.pictureBox23.BackColor = estop ? Color.Red : Color.LightGray;
		dialog.pictureBox24.BackColor = SZLIMIT ? Color.Red : Color.LightGray;
		dialog.pictureBox25.BackColor = HLIMIT ? Color.Red : Color.LightGray;
		dialog.pictureBox26.BackColor = BackLash ? Color.Red : Color.LightGray;
		dialog.pictureBox27.BackColor = ProbeJB ? Color.Red : Color.LightGray;

		// The override is truncated to a whole percent, so 0.857 shows as 85%. It shows 0 when
		// either planner byte is clear.
		int spindle = (int)(*(double*)(planner + 1176624) * 100d);
		if (planner[1175696] == 0 || planner[1175733] == 0)
		{
			spindle = 0;
		}
		dialog.label4.Text = spindle.ToString() + "%";
		dialog.label9.Text = Xp16.ToString();
		dialog.label10.Text = Yp16.ToString();
		dialog.label11.Text = Zp16.ToString();
		dialog.label21.Text = Ap16.ToString();
		dialog.label35.Text = Bp16.ToString();
		dialog.label37.Text = Cp16.ToString();

		// Fill is scaled against 850, so a ZbuffT of 425 gives 50%. Values above 850 are capped in
		// both the label and the progress bar.
		int fill = ZbuffT * 100 / 850;
		if (fill > 100)
		{
			fill = 100;
		}
		dialog.label12.Text = fill.ToString() + "%";
		dialog.progressBar1.Value = ZbuffT > 850 ? 850 : ZbuffT;
		dialog.label13.Text = (TxErr + RxErr2 + RxErr1).ToString();
		dialog.label36.Text = Time.ToString();
	}

	/// <summary>
	/// Counts bytes up to the terminating zero, with a null message giving length 0, and hands
	/// pointer and length to SetString for the planner string at offset 1161996.
	/// </summary>
	internal static unsafe void SetMachError(sbyte* msg)
	{
		void* errorText = (byte*)MainPlanner + 1161996;
		if (errorText != null)
		{
			int length = 0;
			if (msg != null)
			{
				sbyte* end = msg;
				while (*end != 0)
				{
					end++;
				}
				length = (int)(end - msg);
			}
			SetString((ATL.CSimpleStringT*)errorText, msg, (sbyte*)length);
		}
	}

	/// <summary>
	/// Acts only while the dialog is visible, and the message is shown before anything changes. The
	/// combo index is clamped to 0..2, ParamLoad is raised, the estop byte is set, and seven
	/// consecutive planner doubles receive 100000, 50000 or 25000 for index 0, 1 or 2. Focus
	/// returns to textBox1 in both cases.
	/// </summary>
	internal static unsafe void Klikk()
	{
		TELVATIX.XYZDemoDialog dialog = TELVATIX.MG.xyzDemoDialog;
		if (dialog == null)
		{
			return;
		}
		if (dialog.Visible)
		{
			MessageBox.Show("Software must be restarted\nand motors retuned!", "UC100 CNC motion controller", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			MaxStepRate = dialog.comboBox1.SelectedIndex;
			if (MaxStepRate > 2)
			{
				MaxStepRate = 2;
			}
			else if (MaxStepRate < 0)
			{
				MaxStepRate = 0;
			}
			ParamLoad = true;
			byte* engine = (byte*)Engine;
			*(sbyte*)(engine + 166367) = 1;
			double maxRate;
			switch (MaxStepRate)
			{
				case 1:
					maxRate = 50000;
					break;
				case 2:
					maxRate = 25000;
					break;
				default:
					maxRate = 100000;
					break;
			}
			double* axisRate = (double*)((byte*)MainPlanner + 2384280);
			for (int axis = 0; axis < 7; axis++)
			{
				axisRate[axis] = maxRate;
			}
		}
		dialog.textBox1.Focus();
	}

	/// <summary>
	/// Empty text shows a message and resets the value to 1. Text containing non-digits skips
	/// parsing, so prescale stays 0, and digit strings too long for int fail TryParse; the range
	/// check then resets both cases to 1. For example, "1000" parses but exceeds 999, so the box
	/// becomes 1.
	/// </summary>
	internal static void IndexChange()
	{
		TELVATIX.XYZDemoDialog dialog = TELVATIX.MG.xyzDemoDialog;
		if (dialog == null)
		{
			return;
		}
		int prescale = 0;
		if (Regex.IsMatch(dialog.textBox1.Text, "^[0-9]*$"))
		{
			if (dialog.textBox1.Text != "")
			{
				if (!int.TryParse(dialog.textBox1.Text, out prescale))
				{
					prescale = 0;
				}
			}
			else
			{
				MessageBox.Show("Invalid Index Prescaler number!", "UC100 CNC motion controller", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				dialog.textBox1.Text = "1";
				IndexPrescale = 1;
				return;
			}
		}
		if (prescale < 1 || prescale > 999)
		{
			IndexPrescale = 1;
			dialog.textBox1.Text = "1";
		}
		else
		{
			IndexPrescale = prescale;
		}
	}

	/// <summary>
	/// Axis records are 96 bytes apart. An axis counts when its enable byte is set, its step type
	/// byte is 1, and its step pin is below 10 or is 14, 16 or 17.
	/// </summary>
	internal static unsafe bool StepCheck(sbyte Ax)
	{
		byte* axis = (byte*)Engine + Ax * 96;
		if (axis[163955] != 0 && *(sbyte*)(axis + 163930) == 1)
		{
			sbyte pin = *(sbyte*)(axis + 163928);
			if (pin < 10 || pin == 14 || pin == 16 || pin == 17)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Applies the same test as StepCheck to the neighbouring direction pin and type bytes.
	/// </summary>
	internal static unsafe bool DirCheck(sbyte Ax)
	{
		byte* axis = (byte*)Engine + Ax * 96;
		if (axis[163955] != 0 && *(sbyte*)(axis + 163931) == 1)
		{
			sbyte pin = *(sbyte*)(axis + 163929);
			if (pin < 10 || pin == 14 || pin == 16 || pin == 17)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Reads the same sixteen-byte input record that GetInp walks, and is true only for the five
	/// pins GetInp maps to inp bits.
	/// </summary>
	internal static unsafe bool InpCheck(sbyte Ax)
	{
		byte* signal = (byte*)Engine + Ax * 16;
		if (signal[164592] != 0 && *(sbyte*)(signal + 164594) == 1)
		{
			sbyte pin = *(sbyte*)(signal + 164593);
			switch (pin)
			{
				case 10:
				case 11:
				case 12:
				case 13:
				case 15:
					return true;
			}
		}
		return false;
	}

	internal static unsafe void OutCheck()
	{
		// Offset 165476 is record 7 of the table GetOut starts at 165441, since 165441 + 7 * 5 =
		// 165476, so record matches SetOut's index.
		byte* signal = (byte*)Engine + 165476;
		// Records 13 to 15 are skipped, and a signal set to pin zero is ignored here even though the
		// table gives pin zero a mask.
		for (int record = 7; record < 19; record++, signal += 5)
		{
			if (record >= 13 && record <= 15)
			{
				continue;
			}
			if (signal[-1] == 0 || *(sbyte*)(signal + 1) != 1)
			{
				continue;
			}
			sbyte pin = *(sbyte*)signal;
			if (pin == 0)
			{
				continue;
			}
			int mask = OutputPinMask(pin);
			if (mask != 0)
			{
				SetOut(record, OutState & mask);
			}
		}
	}

	/// <summary>
	/// Stores 1 when the presence of the bit equals the negation flag. Without negation, a clear
	/// OutState bit stores 1 and a set bit stores 0; negation inverts both.
	/// </summary>
	internal static unsafe void SetOut(int record, int state)
	{
		byte* signal = (byte*)Engine + record * 5;
		bool negated = signal[165443] != 0;
		*(sbyte*)(signal + 165444) = (sbyte)((state != 0) == negated ? 1 : 0);
	}

	/// <summary>
	/// Maps twenty fixed codes to 1 through 20 and anything else to 0. The codes come in adjacent
	/// pairs that take consecutive results.
	/// </summary>
	internal static int CommCheck(int x)
	{
		switch (x)
		{
			case 1839: return 1;
			case 1840: return 2;
			case 2095: return 3;
			case 2096: return 4;
			case 2351: return 5;
			case 2352: return 6;
			case 2607: return 7;
			case 2608: return 8;
			case 2863: return 9;
			case 2864: return 10;
			case 3119: return 11;
			case 3120: return 12;
			case 4143: return 13;
			case 4144: return 14;
			case 4399: return 15;
			case 4400: return 16;
			case 4655: return 17;
			case 4656: return 18;
			case 4911: return 19;
			case 4912: return 20;
			default: return 0;
		}
	}

	/// <summary>
	/// Purges with flag value 3 twice, one second apart, so data arriving during the pause is
	/// discarded as well.
	/// </summary>
	internal static unsafe void USBErrRep()
	{
		FT_Purge(ftHandle, 3u);
		Sleep(1000u);
		FT_Purge(ftHandle, 3u);
	}
}
