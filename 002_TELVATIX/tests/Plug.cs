using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

// Test helpers: the host's two blocks and error string, Module1's state set back, message boxes.
internal static unsafe class Plug
{
	internal static readonly IntPtr Engine = Marshal.AllocHGlobal(196608);
	internal static readonly IntPtr Planner = Marshal.AllocHGlobal(2800000);
	private static readonly byte[] Zero = new byte[2800000];

	internal static byte* E => (byte*)Engine;

	internal static byte* P => (byte*)Planner;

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
		Marshal.Copy(Zero, 0, Engine, 196608);
		Marshal.Copy(Zero, 0, Planner, 2800000);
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

	// The error string as the host makes it: a 16-byte header (length, capacity, references at 4,
	// 8 and 12) before the characters, whose address the slot at MainPlanner+1161996 holds.
	internal static void ErrorString(int capacity)
	{
		byte* header = (byte*)Marshal.AllocHGlobal(17 + capacity);
		*(int*)(header + 4) = 0;
		*(int*)(header + 8) = capacity;
		*(int*)(header + 12) = 1;
		header[16] = 0;
		*(IntPtr*)(P + 1161996) = (IntPtr)(header + 16);
	}

	internal static string Error(out int length)
	{
		sbyte* text = *(sbyte**)(P + 1161996);
		length = *(int*)((byte*)text - 12);
		return new string(text);
	}

	// Runs the call while a timer closes the message boxes it opens; returns how many it closed.
	internal static int ClosingMessageBoxes(Action call)
	{
		int closed = 0;
		Timer closer = new Timer { Interval = 100 };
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
