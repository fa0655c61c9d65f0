/*
 * Drives the driver against the Controller fixture over loopback. One Controller serves the whole
 * class. The constructor resets Module1, the error string and the controller (board 10, both
 * analog inputs at 0) and clears its log, so each test sees only its own traffic. Start builds the
 * windows with a DRO store kept in dros and then stops the timer, so MyUpdate runs only when a
 * test calls it. Tests write the host's records through Plug.E and Plug.P, then read back
 * Module1's words and the controller's log.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using TELVATIX;
using Xunit;

// The driver's jobs with the controller stand-in on loopback, then the rules they rest on.
public unsafe class DriverTests : IClassFixture<Controller>, IDisposable
{
	private readonly Controller controller;
	/// <summary>
	/// DRO values by number: Start's reader gives 0 for a number never written, and its writer
	/// stores the value.
	/// </summary>
	private readonly Dictionary<int, double> dros = new Dictionary<int, double>();

	public DriverTests(Controller controller)
	{
		this.controller = controller;
		// Module1.ftHandle is static, so the previous test's link can still be open; closing it
		// first lets this test's Start connect.
		Dispose();
		Plug.Reset();
		Plug.ErrorString(0);
		Module1.TxErr = 0;
		Module1.DereferenceAxisOnEstop = Module1.SROIn = Module1.FROIn = Module1.SpindleAnalogOut = false;
		Module1.UserDROAnIn1 = Module1.UserDROAnIn2 = Module1.UserDROAnOut1 = Module1.UserDROAnOut2 = 0;
		Module1.UnitAnIn1 = Module1.UnitAnIn2 = Module1.UnitAnOut1 = Module1.UnitAnOut2 = 0;
		controller.Command("board 10");
		controller.Command("analog 1 0");
		controller.Command("analog 2 0");
		controller.Log.Clear();
	}

	// Closes the link the last start opened: the stand-in serves one link at a time.
	public void Dispose()
	{
		// Only an open link is closed; nulling the handle and clearing USBconnect lets the next
		// Start open a fresh one.
		if (Module1.ftHandle != null)
		{
			Module1.FT_Close(Module1.ftHandle);
			Module1.ftHandle = null;
			Module1.USBconnect = false;
		}
	}

	private void Start()
	{
		Module1.piInitControl(Plug.Engine, Plug.Planner, n => dros.TryGetValue(n, out double v) ? v : 0, (n, v) => dros[n] = v);
		// The timer would call MyUpdate on its own; with it stopped, the test decides when each
		// exchange happens.
		Module1.UpdateTimer.Stop();
	}

	[Fact]
	public void StartLearnsTheBoardAndReportsAPinItLacks()
	{
		// With the port variable set to "1" no controller answers: USBconnect stays false, and
		// each of the four words checked below has all 16 low bits set.
		Environment.SetEnvironmentVariable("FTD2XX_PORT", "1");
		Start();
		Module1.InOutMonitor();
		Assert.False(Module1.USBconnect);
		Assert.Equal(65535, Module1.INPA & Module1.INPD & Module1.OutS1 & Module1.OutS3);
		Environment.SetEnvironmentVariable("FTD2XX_PORT", controller.Port);
		controller.Command("board 4");
		// Input record 3 goes on port 1 pin 10, which the MK44 layout accepts (see
		// PinChecksByPort), and output record 8 on port 4 pin 1, so only the output is reported.
		byte* input = Plug.E + 164592 + 3 * 16;
		input[0] = input[2] = 1;
		input[1] = 10;
		byte* output = Plug.E + 165440 + 8 * 5;
		output[0] = output[1] = 1;
		output[2] = 4;
		Start();
		Assert.True(Module1.USBconnect);
		Assert.Equal(4, Module1.MBNUM);
		Assert.Equal("Output 8 pin is not on the board", Plug.Error());
		Plug.ErrorString(0);
		// Port 1 pin 2 fails the MK44 check while the output goes back to port 1, so now only
		// input 3 is reported; Dispose first closes the first start's link.
		input[1] = 2;
		output[2] = 1;
		Dispose();
		Start();
		Assert.Equal("Input 3 pin is not on the board", Plug.Error());
	}

	[Fact]
	public void UpdateFillsTheWordsAndSendsTheQueuedPoints()
	{
		controller.Command("inp 20 1");
		byte* output = Plug.E + 165440 + 9 * 5;
		output[0] = output[1] = output[2] = output[3] = output[4] = 1;
		// Input records 0 and 1 on port 5 pin 11, board input 20; record 1 negated.
		byte* input = Plug.E + 164592;
		input[0] = input[16] = input[19] = 1;
		input[17] = input[1] = 11;
		input[18] = input[2] = 5;
		Start();
		Plug.Queue(new[] { 10, 20, 30, 0, 0, 0 }, new[] { 40, -50, 60, 1, 2, 3 });
		Module1.MyUpdate();
		// Both queued points leave in the first update: the word at E+163844 moves from 0 to 2.
		Assert.Equal(2, *(int*)(Plug.E + 163844));
		Thread.Sleep(50);
		Module1.MyUpdate();
		Assert.Equal(new[] { 40, -50, 60, 1, 2, 3 }, new[] { Module1.Xp16, Module1.Yp16, Module1.Zp16, Module1.Ap16, Module1.Bp16, Module1.Cp16 });
		// Board input 20 lands in INPB bit 3, since (20-1)/16 = 1 and (20-1)%16 = 3, which gives
		// 8.
		Assert.Equal(new[] { 0, 8, 0, 0, 0, 0, 8 }, new[] { Module1.INPA, Module1.INPB, Module1.INPC, Module1.INPD, Module1.OutS1, Module1.OutS2, Module1.OutS3 });
		// Record 0 reads the high pin as active; record 1, being negated, reads it as inactive.
		Assert.Equal(new byte[] { 1, 0 }, new[] { input[4], input[20] });
		Assert.Contains("out 0000 0000 0008", controller.Command("inp 20 0"));
		Assert.Equal(0, Module1.ZbuffT + Module1.TxErr);
	}

	[Fact]
	public void FlagsAreSentOnceAndJogsMoveTheirAxis()
	{
		Start();
		*(double*)(Plug.P + 1176624) = 0.5;
		*(int*)(Plug.P + 1176604) = 1;
		*(long*)(Plug.P + 2384616) = 5;
		Module1.piNotify(3);
		Module1.MyUpdate();
		Module1.piNotify(12);
		Module1.piNotify(4);
		Module1.piNotify(-1);
		Module1.MyUpdate();
		Module1.piJogOn(2, 1, 10);
		Thread.Sleep(200);
		Module1.MyUpdate();
		Assert.True(Module1.Jog && Module1.HRUN && Module1.Zp16 < -1000);
		Module1.piJogOff(2);
		Module1.MyUpdate();
		int stopped = Module1.Zp16;
		Thread.Sleep(100);
		Module1.MyUpdate();
		Assert.False(Module1.Jog);
		Assert.Equal(stopped, Module1.Zp16);
		controller.Command("status");
		string log = controller.Log.ToString();
		foreach (string sent in new[] { "spindle on ccw 50%", "spindle off", "rewind", "stop", "program not running 20", "jog axis 2 dir 1" })
		{
			Assert.Contains("002 < " + sent, log);
		}
		Assert.Equal(0L, *(long*)(Plug.P + 2384616));
		// Each flag is cleared once its command has been sent, so none repeats on a later update.
		Assert.False(Module1.SpindleOn || Module1.SpindleOff || Module1.Rew || Module1.Stop || Module1.PRGNRUN != 0);
	}

	[Fact]
	public void DwellHoldsTheBlocksUntilItHasRunOut()
	{
		Start();
		Plug.Queue(new[] { 5, 5, 5, 5, 5, 5 });
		// 0.5 s less 200 ms gives 300 ms, so the block waits on the first update and leaves after
		// 350 ms.
		Module1.piDoDwell(0.5);
		Module1.MyUpdate();
		Assert.Equal(0, *(int*)(Plug.E + 163844));
		Thread.Sleep(350);
		Module1.MyUpdate();
		Assert.Equal(1, *(int*)(Plug.E + 163844));
	}

	[Fact]
	public void AnalogInputsLandInTheirDrosAndOutputsGoOutInTheirUnits()
	{
		controller.Command("analog 1 2.5");
		controller.Command("analog 2 5");
		dros[1001] = 40;
		*(double*)(Plug.P + 1176624) = 0.3;
		Start();
		MG.UC3005lpt.textBox2.Text = "1000";
		Module1.UserDROAnIn2 = 1002;
		Module1.UnitAnIn2 = Module1.UnitAnOut2 = 1;
		Module1.UserDROAnOut2 = 1001;
		Module1.SpindleAnalogOut = Module1.FROIn = true;
		Module1.MyUpdate();
		Assert.Equal(2.5, dros[1000]);
		// Unit 1 scales by ten: analog 2's 5 V reads as 50, and DRO 1001's 40 goes out as 4.00 V.
		Assert.Equal(50, dros[1002]);
		string status = controller.Command("status");
		Assert.Contains("out 3.00 4.00 0.00 0.00 V | spindle override off, feed override 50% (analog 2)", status);
	}

	[Theory]
	[InlineData(true, 0)]
	[InlineData(false, 1)]
	public void AnEstopOfTheControllerRaisesTheHostsAndDereferencesIfSet(bool dereference, byte referenced)
	{
		Start();
		Module1.DereferenceAxisOnEstop = dereference;
		for (int axis = 0; axis < 6; axis++)
		{
			Plug.E[166553 + axis] = 1;
		}
		// The estop is raised and dropped around one update, so only that update sees it.
		controller.Command("estop 1");
		Module1.MyUpdate();
		controller.Command("estop 0");
		Assert.Equal(1, Plug.E[166367]);
		Assert.Equal(new[] { referenced, referenced, referenced, referenced, referenced, referenced }, new[] { Plug.E[166553], Plug.E[166554], Plug.E[166555], Plug.E[166556], Plug.E[166557], Plug.E[166558] });
	}

	// Port 1 pin 1 of each output record 7 to 19, every state bit set: board 10 copies it (SetOut),
	// 4 and 6 negate it (SetOutN), others leave the records; 13 to 15 are never driven.
	[Theory]
	[InlineData(10, 1)]
	[InlineData(4, 0)]
	[InlineData(6, 0)]
	[InlineData(5, 2)]
	public void OutCheckMirrorsTheStateWordsByBoard(int board, int driven)
	{
		Plug.Reset();
		Module1.MBNUM = board;
		Module1.OutS1 = Module1.OutS2 = Module1.OutS3 = 65535;
		for (int x = 7; x < 20; x++)
		{
			byte* record = Plug.E + 165440 + x * 5;
			record[0] = record[1] = record[2] = record[3] = 1;
			// Byte 4 starts at 2, a value neither copying nor negating yields, so an untouched
			// record keeps it.
			record[4] = 2;
		}
		Module1.OutCheck();
		for (int x = 7; x < 20; x++)
		{
			Assert.Equal(x >= 13 && x <= 15 ? 2 : driven, Plug.E[165440 + x * 5 + 4]);
		}
	}

	// Input record 0 on a port and pin: the LPT layout and the MK44 one.
	[Theory]
	[InlineData(1, 2, true, false)]
	[InlineData(1, 10, true, true)]
	[InlineData(2, 2, false, true)]
	[InlineData(3, 15, true, true)]
	[InlineData(4, 14, false, true)]
	[InlineData(4, 30, false, true)]
	[InlineData(5, 5, true, false)]
	[InlineData(0, 10, false, false)]
	public void PinChecksByPort(int port, int pin, bool lpt, bool mk44)
	{
		Plug.Reset();
		Plug.E[164593] = (byte)pin;
		Plug.E[164594] = (byte)port;
		Assert.Equal(lpt, Module1.LPTPinCheck(0));
		Assert.Equal(mk44, Module1.LPTPinCheckMK44(0));
	}

	// Codes are an output record (7 to 12, 16 to 19) times 256 plus 47 or 48, channels 1 to 20 in
	// that order; boards 4 and 6 swap each pair.
	[Theory]
	[InlineData(10, 0)]
	[InlineData(4, 1)]
	[InlineData(6, 1)]
	public void CommCheckNumbersTheChannels(int board, int swap)
	{
		Module1.MBNUM = board;
		int[] records = { 7, 8, 9, 10, 11, 12, 16, 17, 18, 19 };
		for (int i = 0; i < 20; i++)
		{
			// On board 10 with i = 0, 7*256+47 = 1839 gives 1; on boards 4 and 6 the XOR makes
			// 1839 give 2.
			Assert.Equal(i + 1, Module1.CommCheck(records[i / 2] * 256 + 47 + (i % 2 ^ swap)));
		}
		Assert.Equal(0, Module1.CommCheck(13 * 256 + 47));
	}
}
