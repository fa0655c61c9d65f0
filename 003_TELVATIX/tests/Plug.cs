using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using TELVATIX;
using Xunit;

// Test helpers: the host's two blocks and error string, Module1's state set back, the window's
// message boxes closed, and the controller stand-in for part 003.
public abstract unsafe class Plug : IDisposable
{
	private static readonly IntPtr EngineBlock = Marshal.AllocHGlobal(196608);
	private static readonly IntPtr PlannerBlock = Marshal.AllocHGlobal(2800000);
	private static readonly byte[] Zero = new byte[2800000];
	private Process controller;

	internal static byte* E => (byte*)EngineBlock;

	internal static byte* P => (byte*)PlannerBlock;

	protected Plug()
	{
		Marshal.Copy(Zero, 0, EngineBlock, 196608);
		Marshal.Copy(Zero, 0, PlannerBlock, 2800000);
		Module1.Engine = EngineBlock;
		Module1.MainPlanner = PlannerBlock;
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
		if (controller != null)
		{
			controller.Kill();
			controller.Dispose();
		}
	}

	// The error string as the host makes it: 16-byte header, capacity, the given references.
	internal static byte* ErrorString(int capacity, int references)
	{
		byte* header = (byte*)Marshal.AllocHGlobal(17 + capacity);
		*(int*)(header + 4) = 0;
		*(int*)(header + 8) = capacity;
		*(int*)(header + 12) = references;
		header[16] = 0;
		*(IntPtr*)(P + 1161996) = (IntPtr)(header + 16);
		return header + 16;
	}

	internal static string Error()
	{
		sbyte* text = *(sbyte**)(P + 1161996);
		Assert.Equal(new string(text).Length, *(int*)((byte*)text - 12));
		return new string(text);
	}

	// Runs the call while a timer closes the message box it opens; returns how many it closed.
	internal static int ClosingMessageBoxes(Action call)
	{
		int closed = 0;
		System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer { Interval = 100 };
		closer.Tick += (sender, e) =>
		{
			foreach (Form form in Application.OpenForms)
			{
				if (form.Modal)
				{
					form.Close();
					closed++;
					return;
				}
			}
		};
		closer.Start();
		call();
		closer.Dispose();
		return closed;
	}

	// Starts the controller stand-in on a free port and the part against it, as the host does.
	internal void Start()
	{
		UdpClient free = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
		int port = ((IPEndPoint)free.Client.LocalEndPoint).Port;
		free.Close();
		string exe = Path.Combine(Path.GetDirectoryName(typeof(Plug).Assembly.Location), "Controller.exe");
		controller = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" 003 " + port)
		{
			UseShellExecute = false,
			RedirectStandardInput = true,
			RedirectStandardOutput = true
		});
		controller.StandardOutput.ReadLine();
		Thread.Sleep(300);
		string profile = Path.GetTempFileName();
		File.WriteAllText(profile, "<profile><UC400ETH><IPAddress>127.0.0.1</IPAddress><Port>" + port + "</Port></UC400ETH></profile>");
		Module1.piSetProName(profile);
		Module1.piInitControl(Module1.Engine, Module1.MainPlanner);
		Module1.UpdateTimer.Stop();
		Assert.True(Module1.ETHconnect);
	}

	// A typed command for the stand-in; returns its answer.
	internal string Say(string line)
	{
		controller.StandardInput.WriteLine(line);
		return controller.StandardOutput.ReadLine();
	}

	// Lets the stand-in run for the given time, then takes its status (MyUpdate's exchange).
	internal static void Update(int milliseconds)
	{
		Thread.Sleep(milliseconds);
		Module1.MyUpdate();
	}
}
