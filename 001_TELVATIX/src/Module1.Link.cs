using System;
using System.IO;
using System.Runtime.InteropServices;

// The link to the controller on USB that parts 001 and 002 share (part 002 compiles this file):
// opening it, the frames, the commands and the flags that ask for them, the status figures both
// controllers send, the trajectory blocks and the jog. The link is a byte stream through the FTDI
// driver; every frame is answered by one reply frame:
//   request [0xA5][code][n][n payload bytes][sum]   reply [0x5A][code][n][n payload bytes][sum]
// where sum is the low byte of code + n + the payload bytes. Codes are USBout's: 1 stop, 2 load
// parameters, 3 spindle on, 4 spindle off, 5 spindle speed, 6 end, 7 rewind, 8 program run,
// 9 program not running, 10 probe end, 11 jog, 12 trajectory block, 20 status. Numbers are little
// endian. Each part writes its parameters (2) and its status request and takes its status reply
// (WriteParameters, WriteStatusRequest, StatusLength, TakeStatus).
internal partial class Module1
{
	/// <summary>
	/// Opens the controller of this description on the FTDI driver; USBconnect tells whether it opened.
	/// </summary>
	private static unsafe bool OpenLink(string description)
	{
		void* handle;
		IntPtr text = Marshal.StringToHGlobalAnsi(description);
		uint status = FT_OpenEx((void*)text, 2u, &handle);
		Marshal.FreeHGlobal(text);
		if (status != 0)
		{
			return USBconnect = false;
		}
		ftHandle = handle;
		FT_SetTimeouts(ftHandle, 100u, 100u);
		FT_SetLatencyTimer(ftHandle, 2);
		FT_Purge(ftHandle, 3u);
		return USBconnect = true;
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
				WriteParameters(writer);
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
				WriteStatusRequest(writer);
				break;
		}
		byte[] reply = Exchange(code, payload.ToArray(), code == 20 ? StatusLength : 0);
		if (reply == null || code != 20)
		{
			return;
		}
		TakeStatus(new BinaryReader(new MemoryStream(reply)));
	}

	// Part 001 asks for the spindle-on command with SpindleOnTemp as well, which a spindle off leaves.
	static partial void TakeUpSpindleOnTemp();

	private static unsafe void TakeUpFlags()
	{
		if (Stop)
		{
			Stop = false;
			// The points still in the host's ring are dropped with the controller's buffer.
			*(int*)((byte*)Engine + 163844) = *(int*)((byte*)Engine + 163840);
			USBout(1);
		}
		SendOnce(ref ParamLoad, 2);
		TakeUpSpindleOnTemp();
		SendOnce(ref SpindleOn, 3);
		SendOnce(ref SpindleOff, 4);
		SendOnce(ref SpindleSpeed, 5);
		SendOnce(ref Rew, 7);
		SendOnce(ref PRGRUN, 8);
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

	// Sends the command of this code when the flag asks for it, the flag cleared first.
	private static void SendOnce(ref bool flag, int code)
	{
		if (flag)
		{
			flag = false;
			USBout(code);
		}
	}

	/// <summary>
	/// Takes what both controllers' status replies carry after the flags byte the part has read: the
	/// buffer fill, the error figures, the time and the positions; then the flags. The controller's
	/// estop raises the host's and the axes lose their reference if so set: at each status while it
	/// lasts when everyStatus, else only when the host's estop was down.
	/// </summary>
	private static unsafe void TakeFigures(BinaryReader status, int flags, bool everyStatus)
	{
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
		if ((flags & 128) != 0 && (everyStatus || engine[166367] == 0))
		{
			engine[166367] = 1;
			for (int axis = 0; axis < 6 && DereferenceAxisOnEstop; axis++)
			{
				engine[166553 + axis] = 0;
			}
		}
	}

	/// <summary>
	/// Sets input record x from a line of the controller's input words (i nonzero while it is
	/// high), honouring its negation byte.
	/// </summary>
	internal static unsafe void SetInp(int x, int i)
	{
		byte* signal = (byte*)Engine + x * 16;
		bool negated = signal[164595] != 0;
		signal[164596] = (byte)((i != 0) != negated ? 1 : 0);
	}

	internal static unsafe void MachError(string message)
	{
		IntPtr text = Marshal.StringToHGlobalAnsi(message);
		SetMachError((sbyte*)text);
		Marshal.FreeHGlobal(text);
	}

	/// <summary>
	/// Writes one request frame and reads its reply; returns the reply's payload, or null when the
	/// transfer failed, which counts in TxErr. A link that reports an error is taken as lost.
	/// </summary>
	private static unsafe byte[] Exchange(int code, byte[] payload, int replyLength)
	{
		byte[] frame = new byte[payload.Length + 4];
		frame[0] = 0xA5;
		frame[1] = (byte)code;
		frame[2] = (byte)payload.Length;
		payload.CopyTo(frame, 3);
		frame[frame.Length - 1] = Sum(frame, payload.Length);
		byte[] reply = new byte[replyLength + 4];
		uint done;
		uint status;
		fixed (byte* request = frame)
		{
			status = FT_Write(ftHandle, request, (uint)frame.Length, &done);
		}
		if (status == 0 && done == frame.Length)
		{
			fixed (byte* answer = reply)
			{
				status = FT_Read(ftHandle, answer, (uint)reply.Length, &done);
			}
			if (status == 0 && done == reply.Length && reply[0] == 0x5A && reply[1] == code && reply[2] == replyLength
				&& reply[reply.Length - 1] == Sum(reply, replyLength))
			{
				byte[] result = new byte[replyLength];
				Array.Copy(reply, 3, result, 0, replyLength);
				return result;
			}
		}
		TxErr++;
		if (status != 0)
		{
			USBconnect = false;
		}
		USBErrRep();
		return null;
	}

	private static byte Sum(byte[] frame, int length)
	{
		int sum = 0;
		for (int n = 1; n < length + 3; n++)
		{
			sum += frame[n];
		}
		return (byte)sum;
	}

	/// <summary>
	/// Sends the next point of the host's trajectory ring when one is queued, no dwell is running
	/// and the controller's buffer has room, then moves the ring's read slot on.
	/// </summary>
	internal static unsafe void SendBlock()
	{
		byte* engine = (byte*)Engine;
		if (!USBconnect)
		{
			return;
		}
		if (*(int*)(engine + 166476) != 0)
		{
			if ((int)GetTickCount() - DwellStartTime < DwellTime)
			{
				return;
			}
			*(int*)(engine + 166476) = 0;
		}
		int* next = (int*)(engine + 163844);
		if (*next == *(int*)(engine + 163840) || ZbuffT >= 850)
		{
			return;
		}
		byte[] point = new byte[24];
		Marshal.Copy((IntPtr)(engine + *next * 40), point, 0, 24);
		byte[] reply = Exchange(12, point, 2);
		if (reply != null)
		{
			ZbuffT = reply[0] | reply[1] << 8;
			*next = (*next + 1) % 4096;
		}
	}

	internal static void JogOnAxis(short axis, short dir, double speed)
	{
		if (!USBconnect)
		{
			return;
		}
		byte[] jog = new byte[6];
		jog[0] = (byte)axis;
		jog[1] = (byte)dir;
		BitConverter.GetBytes((float)speed).CopyTo(jog, 2);
		Exchange(11, jog, 0);
	}

	// The host ends a jog through this entry: the jog command with speed 0 stops the axis.
	internal static void piJogOff(short axis)
	{
		JogOnAxis(axis, 0, 0);
	}
}
