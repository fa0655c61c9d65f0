using System;
using System.Windows.Forms;
using TELVATIX;

/// <summary>
/// Part 002's Module1 state that the first commit reads and writes but does not declare, and the
/// part's start, which the host calls by name (../shared/HOST.md).
/// </summary>
internal partial class Module1
{
	// The host's blocks, the profile file's path, the id the host's menu item sends, the user DROs.
	internal static nint Engine;
	internal static nint MainPlanner;
	internal static string ProfileName;
	internal static int menuStart;
	internal static Func<int, double> GetUserDro;
	internal static Action<int, double> SetUserDro;
	internal static Timer UpdateTimer;

	// The controller link and the board it sits on (4, 5, 6, 10, or any other for the plain board).
	internal static bool USBconnect;
	internal static unsafe void* ftHandle;
	internal static int MBNUM;

	// Settings made in the windows.
	internal static int MaxStepRate;
	internal static int IndexPrescale = 1;
	internal static int UserDROAnIn1, UserDROAnIn2, UserDROAnIn3, UserDROAnIn4;
	internal static int UserDROAnOut1, UserDROAnOut2, UserDROAnOut3, UserDROAnOut4;
	internal static int UnitAnIn1, UnitAnIn2, UnitAnOut1, UnitAnOut2;
	internal static bool WinAlwOnTop, SROIn, FROIn, SpindleAnalogOut, IPFE, DereferenceAxisOnEstop;

	// Set here for the controller, sent and cleared by the next update.
	internal static bool Stop, ParamLoad, SpindleOn, SpindleOff, SpindleSpeed, Rew, PRGRUN, ProbeEnd;
	internal static int SpindleDir, PRGNRUN, ProbeDecLoad, DwellTime, DwellStartTime;

	// Read from the controller: run state, input and output words, status, positions, figures.
	internal static bool Indulas, HRUN, ProbeJB, Jog, Home, SZLIMIT, HLIMIT, BackLash;
	internal static int INPA, INPB, INPC, INPD, OutS1, OutS2, OutS3;
	internal static int Xp16, Yp16, Zp16, Ap16, Bp16, Cp16, ZbuffT, TxErr, RxErr1, RxErr2, Time;

	internal static void piSetProName(string name)
	{
		ProfileName = name;
	}

	/// <summary>
	/// Takes the host's blocks and user DRO accessors, creates the five board windows (piNotify
	/// shows the one MBNUM picks), gives the menu item its id and starts the part's own timer.
	/// </summary>
	internal static void piInitControl(IntPtr engine, IntPtr mainPlanner, Func<int, double> getUserDro, Action<int, double> setUserDro)
	{
		Engine = engine;
		MainPlanner = mainPlanner;
		GetUserDro = getUserDro;
		SetUserDro = setUserDro;
		MG.xyzDemoDialog = new XYZDemoDialog();
		MG.UC300stepperio = new UC300StepperIO();
		MG.UC3005lpt = new UC3005LPT();
		MG.MK44A = new MK44();
		MG.ISOBOB = new Isobob();
		// Clear of every id piNotify handles (3 to 19, 65535, -1).
		menuStart = 100;
		OpenController();
		UpdateTimer?.Dispose();
		UpdateTimer = new Timer { Interval = 100 };
		UpdateTimer.Tick += (sender, e) => MyUpdate();
		UpdateTimer.Start();
	}
}
