using System;
using System.Drawing;
using TELVATIX;
using Xunit;

// The start and the jobs that talk to the controller, with the controller stand-in on loopback.
[Collection("Module1")]
public unsafe class DriverTests : Plug
{
	[Fact]
	public void StartWithoutControllerShowsTheWindowSayingSoAndReportsUnusablePins()
	{
		// A host error string with capacity 8 and one reference; the message asserted at the end
		// is longer than that.
		ErrorString(8, 1);
		// X axis enabled with step pin 10 on port 1, which StepCheck rejects (see the pin checks
		// in RuleTests), so the start must report it.
		E[163955] = 1;
		E[163928] = 10;
		E[163929] = 2;
		E[163930] = E[163931] = 1;
		// Cleared so the next two asserts show piInitControl storing its own arguments.
		Module1.Engine = Module1.MainPlanner = IntPtr.Zero;
		// No Start here: Plug left ProfileName and ethSocket null, so no controller is found.
		Module1.piInitControl((IntPtr)E, (IntPtr)P);
		Assert.Equal((IntPtr)E, Module1.Engine);
		Assert.Equal((IntPtr)P, Module1.MainPlanner);
		Assert.True(Module1.write_mutex != null);
		Assert.True(Module1.UpdateTimer.Enabled);
		Assert.False(Module1.ETHconnect);
		Assert.True(MG.xyzDemoDialog.Visible);
		Assert.True(MG.xyzDemoDialog.label38.Visible);
		Assert.False(MG.xyzDemoDialog.groupBox1.Visible);
		Assert.Equal("X axis step pin is not on the controller", Error());
	}

	[Fact]
	public void StartLearnsTheControllerAndACorruptedAnswerIsCounted()
	{
		Start();
		Assert.True(Module1.FWcheck && Module1.UC100enable);
		Assert.Equal(512, Module1.HWbuffSize);
		Assert.False(MG.xyzDemoDialog.label38.Visible);
		// Only the next answer has a broken checksum. The second exchange is good and leaves the
		// count at 1, so a good answer neither adds to the count nor clears it.
		Say("corrupt");
		Update(0);
		Assert.Equal(1, Module1.Errorcont);
		Update(0);
		Assert.Equal(1, Module1.Errorcont);
	}

	[Fact]
	public void UpdateExchangesInputsOutputsAndStreamsTheRing()
	{
		Start();
		E[164592] = 1;
		E[164593] = 13;
		E[164594] = 1;
		// Output record 0 (5 bytes each): pin 1 on port 2, asserted. Record 7 below is pin 4 on
		// port 1, set only by the board's outset.
		E[165440] = 1;
		E[165441] = 1;
		E[165442] = 2;
		E[165444] = 1;
		E[165440 + 35] = 1;
		E[165441 + 35] = 4;
		E[165442 + 35] = 1;
		Say("input 1 13 1");
		Say("outset 1 2");
		Queue(new[] { 100, 200, 300, 400, 500, 600 });
		Update(0);
		Update(100);
		Assert.Equal(1, E[164596]);
		Assert.Equal(1, E[165444 + 35]);
		Assert.Contains("out FFFD FFFF 7FFF", Say("status"));
		Assert.Equal(1, *(int*)(E + 163844));
		Assert.Equal(new[] { 100, 200, 300, 400, 500, 600 }, new[] { Module1.Xp16, Module1.Yp16, Module1.Zp16, Module1.Ap16, Module1.Bp16, Module1.Cp16 });
		Assert.Equal(200, *(int*)(E + 164016));
		Module1.piUpdate();
		Assert.Equal("100", MG.xyzDemoDialog.label9.Text);
		Assert.Equal(Color.Yellow, MG.xyzDemoDialog.pictureBox13.BackColor);
	}

	[Fact]
	public void UpdateSendsResetParametersAndProbeAndTakesTheProbeHit()
	{
		Start();
		Module1.piReset();
		Module1.IndexPrescale = 4;
		Module1.EncAPin = 2;
		Module1.EncAPort = 2;
		Module1.EncPPR = 500;
		Module1.piProbe();
		Module1.piUpdate();
		Assert.False(Module1.Stop || Module1.ParamLoad || Module1.Probe);
		Assert.Contains("probe True", Say("status"));
		Assert.Contains("param 4 7 0 500 0", Say("status"));
		Update(0);
		Assert.True(Module1.ProbeJB);
		Say("hit");
		Update(0);
		Module1.piUpdate();
		Assert.Equal(1, E[166633]);
		Assert.False(Module1.probing);
	}

	[Fact]
	public void JogPurgeAndHomeReachTheControllerAndComeBackInItsStatus()
	{
		Start();
		Module1.piJogOn(0, 1, 2000);
		Update(200);
		Assert.True(Module1.Jog && Module1.Xp16 < 0);
		Module1.piJogOff(0);
		Update(0);
		Assert.False(Module1.Jog);
		*(int*)(E + 164016) = 700;
		// 63 covers all six axes, so Y takes the 700 written into axis 1's host position.
		Module1.piPurge(63);
		Update(0);
		Assert.Equal(700, Module1.Yp16);
		Module1.piHome(1);
		Assert.True(Module1.Home && Module1.HomeRun);
		Update(700);
		Module1.piUpdate();
		Assert.False(Module1.HomeRun);
		Assert.Equal(0, Module1.Yp16);
		Assert.Equal(1, E[166554]);
		Assert.Equal(0, E[166784]);
	}

	[Fact]
	public void WindowControlsSetTheirValuesLockWhileRunningAndClosingHides()
	{
		Module1.piInitControl((IntPtr)E, (IntPtr)P);
		XYZDemoDialog dialog = MG.xyzDemoDialog;
		dialog.textBox1.Text = "12";
		Assert.Equal(12, Module1.IndexPrescale);
		dialog.comboBox2.SelectedIndex = 3;
		dialog.comboBox4.SelectedIndex = 1;
		dialog.checkBox5.Checked = true;
		Assert.True(Module1.EncAPin == 3 && Module1.EncAPort == 1 && Module1.EncRevDir && Module1.ParamLoad);
		Module1.ETHconnect = true;
		Module1.HRUN = true;
		Module1.InOutMonitor();
		Assert.False(dialog.comboBox2.Enabled || dialog.textBox2.Enabled);
		Module1.HRUN = false;
		Module1.InOutMonitor();
		Assert.True(dialog.comboBox2.Enabled);
		dialog.Close();
		Assert.False(dialog.Visible || dialog.IsDisposed);
	}
}
