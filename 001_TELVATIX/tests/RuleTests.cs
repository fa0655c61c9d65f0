using System;
using System.IO;
using System.Runtime.InteropServices;
using Xunit;

// Module1's rules that need no controller.
[Collection("Module1")]
public unsafe class RuleTests
{
	public RuleTests()
	{
		Plug.Reset();
	}

	[Theory]
	[InlineData(1839, 1)]
	[InlineData(3120, 12)]
	[InlineData(4143, 13)]
	[InlineData(4912, 20)]
	[InlineData(1841, 0)]
	public void CommCheckNumbersTheReplyCodes(int code, int number)
	{
		Assert.Equal(number, Module1.CommCheck(code));
	}

	[Theory]
	[InlineData(0, 1.5, 1300)]
	[InlineData(1, 1500, 1300)]
	[InlineData(0, 0.1, 0)]
	public void DoDwellStoresMillisecondsLess200(byte milliseconds, double time, int stored)
	{
		Plug.P[1171517] = milliseconds;
		Module1.piDoDwell(time);
		Assert.Equal(stored, *(int*)(Plug.E + 166476));
		Assert.Equal(stored, Module1.DwellTime);
	}

	[Fact]
	public void SetMachErrorWritesTheHostStringThenEmptiesIt()
	{
		Plug.ErrorString(4);
		Module1.MachError("Input 3 pin is not on the controller");
		Assert.Equal("Input 3 pin is not on the controller", Plug.Error());
		Module1.SetMachError(null);
		Assert.Equal("", Plug.Error());
	}

	[Theory]
	[InlineData(1, 0, 1, 0, 65535 - 2048)]
	[InlineData(1, 1, 1, 0, 65535)]
	[InlineData(1, 1, 0, 0, 65535 - 2048)]
	[InlineData(1, 0, 1, 1, 65535)]
	[InlineData(0, 0, 1, 0, 65535 - 16)]
	[InlineData(15, 0, 1, 0, 65535)]
	public void GetOutClearsTheBitOfEachActiveOutput(sbyte pin, byte negated, byte state, byte estop, int word)
	{
		byte* record = Plug.E + 165440 + 5 * 3;
		record[0] = 1;
		record[1] = (byte)pin;
		record[2] = 1;
		record[3] = negated;
		record[4] = state;
		Plug.E[166367] = estop;
		Module1.GetOut();
		Assert.Equal(word, Module1.@out);
	}

	[Theory]
	[InlineData(10, 1, 0, 1, 1)]
	[InlineData(10, 1, 1, 1, 0)]
	[InlineData(15, 1, 0, 16, 1)]
	[InlineData(14, 1, 0, 31, 7)]
	[InlineData(10, 2, 0, 1, 7)]
	public void GetInpSetsTheInputRecordsFromTheInputWord(sbyte pin, byte port, byte negated, int word, byte activated)
	{
		byte* record = Plug.E + 164592 + 16 * 5;
		record[0] = 1;
		record[1] = (byte)pin;
		record[2] = port;
		record[3] = negated;
		record[4] = 7;
		Module1.inp = word;
		Module1.GetInp();
		Assert.Equal(activated, record[4]);
	}

	[Theory]
	[InlineData(7, 1, 0, 0, 1)]
	[InlineData(7, 1, 0, 2048, 0)]
	[InlineData(7, 1, 1, 0, 0)]
	[InlineData(18, 17, 0, 65535 - 512, 1)]
	[InlineData(13, 1, 0, 0, 7)]
	[InlineData(8, 0, 0, 0, 7)]
	public void OutCheckSetsTheOutputRecordsFromTheOutputState(int port, sbyte pin, byte negated, int state, byte activated)
	{
		byte* record = Plug.E + 165440 + 5 * port;
		record[0] = 1;
		record[1] = (byte)pin;
		record[2] = 1;
		record[3] = negated;
		record[4] = 7;
		Module1.OutState = state;
		Module1.OutCheck();
		Assert.Equal(activated, record[4]);
	}

	[Theory]
	[InlineData(1, 1, 3, true)]
	[InlineData(1, 1, 14, true)]
	[InlineData(1, 1, 10, false)]
	[InlineData(1, 2, 3, false)]
	[InlineData(0, 1, 3, false)]
	public void StepAndDirCheckTakeTheControllersOutputPins(byte enabled, byte port, sbyte pin, bool served)
	{
		byte* axis = Plug.E + 2 * 96;
		axis[163955] = enabled;
		axis[163928] = axis[163929] = (byte)pin;
		axis[163930] = axis[163931] = port;
		Assert.Equal(served, Module1.StepCheck(2));
		Assert.Equal(served, Module1.DirCheck(2));
	}

	[Theory]
	[InlineData(1, 1, 10, true)]
	[InlineData(1, 1, 15, true)]
	[InlineData(1, 1, 14, false)]
	[InlineData(1, 2, 11, false)]
	[InlineData(0, 1, 12, false)]
	public void InpCheckTakesTheControllersInputPins(byte active, byte port, sbyte pin, bool served)
	{
		byte* record = Plug.E + 164592 + 16 * 9;
		record[0] = active;
		record[1] = (byte)pin;
		record[2] = port;
		Assert.Equal(served, Module1.InpCheck(9));
	}

