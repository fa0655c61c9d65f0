using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

// Test helpers the three parts share (002's and 003's test projects compile this file): the host's
// two blocks and its error string, the message boxes a job opens, and the controller stand-in.
public abstract unsafe partial class Plug
{
	internal static readonly IntPtr Engine = Marshal.AllocHGlobal(196608);
	internal static readonly IntPtr Planner = Marshal.AllocHGlobal(2800000);
	private static readonly byte[] Zero = new byte[2800000];

	internal static byte* E => (byte*)Engine;

	internal static byte* P => (byte*)Planner;

	// Where no controller stand-in of the tests' own runs, the FTDI stand-in is pointed at a port
	// where nothing listens, never at its default one.
	static Plug()
	{
		if (Environment.GetEnvironmentVariable("FTD2XX_PORT") == null)
		{
			Environment.SetEnvironmentVariable("FTD2XX_PORT", "1");
		}
	}

	internal static void ZeroBlocks()
	{
		Marshal.Copy(Zero, 0, Engine, 196608);
		Marshal.Copy(Zero, 0, Planner, 2800000);
	}

	// Points put in the host's trajectory ring: six axis positions at its write slot, which moves on.
	internal static void Queue(params int[][] points)
	{
		int* write = (int*)(E + 163840);
		foreach (int[] point in points)
		{
			for (int n = 0; n < 6; n++)
			{
				((int*)(E + *write * 40))[n] = point[n];
			}
			*write = (*write + 1) % 4096;
		}
	}

	// The error string as the host makes it: a 16-byte header (length, capacity, references at 4,
	// 8 and 12) before the characters, whose address the slot at MainPlanner+1161996 holds.
	internal static byte* ErrorString(int capacity, int references = 1)
	{
		byte* header = (byte*)Marshal.AllocHGlobal(17 + capacity);
		*(int*)(header + 4) = 0;
		*(int*)(header + 8) = capacity;
		*(int*)(header + 12) = references;
		header[16] = 0;
		*(IntPtr*)(P + 1161996) = (IntPtr)(header + 16);
		return header + 16;
	}

	// The error string's text, its length field checked against it.
	internal static string Error()
	{
		sbyte* text = *(sbyte**)(P + 1161996);
		Assert.Equal(new string(text).Length, *(int*)((byte*)text - 12));
		return new string(text);
	}

	// Runs the call while a timer closes the message boxes it opens; returns how many it closed.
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

// The controller stand-in for the part of this test assembly (00N_TELVATIX.Tests), on a free port:
// TCP for the USB parts 001 and 002, the FTDI stand-in pointed at it; UDP for part 003.
public sealed class Controller : IDisposable
{
	private readonly Process process;
	private readonly string part = typeof(Controller).Assembly.GetName().Name.Substring(0, 3);
	internal readonly StringBuilder Log = new StringBuilder();
	internal readonly string Port;

	public Controller()
	{
		bool udp = part == "003";
		Socket free = new Socket(AddressFamily.InterNetwork, udp ? SocketType.Dgram : SocketType.Stream, udp ? ProtocolType.Udp : ProtocolType.Tcp);
		free.Bind(new IPEndPoint(IPAddress.Loopback, 0));
		Port = ((IPEndPoint)free.LocalEndPoint).Port.ToString();
		free.Close();
		string exe = Path.Combine(Path.GetDirectoryName(typeof(Controller).Assembly.Location), "Controller.exe");
		process = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" " + part + " " + Port) { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true });
		process.StandardOutput.ReadLine();
		if (udp)
		{
			return;
		}
		Environment.SetEnvironmentVariable("FTD2XX_PORT", Port);
		for (int tries = 0; ; tries++)
		{
			try
			{
				new TcpClient("127.0.0.1", int.Parse(Port)).Close();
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
		while ((answer = process.StandardOutput.ReadLine()).StartsWith(part + " <"))
		{
			Log.AppendLine(answer);
		}
		return answer;
	}

	public void Dispose()
	{
		process.Kill();
		process.Dispose();
		Environment.SetEnvironmentVariable("FTD2XX_PORT", "1");
	}
}
