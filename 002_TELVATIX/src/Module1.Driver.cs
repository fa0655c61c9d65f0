using System;
using System.IO;
using System.Runtime.InteropServices;

// The driver for the controller on USB. Framing and codes are part 001's where the job is the same
// (001_TELVATIX/src/Module1.Driver.cs): every request frame [0xA5][code][n][n payload bytes][sum] is
// answered by one reply frame [0x5A][code][n][n payload bytes][sum], sum the low byte of code + n +
// the payload bytes, numbers little endian; 1 stop, 3 spindle on, 4 spindle off, 5 spindle speed,
// 6 end, 7 rewind, 8 program run, 9 program not running, 10 probe end, 11 jog, 12 trajectory block.
// This part differs where its controller has more: 2 parameters (step rate, index prescaler), 21
// board query (reply: MBNUM), and 20 status, whose request carries the output lines (three words,
// bit n-1 for board output n as the *KonvOut tables number them), the override routing and four
// analog outputs, and whose reply carries the flags, the buffer fill, the error figures, the time
// and the positions as part 001's, then INPA-INPD, OutS1-OutS3 and four analog inputs. Analog
// values are in millivolts, 0 to 10000.
internal partial class Module1
{
	/// <summary>
	/// Opens the controller, learns its board, loads its parameters, and reports each enabled input
	/// and output whose pin the board has not.
	/// </summary>
	internal static unsafe void OpenController()
	{
		void* handle;
		IntPtr description = Marshal.StringToHGlobalAnsi("UC300");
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
		byte[] board = Exchange(21, new byte[0], 1);
		USBconnect = USBconnect && board != null;
		if (!USBconnect)
		{
			return;
		}
		MBNUM = board[0];
		USBout(2);
		byte* engine = (byte*)Engine;
		for (int input = 0; input < 52; input++)
		{
			byte* record = engine + 164592 + input * 16;
			if (record[0] != 0 && !(MBNUM == 4 ? LPTPinCheckMK44(input) : MBNUM == 5 ? StepperKonvInp(record[1]) != 0
				: MBNUM == 6 ? ISOBOBKonvInp(record[1], record[2]) != 0 : LPTPinCheck(input)))
			{
				MachError("Input " + input + " pin is not on the board");
			}
		}
		for (int output = 0; output < 20; output++)
		{
			byte* record = engine + 165440 + output * 5;
			if (record[0] != 0 && record[1] != 0 && BoardOut((sbyte)record[1], (sbyte)record[2]) == 0)
			{
				MachError("Output " + output + " pin is not on the board");
			}
		}
	}

	/// <summary>
	/// The board's output number for a pin, by MBNUM (the plain board numbers its outputs by pin).
	/// </summary>
	internal static int BoardOut(int pin, int port)
	{
		switch (MBNUM)
		{
		case 4:
			return MK44KonvOut(pin, port);
		case 5:
			return StepperKonvOut(pin);
		case 6:
			return ISOBOBKonvOut(pin, port);
		case 10:
			return LPTKonvOut(pin, port);
		default:
			return pin;
		}
	}

