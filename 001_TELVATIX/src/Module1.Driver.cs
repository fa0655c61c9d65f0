using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows.Forms;

// The host's start entries and the driver for the controller on USB, whose link, frames and
// codes are in Module1.Link.cs.
internal partial class Module1
{
	internal static unsafe void* Engine;

	internal static unsafe void* MainPlanner;

	internal static unsafe char* ProfileName;

	internal static int menuStart;

	internal static int MaxStepRate;

	internal static int IndexPrescale = 1;

	internal static bool THCDwellEnable;

	internal static bool DereferenceAxisOnEstop;

	internal static bool UC100enable;

	internal static bool USBconnect;

	internal static unsafe void* ftHandle;

	internal static bool Stop;

	internal static bool ParamLoad;

	internal static bool SpindleOn;

	internal static bool SpindleOnTemp;

	internal static bool SpindleOff;

	internal static bool SpindleSpeed;

	internal static int SpindleDir;

	internal static bool Rew;

	internal static bool PRGRUN;

	internal static int PRGNRUN;

	internal static bool ProbeEnd;

	internal static int ProbeDecLoad;

	internal static int DwellTime;

	internal static int DwellStartTime;

	internal static int @out;

	internal static bool Indulas;

	internal static bool Probe;

	internal static bool ProbeJB;

	internal static bool HRUN;

	internal static bool Jog;

	internal static bool Home;

	internal static bool SZLIMIT;

	internal static bool HLIMIT;

	internal static bool BackLash;

	internal static int inp;

	internal static int OutState;

	internal static int Xp16;

	internal static int Yp16;

	internal static int Zp16;

	internal static int Ap16;

	internal static int Bp16;

	internal static int Cp16;

	internal static int ZbuffT;

	internal static int TxErr;

	internal static int RxErr1;

	internal static int RxErr2;

	internal static int Time;

	/// <summary>
	/// The part's own timer; it ticks in the host's message loop and calls MyUpdate.
	/// </summary>
	internal static Timer UpdateTimer;

	[DllImport("ftd2xx", CallingConvention = CallingConvention.StdCall,
		EntryPoint = "FT_OpenEx", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe uint FT_OpenEx(void* p0, uint p1, void** p2);

	[DllImport("ftd2xx", CallingConvention = CallingConvention.StdCall,
		EntryPoint = "FT_Close", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe uint FT_Close(void* p0);

	[DllImport("ftd2xx", CallingConvention = CallingConvention.StdCall,
		EntryPoint = "FT_Read", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe uint FT_Read(void* p0, void* p1, uint p2, uint* p3);

	[DllImport("ftd2xx", CallingConvention = CallingConvention.StdCall,
		EntryPoint = "FT_Write", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe uint FT_Write(void* p0, void* p1, uint p2, uint* p3);

	[DllImport("ftd2xx", CallingConvention = CallingConvention.StdCall,
		EntryPoint = "FT_SetTimeouts", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe uint FT_SetTimeouts(void* p0, uint p1, uint p2);

	[DllImport("ftd2xx", CallingConvention = CallingConvention.StdCall,
		EntryPoint = "FT_SetLatencyTimer", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe uint FT_SetLatencyTimer(void* p0, byte p1);

	[DllImport("ftd2xx", CallingConvention = CallingConvention.StdCall,
		EntryPoint = "FT_Purge", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe uint FT_Purge(void* p0, uint p1);

	[DllImport("kernel32", CallingConvention = CallingConvention.StdCall,
		EntryPoint = "Sleep", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void Sleep(uint p0);

	[DllImport("kernel32", CallingConvention = CallingConvention.StdCall,
		EntryPoint = "GetTickCount", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern uint GetTickCount();

	internal static unsafe void piSetProName(string name)
	{
		ProfileName = (char*)Marshal.StringToHGlobalUni(name);
	}

	internal static unsafe void piInitControl(IntPtr engine, IntPtr mainPlanner)
	{
		Engine = (void*)engine;
		MainPlanner = (void*)mainPlanner;
		string path = new string(ProfileName);
		// A missing file or entry keeps the defaults.
		XMLNetProfile profile = new XMLNetProfile(path, "UC100", true);
		if (File.Exists(path) && profile.Load())
		{
			MaxStepRate = profile.ReadInt("MaxStepRate", MaxStepRate);
			IndexPrescale = profile.ReadInt("IndexPrescale", IndexPrescale);
			THCDwellEnable = profile.ReadBool("THCDwellEnable", THCDwellEnable);
			DereferenceAxisOnEstop = profile.ReadBool("DereferenceAxisOnEstop", DereferenceAxisOnEstop);
		}
		TELVATIX.XYZDemoDialog dialog = new TELVATIX.XYZDemoDialog();
		TELVATIX.MG.xyzDemoDialog = dialog;
		dialog.comboBox1.SelectedIndex = MaxStepRate;
		dialog.textBox1.Text = IndexPrescale.ToString();
		dialog.checkBox1.Checked = THCDwellEnable;
		dialog.checkBox2.Checked = DereferenceAxisOnEstop;
		menuStart = 20001;
		OpenController();
		UpdateTimer = new Timer();
		UpdateTimer.Interval = 10;
		UpdateTimer.Tick += (sender, e) => MyUpdate();
		UpdateTimer.Start();
	}

	/// <summary>
	/// Opens the controller, loads its parameters, and reports each enabled axis pin and input
	/// that the controller has no pin for.
	/// </summary>
	internal static unsafe void OpenController()
	{
		if (!OpenLink("UC100"))
		{
			return;
		}
		// The controller counts as there when it answers the parameters.
		int failed = TxErr;
		USBout(2);
		UC100enable = USBconnect = USBconnect && TxErr == failed;
		if (!USBconnect)
		{
			return;
		}
		string[] axes = { "X", "Y", "Z", "A", "B", "C" };
		for (sbyte axis = 0; axis < 6; axis++)
		{
			if (((byte*)Engine)[axis * 96 + 163955] == 0)
			{
				continue;
			}
			if (!StepCheck(axis))
			{
				MachError(axes[axis] + " axis step pin is not on the controller");
			}
			if (!DirCheck(axis))
			{
				MachError(axes[axis] + " axis direction pin is not on the controller");
			}
		}
		for (sbyte input = 0; input < 52; input++)
		{
			if (((byte*)Engine)[input * 16 + 164592] != 0 && !InpCheck(input))
			{
				MachError("Input " + input + " pin is not on the controller");
			}
		}
	}

	private const int StatusLength = 38;

	private static void WriteParameters(BinaryWriter writer)
	{
		writer.Write((byte)MaxStepRate);
		writer.Write((ushort)IndexPrescale);
		writer.Write(THCDwellEnable);
		writer.Write(DereferenceAxisOnEstop);
	}

	private static void WriteStatusRequest(BinaryWriter writer)
	{
		GetOut();
		writer.Write((ushort)@out);
	}

	// The status reply: the input word, the flags, the output state, then the figures.
	private static void TakeStatus(BinaryReader status)
	{
		inp = status.ReadByte();
		int flags = status.ReadByte();
		OutState = status.ReadUInt16();
		TakeFigures(status, flags, false);
		GetInp();
		OutCheck();
	}

	static partial void TakeUpSpindleOnTemp()
	{
		SpindleOn |= SpindleOnTemp;
		SpindleOnTemp = false;
	}
}
