using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using TELVATIX;

// Part 003's start and its Ethernet driver. The controller answers UDP at the address and port the
// profile's UC400ETH section names (IPAddress, Port). Every packet, both ways, is the three-byte
// header 35 45 62, a command byte, the packet ID (2 bytes, high first, never keyed), the data as
// 32-bit words (high byte first) and the byte sum of all that (2 bytes, high first). Its bytes but
// the ID are keyed by adding the GetCode stream that SetKey (sender) and CodeKi (receiver) seed
// from the ID. The controller answers each packet with its status under the same ID and command.
internal partial class Module1
{
  internal const int ETHHello = 1;
  internal const int ETHStatus = 20;
  internal const int ETHBlock = 21;
  internal const int ETHJogOn = 22;
  internal const int ETHJogOff = 23;
  internal const int ETHCoordLoad = 24;
  internal const int ETHSoftLimits = 25;
  internal const int ETHHome = 26;
  internal const int ETHStop = 27;
  internal const int ETHParam = 28;
  internal const int ETHProbe = 29;

  /// <summary>The controller firmware's protocol version that this driver speaks.</summary>
  internal const int ETHFirmware = 1;

  internal static IntPtr Engine;
  internal static IntPtr MainPlanner;
  internal static string ProfileName;
  internal static unsafe void* write_mutex;
  internal static System.Windows.Forms.Timer UpdateTimer;

  internal static Socket ethSocket;
  internal static IPEndPoint ethController;
  private static readonly byte[] ethReply = new byte[1500];

  internal static bool ETHconnect;
  internal static bool FWcheck;
  internal static bool UC100enable;
  internal static bool ethBusy;
  internal static int HWbuffSize = 1;
  internal static int Zbuff;
  internal static int ZbuffT;
  internal static int Errorcont;
  internal static uint Time;
  internal static uint CodeKey;
  internal static ushort PacketID;

  internal static bool Indulas;
  internal static bool Probe;
  internal static bool ProbeJB;
  internal static bool probing;
  internal static bool HRUN;
  internal static bool Jog;
  internal static bool Home;
  internal static bool SZLIMIT;
  internal static bool HLIMIT;
  internal static bool SyncThread;
  internal static bool Stop;
  internal static bool ParamLoad;
  internal static bool injog;
  internal static bool HomeRun;
  internal static uint HomeAxis;
  internal static double HomeSpeed;
  internal static int DwellTime;
  internal static int DwellStartTime;

  internal static int Xp16, Yp16, Zp16, Ap16, Bp16, Cp16;
  internal static int Xoffi, Yoffi, Zoffi, Aoffi, Boffi, Coffi;
  internal static double Xoffd, Yoffd, Zoffd, Aoffd, Boffd, Coffd;

  internal static ushort OUT1, OUT2, OUT3;
  internal static ushort OutS1, OutS2, OutS3;
  internal static ushort OUTBe1, OUTBe2, OUTBe3;
  internal static ushort OUTKi1, OUTKi2, OUTKi3;
  internal static ushort INPA, INPB;

  internal static int EncAPin, EncBPin, EncAPort, EncBPort;
  internal static bool EncRevDir;
  internal static int EncPPR = 1;
  internal static int IndexPrescale = 1;

  internal static void piSetProName(string name) => ProfileName = name;

  /// <summary>
  /// Takes the host's blocks, connects to the controller the profile names, reports pins the
  /// controller can't use, shows the window and starts the timer that runs MyUpdate. Without a
  /// controller ETHconnect stays false and the window says so.
  /// </summary>
  internal static unsafe void piInitControl(IntPtr engine, IntPtr mainPlanner)
  {
    Engine = engine;
    MainPlanner = mainPlanner;
    write_mutex = CreateMutexA(null, 0, null);
    Indulas = true;
    ETHconnect = ETHOpen() && ETHout(ETHHello);
    Indulas = false;
    string[] axes = { "X", "Y", "Z", "A", "B", "C" };
    for (sbyte axis = 0; axis < 6; ++axis)
    {
      if (*(byte*)((nint)Engine + axis * 96 + 163955) == 0)
        continue;
      if (!StepCheck(axis))
        ReportError(axes[axis] + " axis step pin is not on the controller");
      if (!DirCheck(axis))
        ReportError(axes[axis] + " axis direction pin is not on the controller");
    }
    for (sbyte input = 0; input < 52; ++input)
    {
      if (*(byte*)((nint)Engine + input * 16 + 164592) != 0 && !InpCheck(input))
        ReportError("Input " + input + " pin is not on the controller");
    }
    MG.xyzDemoDialog = new XYZDemoDialog();
    MG.xyzDemoDialog.Show();
    InOutMonitor();
    UpdateTimer = new System.Windows.Forms.Timer { Interval = 20 };
    UpdateTimer.Tick += (sender, e) => MyUpdate();
    UpdateTimer.Start();
  }

  internal static unsafe void ReportError(string message)
  {
    IntPtr text = Marshal.StringToHGlobalAnsi(message);
    SetMachError((SByte*)text);
    Marshal.FreeHGlobal(text);
  }

