/*
 * Calls the host's entries one at a time from a state Plug.Reset cleared, then checks what each
 * leaves behind. piInitControl keeps the profile name and pointers and creates the five windows
 * and a running timer. piDoDwell writes the engine's dwell. SetMachError writes the host's error
 * string, and piReset asks for reload and stop.
 */
using System;
using TELVATIX;
using Xunit;

// The part's start and the host's entries.
public unsafe class StartTests
{
	[Fact]
	public void StartKeepsTheHostsPointersAndCreatesTheWindows()
	{
		Plug.Reset();
		Module1.piSetProName("/tmp/profile.xml");
		Module1.piInitControl(Plug.Engine, Plug.Planner, n => 0, (n, v) => { });
		Assert.Equal("/tmp/profile.xml", Module1.ProfileName);
		Assert.Equal(Plug.Engine, (IntPtr)Module1.Engine);
		Assert.Equal(Plug.Planner, (IntPtr)Module1.MainPlanner);
		Assert.NotNull(MG.xyzDemoDialog);
		Assert.NotNull(MG.UC300stepperio);
		Assert.NotNull(MG.UC3005lpt);
		Assert.NotNull(MG.MK44A);
		Assert.NotNull(MG.ISOBOB);
		Assert.NotEqual(0, Module1.menuStart);
		Assert.True(Module1.UpdateTimer.Enabled);
		// Stopped so the timer doesn't run MyUpdate during later tests.
		Module1.UpdateTimer.Stop();
	}

	// Seconds unless the planner flag says milliseconds, 200 ms off, clamped at 0.
	[Theory]
	[InlineData(0, 1.5, 1300)]
	[InlineData(1, 1500, 1300)]
	[InlineData(0, 0.1, 0)]
	public void DwellLandsInTheEngine(byte milliseconds, double time, int expected)
	{
		Plug.Reset();
		Plug.P[1171517] = milliseconds;
		Module1.piDoDwell(time);
		// Both 1.5 s and 1500 ms become 1300; 0.1 s gives 100 - 200, which is clamped to 0.
		Assert.Equal(expected, *(int*)(Plug.E + 166476));
	}

	[Fact]
	public void MachErrorWritesTheHostsStringThenClearsIt()
	{
		Plug.Reset();
		Plug.ErrorString(4);
		fixed (byte* text = System.Text.Encoding.ASCII.GetBytes("Pin 13 of port 2 can not be used\0"))
			Module1.SetMachError((sbyte*)text);
		Assert.Equal("Pin 13 of port 2 can not be used", Plug.Error());
		Module1.SetMachError(null);
		Assert.Equal("", Plug.Error());
	}

	[Fact]
	public void ResetReloadsAndStops()
	{
		Plug.Reset();
		Module1.piReset();
		Assert.True(Module1.ParamLoad);
		Assert.True(Module1.Stop);
	}
}
