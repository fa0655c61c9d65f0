// Stand-in for part 002's motion controller on USB (a device that can't be had here), on one of its
// five boards. It speaks the part's protocol (002_TELVATIX/src/Module1.Driver.cs): part 001's, with
// more, so it is part 001's stand-in with a board number, four input words, three output words (as
// last sent) and four analog inputs and outputs. When the driver routes them so, analog input 1 is
// the spindle override and analog input 2 the feed override. Typed commands: board N, inp N 0|1
// (N 1 to 64, a line as the part's *KonvInp tables number them), analog N V (N 1 to 4, 0 to 10
// volts), and part 001's estop, limit, probe and status.
using System;
using System.Globalization;
using System.IO;

namespace Controller
{
	internal class Usb002 : Usb001
	{
		private int board;
		private readonly int[] inputLines = new int[4];
		private readonly int[] outputLines = new int[3];
		private readonly int[] analogIn = new int[4];
		private readonly int[] analogOut = new int[4];
		private bool spindleFromAnalog, feedFromAnalog;

		protected override string Name => "002";

		protected override double FeedOverride => feedFromAnalog ? Math.Max(analogIn[1], 100) / 10000d : 1;

		protected override double SpindleOverride => spindleFromAnalog ? analogIn[0] / 10000d : 1;

		protected override byte[] Handle(int code, BinaryReader request)
		{
			MemoryStream reply = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(reply);
			switch (code)
			{
				case 2:
					stepRate = Math.Min((int)request.ReadByte(), 2);
					prescale = request.ReadUInt16();
					Log("parameters: " + Settings());
					break;
				case 20:
					for (int n = 0; n < 3; n++)
					{
						outputLines[n] = request.ReadUInt16();
					}
					int routing = request.ReadByte();
					spindleFromAnalog = (routing & 1) != 0;
					feedFromAnalog = (routing & 2) != 0;
					for (int n = 0; n < 4; n++)
					{
						analogOut[n] = request.ReadUInt16();
					}
					writer.Write((byte)Flags());
					WriteFigures(writer);
					Array.ForEach(inputLines, word => writer.Write((ushort)word));
					Array.ForEach(outputLines, word => writer.Write((ushort)word));
					Array.ForEach(analogIn, millivolts => writer.Write((ushort)millivolts));
					break;
				case 21:
					writer.Write((byte)board);
					Log("board " + board);
					break;
				default:
					return base.Handle(code, request);
			}
			return reply.ToArray();
		}

		public override string Command(string[] words)
		{
			int line;
			double volts;
			switch (words[0])
			{
				case "board":
					if (words.Length != 2 || !int.TryParse(words[1], out board))
					{
						return "usage: board N (4 MK44, 5 stepper, 6 ISOBOB, 10 5LPT, any other the plain board)";
					}
					break;
				case "inp":
					if (words.Length != 3 || !int.TryParse(words[1], out line) || line < 1 || line > 64)
					{
						return "usage: inp 1-64 0|1";
					}
					int bit = 1 << (line - 1) % 16;
					inputLines[(line - 1) / 16] = words[2] == "1" ? inputLines[(line - 1) / 16] | bit : inputLines[(line - 1) / 16] & ~bit;
					break;
				case "analog":
					if (words.Length != 3 || !int.TryParse(words[1], out line) || line < 1 || line > 4
						|| !double.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out volts))
					{
						return "usage: analog 1-4 V (0 to 10)";
					}
					analogIn[line - 1] = (int)Math.Round(Math.Min(Math.Max(volts, 0), 10) * 1000);
					break;
				default:
					return base.Command(words);
			}
			return Status();
		}

		protected override string Settings()
		{
			return "step rate " + StepRates[stepRate] + ", index prescaler " + prescale;
		}

		protected override string Help => "board N, inp N 0|1, analog N V, ";

		protected override string Lines()
		{
			return "board " + board + " | out " + Words(outputLines) + " | inp " + Words(inputLines) + " | analog in " + Volts(analogIn)
				+ " V, out " + Volts(analogOut) + " V | spindle override " + (spindleFromAnalog ? "analog 1" : "off") + ", feed override "
				+ (feedFromAnalog ? Math.Round(FeedOverride * 100) + "% (analog 2)" : "off");
		}

		private static string Words(int[] words)
		{
			return string.Join(" ", Array.ConvertAll(words, word => word.ToString("X4")));
		}

		private static string Volts(int[] millivolts)
		{
			return string.Join(" ", Array.ConvertAll(millivolts, mv => (mv / 1000d).ToString("0.00", CultureInfo.InvariantCulture)));
		}
	}
}
