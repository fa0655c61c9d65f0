/*
 * Checks Module1's rules by calling its static methods directly: each test writes inputs into
 * Module1's fields or into bytes at fixed offsets of E and P, makes one or two calls, then reads
 * back fields or that same memory. Per-axis values sit 96 bytes apart, output records 5 bytes
 * apart and input records 16. The shared "Module1" collection keeps xUnit from running these tests
 * in parallel, since they all touch the same static state.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using TELVATIX;
using Xunit;

// The rules the jobs rest on, each through Module1's own code, without a controller.
[Collection("Module1")]
public unsafe class RuleTests : Plug
{
	/// <summary>
	/// A 0 marks a pin or port given no number, such as output pin 10 on port 1 or any pin on port
	/// 3.
	/// </summary>
	[Theory]
	[InlineData("out", 14, 2, 22)]
	[InlineData("out", 17, 1, 12)]
	[InlineData("out", 10, 1, 0)]
	[InlineData("out", 1, 3, 0)]
	[InlineData("inp", 15, 2, 10)]
	[InlineData("inp", 12, 1, 3)]
	[InlineData("inp", 14, 1, 0)]
	[InlineData("encoder", 5, 2, 10)]
	[InlineData("encoder", 1, 1, 1)]
	[InlineData("encoder", 10, 1, 0)]
	public void KonvNumbersThePins(string kind, int pin, int port, int number)
	{
		int got = kind == "out" ? Module1.KonvOut(pin, port) : kind == "inp" ? Module1.KonvInp(pin, port) : Module1.KonvInpEncoder(pin, port);
		Assert.Equal(number, got);
	}

	/// <summary>
	/// Worked rows: 1.5 s is 1500 ms, and less 200 gives 1300; 1500 read as milliseconds gives the
	/// same 1300; 0.1 s less 200 would be -100 and is held at 0.
	/// </summary>
	[Theory]
	[InlineData(0, 1.5, 1300)]
	[InlineData(1, 1500, 1300)]
	[InlineData(0, 0.1, 0)]
	public void DwellTakesSecondsOrMillisecondsLess200AtLeast0(byte milliseconds, double time, int expected)
	{
		// 1 makes piDoDwell read its argument as milliseconds, 0 as seconds, as the rows show.
		P[1171517] = milliseconds;
		Module1.piDoDwell(time);
		Assert.Equal(expected, *(int*)(E + 166476));
	}

	[Fact]
	public void UpdateEndsTheDwellOnceItsTimeIsUp()
	{
		P[1171517] = 1;
		Module1.piDoDwell(700);
		Module1.piUpdate();
		Assert.Equal(500, *(int*)(E + 166476));
		// 600 ms outlasts the 500 left after the first update, so the next update is expected to
		// leave 0.
		Thread.Sleep(600);
		Module1.piUpdate();
		Assert.Equal(0, *(int*)(E + 166476));
	}

	[Theory]
	[InlineData(4, 1)]
	[InlineData(64, 2)]
	public void SetMachErrorWritesTheHostStringThenEmptiesIt(int capacity, int references)
	{
		byte* shared = ErrorString(capacity, references);
		IntPtr text = Marshal.StringToHGlobalAnsi("Controller not found");
		Module1.SetMachError((sbyte*)text);
		// The text is freed before Error() reads it back, so the check relies on SetMachError
		// having copied it, all 20 characters even in the 4-byte row.
		Marshal.FreeHGlobal(text);
		Assert.Equal("Controller not found", Error());
		if (references > 1)
			Assert.Equal(new[] { 1, 0 }, new[] { *(int*)(shared - 4), (int)shared[0] });
		Module1.SetMachError(null);
		Assert.Equal("", Error());
	}

	[Fact]
	public void ResetLeavesStopAndParameterLoadForTheUpdate()
	{
		Module1.piReset();
		Module1.piUpdate();
		Assert.True(Module1.Stop && Module1.ParamLoad);
	}

	[Theory]
	[InlineData(-1, true)]
	[InlineData(1, false)]
	[InlineData(13, false)]
	public void CodeKiDecodesAGoodPacketAndRejectsABadHeaderOrSum(int broken, bool good)
	{
		byte[] plain = { 35, 45, 62, 20, 0x12, 0x34, 1, 2, 3, 4, 250, 6, 0, 0 };
		// The sum is 498 (0x01F2), so byte 12 is 1 and byte 13 is 0xF2; the ID bytes count in the
		// sum though they are never keyed.
		int sum = plain.Take(12).Sum(b => b);
		plain[12] = (byte)(sum >> 8);
		plain[13] = (byte)sum;
		byte[] packet = (byte[])plain.Clone();
		Module1.SetKey(0x1234);
		for (int i = 0; i < packet.Length; i++)
		{
			// The ID bytes stay plain, and PacketID is expected to read 0x1234 even from a
			// rejected packet.
			if (i != 4 && i != 5)
				packet[i] += Module1.GetCode();
		}
		if (broken >= 0)
			packet[broken] ^= 1;
		byte[] sent = (byte[])packet.Clone();
		fixed (byte* p = packet)
			Assert.Equal(good, Module1.CodeKi(p, packet.Length));
		Assert.Equal(0x1234, Module1.PacketID);
		if (good)
			Assert.Equal(plain, packet);
		// From a bad header, only bytes 3 onward must be left as sent.
		if (broken == 1)
			Assert.Equal(sent.Skip(3), packet.Skip(3));
	}

	/// <summary>
	/// Asserted outputs clear their bit, so 0xFFEF is bit 4 (16) cleared; an inverted output with
	/// state 0 counts as asserted, a set byte at E[166367] leaves every word at 0xFFFF, and pin 10
	/// has no bit.
	/// </summary>
	[Theory]
	[InlineData(1, 1, 0, 1, 0, 0xFFFF, 0xFFEF, 0xFFFF)]
	[InlineData(2, 17, 0, 1, 0, 0xFFF7, 0xFFFF, 0xFFFF)]
	[InlineData(2, 6, 1, 0, 0, 0xFFFF, 0xFFFF, 0xFFEF)]
	[InlineData(1, 1, 0, 1, 1, 0xFFFF, 0xFFFF, 0xFFFF)]
	[InlineData(1, 10, 0, 1, 0, 0xFFFF, 0xFFFF, 0xFFFF)]
	public void GetOutClearsTheBitOfEachAssertedOutput(byte port, byte pin, byte inverted, byte state, byte estop, int out1, int out2, int out3)
	{
		byte* record = E + 165440 + 5 * 3;
		record[0] = 1;
		record[1] = pin;
		record[2] = port;
		record[3] = inverted;
		record[4] = state;
		E[166367] = estop;
		Module1.GetOut();
		Assert.Equal(new[] { out1, out2, out3 }, new int[] { Module1.OUT1, Module1.OUT2, Module1.OUT3 });
	}

	/// <summary>
	/// Port 1 pin 13 is INPA bit 0, port 1 pin 10 is INPB 16384, port 2 pin 13 is INPB 8192 and
	/// port 2 pin 15 is INPA 32; pin 14 has no bit, so the preset 7 survives.
	/// </summary>
	[Theory]
	[InlineData(1, 13, 1, 0, 0, 1)]
	[InlineData(1, 10, 0, 16384, 0, 1)]
	[InlineData(1, 13, 0, 0xFFFF, 0, 0)]
	[InlineData(1, 13, 0, 0xFFFF, 1, 1)]
	[InlineData(2, 13, 0, 8192, 0, 1)]
	[InlineData(2, 15, 32, 0, 0, 1)]
	[InlineData(1, 14, 0xFFFF, 0xFFFF, 0, 7)]
	public void GetInpSetsTheHostInputFromItsWordAndBit(byte port, byte pin, int inpa, int inpb, byte negated, byte expected)
	{
		byte* record = E + 164592 + 16 * 2;
		record[0] = 1;
		record[1] = pin;
		record[2] = port;
		record[3] = negated;
		record[4] = 7;
		Module1.INPA = (ushort)inpa;
		Module1.INPB = (ushort)inpb;
		Module1.GetInp();
		Assert.Equal(expected, record[4]);
	}

	[Fact]
	public void OutStateCheckSetsThenResetsTheRequestedOutputs()
	{
		byte* record = E + 165440 + 5 * 7;
		byte* skipped = E + 165440 + 5 * 13;
		// Records 7 and 13 name the same pin 3 on port 2, yet only record 7 is expected to follow
		// bit 16 of OUTBe1.
		record[0] = skipped[0] = 1;
		record[1] = skipped[1] = 3;
		record[2] = skipped[2] = 2;
		Module1.OUTBe1 = 16;
		Module1.OutStateCheck();
		Assert.Equal(1, record[4]);
		Assert.Equal(0, skipped[4]);
		Module1.OUTBe1 = 0;
		Module1.OUTKi1 = 16;
		Module1.OutStateCheck();
		Assert.Equal(0, record[4]);
	}

	[Theory]
	[InlineData(0x112F, 15)]
	[InlineData(0x0730, 2)]
	[InlineData(0x1030, 14)]
	[InlineData(0x0D2F, 0)]
	[InlineData(0x0731, 0)]
	public void CommCheckMapsCodesToSlots(int code, int slot)
	{
		Assert.Equal(slot, Module1.CommCheck(code));
	}

	/// <summary>
	/// A jogging value other than -1 names another axis still jogging, which must keep the flag at
	/// E[163910] down and injog true.
	/// </summary>
	[Theory]
	[InlineData(2, -1, 1)]
	[InlineData(5, -1, 1)]
	[InlineData(0, 5, 0)]
	[InlineData(5, 1, 0)]
	public void JogOffRaisesTheIdleFlagOnlyWhenNoAxisJogs(short axis, int jogging, byte flag)
	{
		E[163956 + axis * 96] = 1;
		if (jogging >= 0)
			E[163956 + jogging * 96] = 1;
		Module1.piJogOff(axis);
		Assert.Equal(0, E[163956 + axis * 96]);
		Assert.Equal(flag, E[163910]);
		Assert.Equal(jogging >= 0, Module1.injog);
	}

	[Theory]
	[InlineData(1, 999)]
	[InlineData(0, 1234)]
	public void PurgeTakesTheLatchedPositionOrKeepsTheCurrentOne(byte latched, int position)
	{
		*(int*)(E + 163920) = 1234;
		*(int*)(E + 167096) = 999;
		// Latched 1 takes 999 from E+167096, while 0 keeps 1234; the 55 one axis stride on would
		// show if piPurge(1) read the wrong axis.
		E[166633] = latched;
		*(int*)(E + 164016) = 55;
		Module1.piPurge(1);
		Assert.Equal(position, *(int*)(E + 163920));
		Assert.Equal(position, Module1.Xp16);
		Assert.Equal(position, Module1.Xoffi);
	}

	[Theory]
	[InlineData("linked")]
	[InlineData("mask")]
	[InlineData("run")]
	[InlineData("queued")]
	public void HomeFollowsALinkedAxisTakesStoredValuesOrStartsARun(string mode)
	{
		E[166555] = 1;
		if (mode == "linked")
		{
			E[96 + 164009] = 1;
			E[96 + 163964] = 1;
			E[166553] = 1;
			Module1.piHome(1);
			Assert.Equal(1, E[166554]);
			Assert.Equal(0, E[96 + 163964]);
		}
		else if (mode == "mask")
		{
			P[2745206] = 1;
			*(int*)(E + 167096) = 11;
			*(int*)(E + 167104) = 33;
			Module1.piHome(5);
			Assert.Equal(new byte[] { 1, 0, 1 }, new[] { E[166553], E[166554], E[166555] });
			Assert.Equal(11, *(int*)(E + 163920));
			Assert.Equal(33, *(int*)(E + 164112));
		}
		else if (mode == "run")
		{
			*(int*)(P + 801584 + 8) = 50;
			*(double*)(P + 586952 + 16) = 2000.0;
			// Offset 8 of an int table and offset 16 of a double table are both index 2, the axis
			// homed: 2000 × 50 / 100 gives the expected HomeSpeed of 1000.
			Module1.piHome(2);
			Assert.Equal(1000.0, Module1.HomeSpeed);
			Assert.True(Module1.HomeRun);
			Assert.Equal(new byte[] { 1, 1, 0 }, new[] { E[166784], E[2 * 96 + 163964], E[166555] });
		}
		else
		{
			*(int*)(E + 163840) = 1;
			Module1.piHome(2);
			Assert.Equal(new byte[] { 0, 0, 1 }, new[] { E[166784], E[2 * 96 + 163964], E[166555] });
		}
		Assert.Equal(mode == "run", Module1.HomeRun);
	}

	[Fact]
	public void CoordLoadGivesStepsOverScaleAndNoOffsetToARotaryLinkedAxis()
	{
		*(int*)(E + 163920) = 8000;
		*(double*)(P + 586904) = 400.0;
		*(int*)(E + 164208) = 720;
		*(double*)(P + 586928) = 2.0;
		// Axis 3 sits 3 × 96 bytes and 3 doubles past axis 0: 8000 / 400 gives Xoffd 20, and 720 /
		// 2 gives Aoffd 360; with this byte set, Aoffi is expected 0 and Ap16 720.
		E[164297] = 1;
		Module1.CoordLoad();
		Assert.Equal(8000, Module1.Xoffi);
		Assert.Equal(20.0, Module1.Xoffd);
		Assert.Equal(0, Module1.Aoffi);
		Assert.Equal(360.0, Module1.Aoffd);
		Assert.Equal(720, Module1.Ap16);
	}

	/// <summary>
	/// Empty text gives 1 and one message box, while abc keeps the old 7 and its own text with no
	/// box.
	/// </summary>
	[Theory]
	[InlineData("", 1, "1", 1)]
	[InlineData("abc", 7, "abc", 0)]
	[InlineData("0", 1, "0", 0)]
	[InlineData("250", 250, "250", 0)]
	public void EncoderPprFromTheWindow(string text, int ppr, string shown, int boxes)
	{
		XYZDemoDialog dialog = MG.xyzDemoDialog = new XYZDemoDialog();
		dialog.Show();
		Module1.EncPPR = 7;
		Assert.Equal(boxes, ClosingMessageBoxes(() => dialog.textBox2.Text = text));
		Assert.Equal(ppr, Module1.EncPPR);
		Assert.Equal(shown, dialog.textBox2.Text);
	}

	/// <summary>
	/// 1000 and x fall back to 1 without a box; only empty text brings one.
	/// </summary>
	[Theory]
	[InlineData("12", 12, "12", 0)]
	[InlineData("1000", 1, "1", 0)]
	[InlineData("x", 1, "1", 0)]
	[InlineData("", 1, "1", 1)]
	public void IndexPrescalerFromTheWindowIs1To999(string text, int prescale, string shown, int boxes)
	{
		XYZDemoDialog dialog = MG.xyzDemoDialog = new XYZDemoDialog();
		Module1.IndexPrescale = 5;
		Assert.Equal(boxes, ClosingMessageBoxes(() => dialog.textBox1.Text = text));
		Assert.Equal(prescale, Module1.IndexPrescale);
		Assert.Equal(shown, dialog.textBox1.Text);
	}

	[Theory]
	[InlineData("step", 1, 1, 3, true)]
	[InlineData("step", 1, 2, 17, true)]
	[InlineData("step", 1, 1, 10, false)]
	[InlineData("step", 1, 3, 3, false)]
	[InlineData("step", 0, 1, 3, false)]
	[InlineData("dir", 1, 2, 14, true)]
	[InlineData("dir", 1, 1, 12, false)]
	[InlineData("inp", 1, 1, 13, true)]
	[InlineData("inp", 1, 2, 15, true)]
	[InlineData("inp", 1, 1, 14, false)]
	[InlineData("inp", 0, 1, 13, false)]
	public void PinChecksAcceptOnlyPinsTheControllerHas(string kind, byte enabled, byte port, byte pin, bool usable)
	{
		byte* axis = E + 2 * 96;
		byte* input = E + 2 * 16;
		// Each assignment fills axis 2's record and input record 2 alike, so one row sets up
		// whichever check it calls.
		axis[163955] = input[164592] = enabled;
		axis[kind == "step" ? 163928 : 163929] = input[164593] = pin;
		axis[kind == "step" ? 163930 : 163931] = input[164594] = port;
		Assert.Equal(usable, kind == "step" ? Module1.StepCheck(2) : kind == "dir" ? Module1.DirCheck(2) : Module1.InpCheck(2));
	}
}
