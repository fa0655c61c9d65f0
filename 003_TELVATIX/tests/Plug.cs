using System;
using System.IO;
using System.Threading;
using TELVATIX;
using Xunit;

// Test helpers: Module1's state set back for each test and the part started against the controller
// stand-in; the blocks, the error string, the message boxes and the stand-in are in
// 001_TELVATIX/tests/StandIns.cs, which this project compiles.
public abstract unsafe partial class Plug : IDisposable
{
	private Controller controller;

	protected Plug()
	{
		ZeroBlocks();
		Module1.Engine = Engine;
		Module1.MainPlanner = Planner;
		Module1.write_mutex = Module1.CreateMutexA(null, 0, null);
		Module1.ProfileName = null;
		Module1.ethSocket = null;
		Module1.ETHconnect = Module1.Stop = Module1.ParamLoad = Module1.Probe = Module1.probing = false;
		Module1.HomeRun = Module1.Home = Module1.HRUN = Module1.ProbeJB = false;
		Module1.Errorcont = Module1.Zbuff = Module1.ZbuffT = 0;
		Module1.HWbuffSize = 1;
		MG.xyzDemoDialog = null;
	}

	public void Dispose()
	{
		Module1.UpdateTimer?.Dispose();
		Module1.UpdateTimer = null;
		MG.xyzDemoDialog?.Dispose();
		Module1.ethSocket?.Close();
		controller?.Dispose();
	}

	// Starts the controller stand-in on a free port and the part against it, as the host does.
	internal void Start()
	{
		controller = new Controller();
		string profile = Path.GetTempFileName();
		File.WriteAllText(profile, "<profile><UC400ETH><IPAddress>127.0.0.1</IPAddress><Port>" + controller.Port + "</Port></UC400ETH></profile>");
		Module1.piSetProName(profile);
		Module1.piInitControl(Module1.Engine, Module1.MainPlanner);
		Module1.UpdateTimer.Stop();
		Assert.True(Module1.ETHconnect);
	}

	// A typed command for the stand-in; returns its answer.
	internal string Say(string line)
	{
		return controller.Command(line);
	}

	// Lets the stand-in run for the given time, then takes its status (MyUpdate's exchange).
	internal static void Update(int milliseconds)
	{
		Thread.Sleep(milliseconds);
		Module1.MyUpdate();
	}
}
