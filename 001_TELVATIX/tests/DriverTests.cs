using System.Drawing;
using System.IO;
using System.Threading;
using Xunit;

// The jobs that talk to the controller, with the controller stand-in on loopback.
[Collection("Module1")]
public unsafe class DriverTests : IClassFixture<Controller>
{
	private readonly Controller controller;

	public DriverTests(Controller controller)
	{
		this.controller = controller;
		Plug.Reset();
		Plug.ErrorString(0);
		controller.Command("status");
		controller.Log.Clear();
	}

	private void Start()
	{
		Module1.piInitControl(Plug.Engine, Plug.Planner);
		Module1.UpdateTimer.Stop();
		Assert.True(Module1.USBconnect && Module1.UC100enable);
	}

	[Fact]
	public void StartLoadsTheSettingsIntoTheControllerAndReportsPinsItLacks()
	{
		Module1.piSetProName(Plug.Profile("<MaxStepRate>1</MaxStepRate><IndexPrescale>7</IndexPrescale><THCDwellEnable>True</THCDwellEnable>"));
		byte* axis = Plug.E + 96;
		axis[163955] = 1;
		axis[163928] = 3;
		axis[163929] = 12;
		axis[163930] = axis[163931] = 1;
		Start();
		Assert.Contains("step rate 50000, index prescaler 7, THC dwell True, dereference on estop False", controller.Command("status"));
		Assert.Equal("Y axis direction pin is not on the controller", Plug.Error());
	}

	[Fact]
	public void UpdateExchangesInputsAndOutputsAndSendsTheQueuedPoints()
	{
		Start();
		byte* output = Plug.E + 165440;
		output[0] = output[2] = output[4] = 1;
		output[1] = 1;
		byte* input = Plug.E + 164592 + 16 * 4;
		input[0] = input[2] = 1;
		input[1] = 11;
		controller.Command("inp 1 1");
		Plug.Queue(new[] { 10, 20, 30, 0, 0, 0 }, new[] { 40, -50, 60, 1, 2, 3 });
		TELVATIX.MG.xyzDemoDialog.Show();
		Module1.MyUpdate();
		Assert.Equal(2, *(int*)(Plug.E + 163844));
		Thread.Sleep(50);
		Module1.MyUpdate();
		Module1.MyUpdate();
		TELVATIX.MG.xyzDemoDialog.Hide();
		Assert.Equal(new[] { 40, -50, 60, 1, 2, 3 }, new[] { Module1.Xp16, Module1.Yp16, Module1.Zp16, Module1.Ap16, Module1.Bp16, Module1.Cp16 });
		Assert.Equal(2, Module1.inp);
		Assert.Equal(1, input[4]);
		Assert.Equal(Color.Yellow, TELVATIX.MG.xyzDemoDialog.pictureBox11.BackColor);
		Assert.Equal(65535 - 2048, Module1.OutState);
		Assert.Contains("out F7FF", controller.Command("inp 1 0"));
		Assert.False(Module1.HRUN);
		Assert.Equal(0, Module1.ZbuffT + Module1.TxErr);
	}

	[Fact]
	public void FlagsFromTheHostAreSentOnceAsCommands()
	{
		Start();
		*(double*)(Plug.P + 1176624) = 0.5;
		*(int*)(Plug.P + 1176604) = 1;
		Module1.piNotify(3);
		Module1.MyUpdate();
		Module1.piNotify(12);
		Module1.piNotify(4);
		Module1.piReset();
		Module1.MyUpdate();
		Module1.MyUpdate();
		controller.Command("status");
		string log = controller.Log.ToString();
		controller.Log.Clear();
		Assert.Contains("spindle on ccw 50%", log);
		Assert.Equal(1, Module1.SpindleDir);
		Assert.Contains("spindle off", log);
		Assert.Contains("rewind", log);
		Assert.Contains("001 < stop", log);
		Assert.Equal(2, log.Split(new[] { "parameters" }, 0).Length - 1);
		Assert.False(Module1.SpindleOn || Module1.SpindleOnTemp || Module1.SpindleOff || Module1.Rew || Module1.Stop || Module1.ParamLoad);
	}

	[Fact]
	public void DwellHoldsTheBlocksUntilItHasRunOut()
	{
		Start();
		Plug.Queue(new[] { 5, 5, 5, 5, 5, 5 });
		Module1.piDoDwell(0.5);
		Module1.MyUpdate();
		Assert.Equal(0, *(int*)(Plug.E + 163844));
		Thread.Sleep(350);
		Module1.MyUpdate();
		Assert.Equal(1, *(int*)(Plug.E + 163844));
		Assert.Equal(0, *(int*)(Plug.E + 166476));
	}

	[Fact]
	public void JogMovesTheAxisUntilStopped()
	{
		Start();
		Module1.MyUpdate();
		int start = Module1.Zp16;
		Module1.piJogOn(2, 1, 10);
		Thread.Sleep(200);
		Module1.MyUpdate();
		Assert.True(Module1.Jog && Module1.HRUN);
		Assert.True(start - Module1.Zp16 >= 1000);
		Module1.piJogOff(2);
		Module1.MyUpdate();
		int stopped = Module1.Zp16;
		Thread.Sleep(100);
		Module1.MyUpdate();
		Assert.False(Module1.Jog);
		Assert.Equal(stopped, Module1.Zp16);
	}

	[Fact]
	public void StopPlugEndsTheControllerAndWritesTheSettingsTheNextStartReads()
	{
		string profile = Plug.Profile("");
		Module1.piSetProName(profile);
		Start();
		Module1.MaxStepRate = 2;
		Module1.IndexPrescale = 33;
		Module1.THCDwellEnable = true;
		Module1.piStopPlug();
		Assert.Contains("out FFFF", controller.Command("status"));
		Assert.Contains("001 < end", controller.Log.ToString());
		Plug.Reset();
		Module1.piSetProName(profile);
		Start();
		Assert.True(Module1.MaxStepRate == 2 && Module1.IndexPrescale == 33 && Module1.THCDwellEnable);
		File.Delete(profile);
	}

	[Fact]
	public void AFailedTransferCountsInTheErrorFigures()
	{
		Start();
		Module1.USBout(13);
		Assert.Equal(1, Module1.TxErr);
		Module1.MyUpdate();
		Assert.True(Module1.USBconnect);
		Assert.NotEqual(0, Module1.RxErr1);
	}

	[Fact]
	public void ControllerEstopRaisesTheHostsAndDereferencesTheAxes()
	{
		Start();
		Module1.DereferenceAxisOnEstop = true;
		Plug.E[166553] = Plug.E[166558] = 1;
		controller.Command("estop 1");
		Module1.MyUpdate();
		controller.Command("estop 0");
		Assert.Equal(1, Plug.E[166367]);
		Assert.Equal(0, Plug.E[166553] + Plug.E[166558]);
	}

	[Fact]
	public void USBErrRepDropsWhatIsWaitingOnTheLink()
	{
		Start();
		byte[] frame = { 0xA5, 20, 2, 0xFF, 0xFF, 20 };
		byte[] reply = new byte[64];
		uint done;
		fixed (byte* bytes = frame)
		{
			Module1.FT_Write(Module1.ftHandle, bytes, 6, &done);
		}
		Thread.Sleep(100);
		Module1.USBErrRep();
		fixed (byte* bytes = reply)
		{
			Assert.Equal(0u, Module1.FT_Read(Module1.ftHandle, bytes, 64, &done));
		}
		Assert.Equal(0u, done);
	}
}
