using System;
using System.IO;

// The driver for the controller on USB. Framing, codes and the commands the jobs share are part
// 001's, in 001_TELVATIX/src/Module1.Link.cs, which this part compiles.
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
		if (!OpenLink("UC300"))
		{
			return;
		}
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
	/// The board's input number for a pin, by MBNUM (the plain board numbers its inputs by pin).
	/// </summary>
	internal static int BoardInp(int pin, int port)
	{
		switch (MBNUM)
		{
		case 4:
			return MK44KonvInp(pin, port);
		case 5:
			return StepperKonvInp(pin);
		case 6:
			return ISOBOBKonvInp(pin, port);
		case 10:
			return LPTKonvInp(pin, port);
		default:
			return pin;
		}
	}

	/// <summary>
	/// Sets each enabled input record of the host from the board input its pin and port give.
	/// </summary>
	internal static unsafe void GetInp()
	{
		byte* record = (byte*)Engine + 164592;
		for (int input = 0; input < 52; input++, record += 16)
		{
			if (record[0] != 0)
			{
				SetInp(input, LineHigh(BoardInp(record[1], record[2]), INPA, INPB, INPC, INPD) ? 1 : 0);
			}
		}
	}

	private const int StatusLength = 57;

	private static void WriteParameters(BinaryWriter writer)
	{
		writer.Write((byte)MaxStepRate);
		writer.Write((ushort)IndexPrescale);
	}

	private static void WriteStatusRequest(BinaryWriter writer)
	{
		foreach (int word in GetOut())
		{
			writer.Write((ushort)word);
		}
		writer.Write((byte)((SROIn ? 1 : 0) | (FROIn ? 2 : 0)));
		foreach (int millivolts in AnalogOut())
		{
			writer.Write((ushort)millivolts);
		}
	}

	// The status reply: the flags, the figures, the input and output words, the analog inputs.
	private static void TakeStatus(BinaryReader status)
	{
		int flags = status.ReadByte();
		TakeFigures(status, flags, true);
		INPA = status.ReadUInt16();
		INPB = status.ReadUInt16();
		INPC = status.ReadUInt16();
		INPD = status.ReadUInt16();
		OutS1 = status.ReadUInt16();
		OutS2 = status.ReadUInt16();
		OutS3 = status.ReadUInt16();
		GetInp();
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
}