  /// <summary>
  /// Opens the part's UDP socket towards the controller that the profile names; false when the
  /// profile names none.
  /// </summary>
  internal static bool ETHOpen()
  {
    if (ProfileName == null || !File.Exists(ProfileName))
      return false;
    XMLNetProfile profile = new XMLNetProfile(ProfileName, "UC400ETH", true);
    IPAddress address;
    if (!profile.Load() || !IPAddress.TryParse(profile.ReadString("IPAddress"), out address))
      return false;
    ethController = new IPEndPoint(address, profile.ReadInt("Port", 0));
    ethSocket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp) { ReceiveTimeout = 100 };
    ethSocket.Bind(new IPEndPoint(IPAddress.Any, 0));
    return true;
  }

  /// <summary>
  /// The next key value: the key runs on as a linear congruential sequence and gives its bits 16
  /// to 23.
  /// </summary>
  internal static byte GetCode()
  {
    CodeKey = CodeKey * 214013U + 2531011U;
    return (byte)(CodeKey >> 16);
  }

  /// <summary>
  /// Sends a command with the output words (the status exchange, and the commands with no data of
  /// their own). GetOut builds the words first.
  /// </summary>
  internal static bool ETHout(int Comm)
  {
    GetOut();
    return ETHSend(Comm, OUT1, OUT2, OUT3);
  }

  /// <summary>
  /// Sends one keyed packet and waits for the controller's answer to it. A received packet that
  /// fails CodeKi is counted in Errorcont and dropped; an answer to an earlier packet is dropped.
  /// False when no good answer came in time.
  /// </summary>
  internal static unsafe bool ETHSend(int Comm, params int[] words)
  {
    if (ethSocket == null)
      return false;
    ushort id = ++PacketID;
    byte[] packet = new byte[8 + words.Length * 4];
    packet[0] = 35;
    packet[1] = 45;
    packet[2] = 62;
    packet[3] = (byte)Comm;
    packet[4] = (byte)(id >> 8);
    packet[5] = (byte)id;
    for (int i = 0; i < words.Length; ++i)
    {
      for (int b = 0; b < 4; ++b)
        packet[6 + i * 4 + b] = (byte)(words[i] >> (24 - b * 8));
    }
    ushort sum = 0;
    for (int i = 0; i < packet.Length - 2; ++i)
      sum += packet[i];
    packet[packet.Length - 2] = (byte)(sum >> 8);
    packet[packet.Length - 1] = (byte)sum;
    SetKey(id);
    for (int i = 0; i < packet.Length; ++i)
    {
      if (i != 4 && i != 5)
        packet[i] += GetCode();
    }
    try
    {
      ethSocket.SendTo(packet, ethController);
      while (true)
      {
        int length = ethSocket.Receive(ethReply);
        fixed (byte* data = ethReply)
        {
          if (length < 8 || !CodeKi(data, length))
            ++Errorcont;
          else if (PacketID == id && data[3] == Comm)
          {
            ETHin(data, (length - 8) / 4);
            return true;
          }
        }
      }
    }
    catch (SocketException)
    {
      return false;
    }
  }

  private static unsafe int Word(byte* data, int index)
  {
    byte* at = data + 6 + index * 4;
    return at[0] << 24 | at[1] << 16 | at[2] << 8 | at[3];
  }

  /// <summary>
  /// Takes the controller's status from a decoded answer: inputs, outputs and the board's output
  /// requests, buffer fill, positions (given to the host's axes too), flags, time, firmware and
  /// buffer size.
  /// </summary>
  internal static unsafe void ETHin(byte* data, int count)
  {
    if (count < 22)
      return;
    INPA = (ushort)Word(data, 0);
    INPB = (ushort)Word(data, 1);
    GetInp();
    OutS1 = (ushort)Word(data, 2);
    OutS2 = (ushort)Word(data, 3);
    OutS3 = (ushort)Word(data, 4);
    OUTBe1 = (ushort)Word(data, 5);
    OUTBe2 = (ushort)Word(data, 6);
    OUTBe3 = (ushort)Word(data, 7);
    OUTKi1 = (ushort)Word(data, 8);
    OUTKi2 = (ushort)Word(data, 9);
    OUTKi3 = (ushort)Word(data, 10);
    OutStateCheck();
    Zbuff = Word(data, 11);
    Xp16 = Word(data, 12);
    Yp16 = Word(data, 13);
    Zp16 = Word(data, 14);
    Ap16 = Word(data, 15);
    Bp16 = Word(data, 16);
    Cp16 = Word(data, 17);
    for (int axis = 0; axis < 6; ++axis)
      *(int*)((nint)Engine + axis * 96 + 163920) = Word(data, 12 + axis);
    int flags = Word(data, 18);
    SyncThread = (flags & 1) != 0;
    Jog = (flags & 2) != 0;
    Home = (flags & 4) != 0;
    HRUN = (flags & 8) != 0;
    SZLIMIT = (flags & 16) != 0;
    HLIMIT = (flags & 32) != 0;
    ProbeJB = (flags & 64) != 0;
    UC100enable = (flags & 128) != 0;
    Time = (uint)Word(data, 19);
    FWcheck = Word(data, 20) == ETHFirmware;
    HWbuffSize = Math.Max(1, Word(data, 21));
  }

  /// <summary>
  /// Streams the next point of the host's ring (six axis positions in steps) while the
  /// controller's buffer has room.
  /// </summary>
  internal static unsafe void SendBlock()
  {
    int next = *(int*)((nint)Engine + 163844);
    if (next == *(int*)((nint)Engine + 163840) || Zbuff >= HWbuffSize)
      return;
    int* point = (int*)((nint)Engine + next * 40);
    if (ETHSend(ETHBlock, point[0], point[1], point[2], point[3], point[4], point[5]))
      *(int*)((nint)Engine + 163844) = (next + 1) % 4096;
  }

  /// <summary>
  /// Jogs the axis at speed steps a second, towards negative positions when dir is not 0.
  /// </summary>
  internal static void JogOnAxis(short axis, short dir, double speed) => ETHSend(ETHJogOn, axis, dir, (int)speed);

  internal static void JogOffAxis(short axis) => ETHSend(ETHJogOff, axis);

  internal static void ETHCoord() => ETHSend(ETHCoordLoad, Xoffi, Yoffi, Zoffi, Aoffi, Boffi, Coffi);

  /// <summary>
  /// Sends each axis's soft limits in steps, lower then upper: the planner's doubles at
  /// MainPlanner+1192048 (lower) and +1192000 (upper), 8 bytes an axis, times the axis's steps per
  /// unit. Equal limits mean the axis has none.
  /// </summary>
  internal static unsafe void ETHSzLimitLoad()
  {
    int[] limits = new int[12];
    for (int axis = 0; axis < 6; ++axis)
    {
      double scale = *(double*)((nint)MainPlanner + 586904 + axis * 8);
      limits[axis * 2] = (int)(*(double*)((nint)MainPlanner + 1192048 + axis * 8) * scale);
      limits[axis * 2 + 1] = (int)(*(double*)((nint)MainPlanner + 1192000 + axis * 8) * scale);
    }
    ETHSend(ETHSoftLimits, limits);
  }

  internal static void ETHHomeOn() => ETHSend(ETHHome, (int)HomeAxis, (int)HomeSpeed);

  /// <summary>
  /// Sets the host's input record (16 bytes from Engine+164592): its byte 4 is 1 while the input
  /// is active, that is while the pin's bit is set, or clear when byte 3 marks the input negated.
  /// </summary>
  internal static unsafe void SetInp(int index, int value)
  {
    byte* record = (byte*)((nint)Engine + index * 16 + 164592);
    record[4] = (byte)((value != 0) != (record[3] != 0) ? 1 : 0);
  }

  /// <summary>
  /// Runs on the host's tick: sends the stop, parameter load and probe start that the entries left
  /// (each cleared once the controller took it), ends a homing run or a probe the controller has
  /// finished, ends the dwell once its time is up, and refreshes the window.
  /// </summary>
  internal static unsafe void MegszRutin()
  {
    if (ETHconnect)
    {
      if (Stop && ETHout(ETHStop))
        Stop = false;
      if (ParamLoad && ETHSend(ETHParam, IndexPrescale, KonvInpEncoder(EncAPin, EncAPort), KonvInpEncoder(EncBPin, EncBPort), EncPPR, EncRevDir ? 1 : 0))
        ParamLoad = false;
      if (Probe && ETHout(ETHProbe))
      {
        Probe = false;
        probing = true;
      }
    }
    // The probe ended: the positions where it stopped are the host's latched values.
    if (probing && !ProbeJB)
    {
      probing = false;
      int[] positions = { Xp16, Yp16, Zp16, Ap16, Bp16, Cp16 };
      for (int axis = 0; axis < 6; ++axis)
      {
        *(int*)((nint)Engine + 167096 + axis * 4) = positions[axis];
        *(byte*)((nint)Engine + 166633 + axis) = 1;
      }
    }
    // The homing run ended: the axis, and the axes linked to it, are referenced again.
    if (HomeRun && !Home)
    {
      HomeRun = false;
      *(byte*)((nint)Engine + 166784) = 0;
      *(byte*)((nint)Engine + (int)HomeAxis * 96 + 163964) = 0;
      for (int axis = 0; axis < 6; ++axis)
      {
        if (axis == HomeAxis || *(byte*)((nint)Engine + axis * 96 + 164009) != 0 && *(int*)((nint)Engine + axis * 96 + 164012) == HomeAxis)
          *(byte*)((nint)Engine + 166553 + axis) = 1;
      }
    }
    if (*(int*)((nint)Engine + 166476) != 0 && (int)GetTickCount() - DwellStartTime >= DwellTime)
      *(int*)((nint)Engine + 166476) = 0;
    InOutMonitor();
  }
}
