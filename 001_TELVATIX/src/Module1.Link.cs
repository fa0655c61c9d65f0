using System;
using System.Runtime.InteropServices;

// The link to the controller on USB that parts 001 and 002 share (part 002 compiles this file):
// the frames of 001_TELVATIX/src/Module1.Driver.cs, the trajectory blocks and the jog.
internal partial class Module1
{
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
}