	/// <summary>
	/// Sends the controller the command of this code, built from the flags and settings, and takes
	/// its reply. Status (20) first sends each command that a flag asks for and clears the flag.
	/// </summary>
	internal static unsafe void USBout(int command)
	{
		if (!USBconnect)
		{
			return;
		}
		MemoryStream payload = new MemoryStream();
		BinaryWriter writer = new BinaryWriter(payload);
		byte* planner = (byte*)MainPlanner;
		switch (command)
		{
		case 2:
			writer.Write((byte)MaxStepRate);
			writer.Write((ushort)IndexPrescale);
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
			foreach (int word in GetOut())
			{
				writer.Write((ushort)word);
			}
			writer.Write((byte)((SROIn ? 1 : 0) | (FROIn ? 2 : 0)));
			foreach (int millivolts in AnalogOut())
			{
				writer.Write((ushort)millivolts);
			}
			break;
		}
		byte[] reply = Exchange(command, payload.ToArray(), command == 20 ? 57 : 0);
		if (reply == null || command != 20)
		{
			return;
		}
		BinaryReader status = new BinaryReader(new MemoryStream(reply));
		int flags = status.ReadByte();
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
		INPA = status.ReadUInt16();
		INPB = status.ReadUInt16();
		INPC = status.ReadUInt16();
		INPD = status.ReadUInt16();
		OutS1 = status.ReadUInt16();
		OutS2 = status.ReadUInt16();
		OutS3 = status.ReadUInt16();
		Jog = (flags & 1) != 0;
		Home = (flags & 2) != 0;
		HRUN = (flags & 4) != 0;
		SZLIMIT = (flags & 8) != 0;
		HLIMIT = (flags & 16) != 0;
		BackLash = (flags & 32) != 0;
		ProbeJB = (flags & 64) != 0;
		// The controller's estop raises the host's; the axes lose their reference if so set.
		byte* engine = (byte*)Engine;
		if ((flags & 128) != 0)
		{
			engine[166367] = 1;
			for (int axis = 0; axis < 6 && DereferenceAxisOnEstop; axis++)
			{
				engine[166553 + axis] = 0;
			}
		}
		int[] dros = { UserDROAnIn1, UserDROAnIn2, UserDROAnIn3, UserDROAnIn4 };
		for (int channel = 0; channel < 4; channel++)
		{
			double millivolts = status.ReadUInt16();
			if (dros[channel] != 0)
			{
				SetUserDro?.Invoke(dros[channel], millivolts / UnitScale(channel % 2 == 0 ? UnitAnIn1 : UnitAnIn2));
			}
		}
		OutCheck();
	}

	// Millivolts a unit: 0 volts, 1 percent of the 10 V range. Channels 3 and 4 take the units of
	// channels 1 and 2.
	private static double UnitScale(int unit)
	{
		return unit == 1 ? 100d : 1000d;
	}

	/// <summary>
	/// The analog outputs in millivolts, read from the user DROs UserDROAnOut1-4 name (0 sends 0);
	/// with SpindleAnalogOut, output 1 is the spindle speed.
	/// </summary>
	internal static unsafe int[] AnalogOut()
	{
		int[] dros = { UserDROAnOut1, UserDROAnOut2, UserDROAnOut3, UserDROAnOut4 };
		int[] millivolts = new int[4];
		for (int channel = 0; channel < 4; channel++)
		{
			double value = dros[channel] != 0 && GetUserDro != null ? GetUserDro(dros[channel]) * UnitScale(channel % 2 == 0 ? UnitAnOut1 : UnitAnOut2) : 0d;
			if (channel == 0 && SpindleAnalogOut)
			{
				value = *(double*)((byte*)MainPlanner + 1176624) * 10000d;
			}
			millivolts[channel] = (int)Math.Round(Math.Min(Math.Max(value, 0d), 10000d));
		}
		return millivolts;
	}

	/// <summary>
	/// The output lines the host's enabled output records ask for: bit n-1 of the three words for
	/// board output n, so that OutCheck reads the same state back (boards 4 and 6 in SetOutN's
	/// negated form).
	/// </summary>
	internal static unsafe int[] GetOut()
	{
		int[] words = new int[3];
		bool negated = MBNUM == 4 || MBNUM == 6;
		byte* record = (byte*)Engine + 165440;
		for (int output = 0; output < 20; output++, record += 5)
		{
			int line = record[0] != 0 && record[1] != 0 ? BoardOut((sbyte)record[1], (sbyte)record[2]) : 0;
			if (line > 0 && line <= 48 && ((record[4] != 0) == (record[3] != 0)) != negated)
			{
				words[(line - 1) / 16] |= 1 << (line - 1) % 16;
			}
		}
		return words;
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
		if (SpindleOn)
		{
			SpindleOn = false;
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
}
