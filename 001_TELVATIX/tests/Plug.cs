using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

// Test helpers: the host's two blocks, the host's error string, and the controller stand-in.
internal static unsafe class Plug
{
	internal static readonly IntPtr Engine = Marshal.AllocHGlobal(196608);
	internal static readonly IntPtr Planner = Marshal.AllocHGlobal(2800000);
	private static readonly byte[] Zero = new byte[2800000];

	internal static byte* E => (byte*)Engine;

	internal static byte* P => (byte*)Planner;

	// Module1's state back to zero, the link closed, the blocks zeroed and handed to Module1.
	internal static void Reset()
	{
		Module1.UpdateTimer?.Stop();
		if (Module1.USBconnect)
		{
			Module1.FT_Close(Module1.ftHandle);
		}
		foreach (FieldInfo field in typeof(Module1).GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public))
		{
			if (field.FieldType == typeof(bool) || field.FieldType == typeof(int))
			{
				field.SetValue(null, Activator.CreateInstance(field.FieldType));
			}
		}
		Marshal.Copy(Zero, 0, Engine, 196608);
		Marshal.Copy(Zero, 0, Planner, 2800000);
		Module1.Engine = (void*)Engine;
		Module1.MainPlanner = (void*)Planner;
		Module1.ProfileName = null;
	}

	// The error string as the host makes it: 16-byte header, capacity, one reference.
	internal static void ErrorString(int capacity)
	{
		byte* header = (byte*)Marshal.AllocHGlobal(17 + capacity);
		*(int*)(header + 4) = 0;
		*(int*)(header + 8) = capacity;
		*(int*)(header + 12) = 1;
		header[16] = 0;
		*(IntPtr*)(P + 1161996) = (IntPtr)(header + 16);
	}

	internal static string Error()
	{
		sbyte* text = *(sbyte**)(P + 1161996);
		Assert.Equal(new string(text).Length, *(int*)((byte*)text - 12));
		return new string(text);
	}

	internal static string Profile(string entries)
	{
		string path = Path.GetTempFileName();
		File.WriteAllText(path, "<profile><UC100>" + entries + "</UC100></profile>");
		return path;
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
}

// The controller stand-in for part 001, on a free port that the FTDI stand-in is pointed at.
public sealed class Controller : IDisposable
{
	private readonly Process process;
	internal readonly StringBuilder Log = new StringBuilder();

	public Controller()
	{
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		string exe = Path.Combine(Path.GetDirectoryName(typeof(Controller).Assembly.Location), "Controller.exe");
		process = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" 001 " + port)
		{
			UseShellExecute = false,
			RedirectStandardInput = true,
			RedirectStandardOutput = true
		});
		process.StandardOutput.ReadLine();
		Environment.SetEnvironmentVariable("FTD2XX_PORT", port.ToString());
		for (int tries = 0; ; tries++)
		{
			try
			{
				new TcpClient("127.0.0.1", port).Close();
				break;
			}
			catch (SocketException) when (tries < 50)
			{
				Thread.Sleep(100);
			}
		}
	}

	// A typed command; returns its answer, keeping the controller's log lines before it in Log.
	internal string Command(string line)
	{
		process.StandardInput.WriteLine(line);
		string answer;
		while ((answer = process.StandardOutput.ReadLine()).StartsWith("001 <"))
		{
			Log.AppendLine(answer);
		}
		return answer;
	}

	public void Dispose()
	{
		process.Kill();
		process.Dispose();
	}
}
