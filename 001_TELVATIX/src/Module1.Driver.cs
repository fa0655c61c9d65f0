using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows.Forms;

// The host's start entries and the driver for the controller on USB. The link is a byte stream
// through the FTDI driver; every frame is answered by one reply frame:
//   request [0xA5][code][n][n payload bytes][sum]   reply [0x5A][code][n][n payload bytes][sum]
// where sum is the low byte of code + n + the payload bytes. Codes are USBout's: 1 stop, 2 load
// parameters, 3 spindle on, 4 spindle off, 5 spindle speed, 6 end, 7 rewind, 8 program run,
// 9 program not running, 10 probe end, 11 jog, 12 trajectory block, 20 status. Numbers are little
// endian.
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
		void* handle;
		IntPtr description = Marshal.StringToHGlobalAnsi("UC100");
		uint status = FT_OpenEx((void*)description, 2u, &handle);
		Marshal.FreeHGlobal(description);
		if (status != 0)
		{
			USBconnect = false;
			return;
		}
		ftHandle = handle;
		FT_SetTimeouts(ftHandle, 100u, 100u);
		FT_SetLatencyTimer(ftHandle, 2);
		FT_Purge(ftHandle, 3u);
		USBconnect = true;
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

	/// <summary>
	/// Sends the controller the command of this code, built from the flags and settings, and takes
	/// its reply. Status (20) first sends each command that a flag asks for and clears the flag.
	/// </summary>
	internal static unsafe void USBout(int code)
	{
		if (!USBconnect)
		{
			return;
		}
		MemoryStream payload = new MemoryStream();
		BinaryWriter writer = new BinaryWriter(payload);
		byte* planner = (byte*)MainPlanner;
		switch (code)
		{
			case 2:
				writer.Write((byte)MaxStepRate);
				writer.Write((ushort)IndexPrescale);
				writer.Write(THCDwellEnable);
				writer.Write(DereferenceAxisOnEstop);
				break;
			case 3:
				SpindleDir = *(int*)(planner + 1176604);
				writer.Write((byte)SpindleDir);
				writer.Write(*(double*)(planner + 1176624));
				break;
			case 5:
				writer.Write(*(double*)(planner + 1176624));
				break;
			case 9:
				writer.Write((byte)PRGNRUN);
				break;
			case 10:
				writer.Write((byte)ProbeDecLoad);
				break;
			case 20:
				TakeUpFlags();
				if (!USBconnect)
				{
					return;
				}
				GetOut();
				writer.Write((ushort)@out);
				break;
		}
		byte[] reply = Exchange(code, payload.ToArray(), code == 20 ? 38 : 0);
		if (reply == null || code != 20)
		{
			return;
		}
		BinaryReader status = new BinaryReader(new MemoryStream(reply));
		inp = status.ReadByte();
		int flags = status.ReadByte();
		OutState = status.ReadUInt16();
		ZbuffT = status.ReadUInt16();
		RxErr1 = status.ReadUInt16();
		RxErr2 = status.ReadUInt16();
		Time = status.ReadInt32();
		Xp16 = status.ReadInt32();
		Yp16 = status.ReadInt32();
		Zp16 = status.ReadInt32();
		Ap16 = status.ReadInt32();
		Bp16 = status.ReadInt32();
		Cp16 = status.ReadInt32();
		Jog = (flags & 1) != 0;
		Home = (flags & 2) != 0;
		HRUN = (flags & 4) != 0;
		SZLIMIT = (flags & 8) != 0;
		HLIMIT = (flags & 16) != 0;
		BackLash = (flags & 32) != 0;
		ProbeJB = (flags & 64) != 0;
		byte* engine = (byte*)Engine;
		// The controller's estop raises the host's; the axes lose their reference if so set.
		if ((flags & 128) != 0 && engine[166367] == 0)
		{
			engine[166367] = 1;
			for (int axis = 0; axis < 6 && DereferenceAxisOnEstop; axis++)
			{
				engine[166553 + axis] = 0;
			}
		}
		GetInp();
		OutCheck();
	}

	private static unsafe void TakeUpFlags()
	{
		if (Stop)
		{
			Stop = false;
			// The points still in the host's ring are dropped with the controller's buffer.
			*(int*)((byte*)Engine + 163844) = *(int*)((byte*)Engine + 163840);
			USBout(1);
		}
		if (ParamLoad)
		{
			ParamLoad = false;
			USBout(2);
		}
		if (SpindleOn || SpindleOnTemp)
		{
			SpindleOn = SpindleOnTemp = false;
			USBout(3);
		}
		if (SpindleOff)
		{
			SpindleOff = false;
			USBout(4);
		}
		if (SpindleSpeed)
		{
			SpindleSpeed = false;
			USBout(5);
		}
		if (Rew)
		{
			Rew = false;
			USBout(7);
		}
		if (PRGRUN)
		{
			PRGRUN = false;
			USBout(8);
		}
		if (PRGNRUN != 0)
		{
			USBout(9);
			PRGNRUN = 0;
		}
		if (ProbeEnd)
		{
			USBout(10);
			ProbeEnd = false;
			ProbeDecLoad = 0;
		}
	}

	/// <summary>
	/// Sets input record x from a bit of the controller's input word, honouring its negation byte.
	/// </summary>
	internal static unsafe void SetInp(int x, int i)
	{
		byte* signal = (byte*)Engine + x * 16;
		bool negated = signal[164595] != 0;
		signal[164596] = (byte)((i != 0) != negated ? 1 : 0);
	}
}