	[Theory]
	[InlineData(true, 2, false, true, 1, 0)]
	[InlineData(false, 0, true, false, 0, 20)]
	public void NotifyStopEndsAProbeInsteadOfStopping(bool probing, int queued, bool stop, bool run, int decLoad, int notRunning)
	{
		Module1.ProbeJB = probing;
		*(int*)(Plug.E + 166492) = queued;
		*(int*)(Plug.E + 166476) = 500;
		Module1.piNotify(19);
		Assert.Equal(probing, Module1.ProbeEnd);
		Assert.Equal(decLoad, Module1.ProbeDecLoad);
		Assert.Equal(stop, Module1.Stop);
		Assert.Equal(run, Module1.PRGRUN);
		Assert.Equal(notRunning, Module1.PRGNRUN);
		Assert.Equal(0, *(int*)(Plug.E + 166492) + *(int*)(Plug.E + 166476));
	}

	[Theory]
	[InlineData(0, 1, 1800)]
	[InlineData(1, 1, 0)]
	[InlineData(1, 0, 800)]
	public void NotifySpindleOnDwellsOnlyOnADirectionChange(int current, int wanted, int dwell)
	{
		Plug.P[1175696] = 1;
		*(int*)(Plug.P + 1176604) = wanted;
		*(double*)(Plug.P + 1176944) = 1;
		*(double*)(Plug.P + 1176952) = 2;
		Module1.SpindleDir = current;
		Module1.piNotify(3);
		Assert.Equal(dwell, *(int*)(Plug.E + 166476));
		Assert.True(Module1.SpindleOn && Module1.SpindleOnTemp && !Module1.SpindleOff);
	}

	[Fact]
	public void StartWithoutControllerSaysSoAndShowsTheSettings()
	{
		Environment.SetEnvironmentVariable("FTD2XX_PORT", "1");
		Module1.piSetProName(Plug.Profile("<MaxStepRate>2</MaxStepRate><IndexPrescale>12</IndexPrescale><DereferenceAxisOnEstop>True</DereferenceAxisOnEstop>"));
		Module1.piInitControl(Plug.Engine, Plug.Planner);
		TELVATIX.XYZDemoDialog dialog = TELVATIX.MG.xyzDemoDialog;
		Assert.True(Module1.Engine == (void*)Plug.Engine && Module1.MainPlanner == (void*)Plug.Planner);
		Assert.True(Module1.UpdateTimer.Enabled);
		Assert.False(Module1.USBconnect || Module1.UC100enable);
		Assert.Equal(2, dialog.comboBox1.SelectedIndex);
		Assert.Equal("12", dialog.textBox1.Text);
		Assert.True(dialog.checkBox2.Checked && !dialog.checkBox1.Checked);
		Assert.False(dialog.Visible);
		Module1.piNotify(Module1.menuStart);
		Module1.MyUpdate();
		Assert.True(dialog.Visible && dialog.label38.Visible && !dialog.groupBox1.Visible);
		dialog.Close();
		Assert.False(dialog.Visible || dialog.IsDisposed);
	}

	[Theory]
	[InlineData(-1, 0, 100000)]
	[InlineData(1, 1, 50000)]
	[InlineData(2, 2, 25000)]
	public void KlikkSetsTheStepRateOfAllSevenAxes(int index, int rate, double steps)
	{
		Module1.piInitControl(Plug.Engine, Plug.Planner);
		Module1.UpdateTimer.Stop();
		TELVATIX.XYZDemoDialog dialog = TELVATIX.MG.xyzDemoDialog;
		dialog.comboBox1.SelectedIndex = 0;
		dialog.Show();
		int boxes = Plug.ClosingMessageBoxes(() => dialog.comboBox1.SelectedIndex = index);
		dialog.Hide();
		Assert.Equal(index == 0 ? 0 : 1, boxes);
		Assert.Equal(rate, Module1.MaxStepRate);
		Assert.True(Module1.ParamLoad);
		Assert.Equal(1, Plug.E[166367]);
		for (int axis = 0; axis < 7; axis++)
		{
			Assert.Equal(steps, ((double*)(Plug.P + 2384280))[axis]);
		}
	}

	[Theory]
	[InlineData("", 1, 1)]
	[InlineData("250", 250, 0)]
	[InlineData("12a", 1, 0)]
	[InlineData("0", 1, 0)]
	[InlineData("1000", 1, 0)]
	[InlineData("99999999999", 1, 0)]
	public void IndexChangeKeepsThePrescalerIn1To999(string text, int prescale, int warnings)
	{
		Module1.piInitControl(Plug.Engine, Plug.Planner);
		Module1.UpdateTimer.Stop();
		TELVATIX.XYZDemoDialog dialog = TELVATIX.MG.xyzDemoDialog;
		dialog.textBox1.Text = "5";
		Assert.Equal(warnings, Plug.ClosingMessageBoxes(() => dialog.textBox1.Text = text));
		Assert.Equal(prescale, Module1.IndexPrescale);
		Assert.Equal(prescale.ToString(), dialog.textBox1.Text);
	}
}

[CollectionDefinition("Module1")]
public class Module1Collection
{
}
