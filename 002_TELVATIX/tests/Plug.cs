using System;

// Test helpers: Module1's state set back and the part started as the host starts it; the blocks, the
// error string, the message boxes and the controller stand-in are in
// 001_TELVATIX/tests/StandIns.cs, which this project compiles.
public abstract unsafe partial class Plug
{
	// Module1's flags and words back to zero, the blocks zeroed and handed to Module1.
	internal static void Reset()
	{
		Module1.UpdateTimer?.Stop();
		// Set one by one: Mono's reflection can't list Module1's fields (some are function pointers).
		Module1.USBconnect = Module1.IPFE = Module1.HRUN = Module1.Jog = Module1.Stop = Module1.ParamLoad = false;
		Module1.MBNUM = Module1.OutS1 = Module1.OutS2 = Module1.OutS3 = Module1.INPA = Module1.INPB = Module1.INPC = Module1.INPD = 0;
		Module1.UserDROAnIn1 = Module1.IndexPrescale = Module1.MaxStepRate = Module1.ZbuffT = 0;
		Array.Clear(Module1.Negate, 0, 64);
		Array.Clear(Module1.InputFunction, 0, 64);
		Array.Clear(Module1.InputWasActive, 0, 64);
		ZeroBlocks();
		Module1.Engine = Engine;
		Module1.MainPlanner = Planner;
	}

	// The windows made once by the part's start, as the host starts it.
	internal static void Started()
	{
		if (TELVATIX.MG.ISOBOB == null)
			Module1.piInitControl(Engine, Planner, n => 0, (n, v) => { });
		Reset();
	}
}
