// Stand-in for part 001's motion controller on USB (a device that can't be had here). It speaks
// the part's protocol (001_TELVATIX/src/Module1.Link.cs) over the bytes that the FTDI stand-in
// relays: request [0xA5][code][n][payload][sum], reply [0x5A][code][n][payload][sum]. Its state
// is computed from what it is sent: blocks queue and run at most one a millisecond, slower when
// the largest axis move needs more time at the loaded step rate; jogs move their axis; outputs
// stay as last set. Typed commands: inp N 0|1 (N 0 to 4), estop 0|1, limit soft|hard|home 0|1,
// probe 0|1, status. Part 002's stand-in (Usb002.cs) builds on this one.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace Controller
{
	internal class Usb001 : IController
	{
		private const int Capacity = 1000;
		protected static readonly int[] StepRates = { 100000, 50000, 25000 };

		private readonly Stopwatch clock = Stopwatch.StartNew();
		private readonly Queue<int[]> blocks = new Queue<int[]>();
		private readonly double[] position = new double[6];
		private readonly int[] lastMove = new int[6];
		private double lastTime;
		private double blockEnd;
		private bool backlash;
		private int jogAxis = -1;
		private double jogRate;
		private int outputs = 65535;
		private int inputs;
		private bool estop, softLimit, hardLimit, homeSwitch, probe;
		protected int stepRate;
		protected int prescale = 1;
		private bool thcDwell, dereference;
		private bool spindle;
		private int spindleDir;
		private double spindleSpeed;
		private string program = "idle";
		private int rewinds;
		private int badFrames, refusedBlocks;

		public void Listen(int port)
		{
			Program.ServeTcp(port, Serve);
		}

		private void Serve(Stream link)
		{
			while (true)
			{
				int start = link.ReadByte();
				if (start < 0)
				{
					return;
				}
				if (start != 0xA5)
				{
					lock (this)
					{
						badFrames++;
					}
					continue;
				}
				byte[] head = Read(link, 2);
				byte[] rest = Read(link, head[1] + 1);
				int sum = head[0] + head[1];
				for (int n = 0; n < head[1]; n++)
				{
					sum += rest[n];
				}
				byte[] reply;
				lock (this)
				{
					Advance();
					reply = (byte)sum == rest[head[1]] ? Handle(head[0], new BinaryReader(new MemoryStream(rest, 0, head[1]))) : null;
					if (reply == null)
					{
						badFrames++;
						continue;
					}
				}
				byte[] frame = new byte[reply.Length + 4];
				frame[0] = 0x5A;
				frame[1] = head[0];
				frame[2] = (byte)reply.Length;
				reply.CopyTo(frame, 3);
				sum = head[0] + reply.Length;
				foreach (byte b in reply)
				{
					sum += b;
				}
				frame[frame.Length - 1] = (byte)sum;
				link.Write(frame, 0, frame.Length);
			}
		}

		private static byte[] Read(Stream link, int count)
		{
			byte[] data = new byte[count];
			for (int done = 0; done < count;)
			{
				int n = link.Read(data, done, count - done);
				if (n <= 0)
				{
					throw new IOException("link closed");
				}
				done += n;
			}
			return data;
		}

		// Answers one request; null for a code it doesn't know.
		protected virtual byte[] Handle(int code, BinaryReader request)
		{
			MemoryStream reply = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(reply);
			switch (code)
			{
				case 1:
					Halt();
					Log("stop");
					break;
				case 2:
					stepRate = Math.Min((int)request.ReadByte(), 2);
					prescale = request.ReadUInt16();
					thcDwell = request.ReadBoolean();
					dereference = request.ReadBoolean();
					Log("parameters: " + Settings());
					break;
				case 3:
					spindle = true;
					spindleDir = request.ReadByte();
					spindleSpeed = request.ReadDouble();
					Log("spindle on " + SpindleText());
					break;
				case 4:
					spindle = false;
					Log("spindle off");
					break;
				case 5:
					spindleSpeed = request.ReadDouble();
					Log("spindle speed " + SpindleText());
					break;
				case 6:
					Halt();
					spindle = false;
					outputs = 65535;
					program = "idle";
					Log("end");
					break;
				case 7:
					rewinds++;
					Log("rewind");
					break;
				case 8:
					program = "run";
					Log("program run");
					break;
				case 9:
					program = "idle";
					Log("program not running " + request.ReadByte());
					break;
				case 10:
					probe = false;
					Log("probe end " + request.ReadByte());
					break;
				case 11:
					int axis = request.ReadByte();
					int dir = request.ReadByte();
					float speed = request.ReadSingle();
					jogAxis = speed > 0 && axis < 6 && !estop ? axis : -1;
					jogRate = (dir != 0 ? -1 : 1) * StepRates[stepRate] * Math.Min(speed, 100f) / 100;
					Log("jog axis " + axis + " dir " + dir + " speed " + speed);
					break;
				case 12:
					int[] point = new int[6];
					for (int n = 0; n < 6; n++)
					{
						point[n] = request.ReadInt32();
					}
					Queue(point);
					writer.Write((ushort)blocks.Count);
					break;
				case 20:
					outputs = request.ReadUInt16();
					writer.Write((byte)inputs);
					writer.Write((byte)Flags());
					writer.Write((ushort)outputs);
					WriteFigures(writer);
					break;
				default:
					return null;
			}
			return reply.ToArray();
		}

		// The status reply's buffer fill, error figures, time in seconds and positions.
		protected void WriteFigures(BinaryWriter writer)
		{
			writer.Write((ushort)blocks.Count);
			writer.Write((ushort)badFrames);
			writer.Write((ushort)refusedBlocks);
			writer.Write((int)(clock.ElapsedMilliseconds / 1000));
			foreach (double p in position)
			{
				writer.Write((int)Math.Round(p));
			}
		}

		private void Queue(int[] point)
		{
			if (estop)
			{
				return;
			}
			if (blocks.Count >= Capacity)
			{
				refusedBlocks++;
				return;
			}
			if (blocks.Count == 0)
			{
				blockEnd = lastTime + Duration(point, Target());
			}
			blocks.Enqueue(point);
		}

		// Where the last queued block ends, or the present position when none is queued.
		private double[] Target()
		{
			double[] target = (double[])position.Clone();
			foreach (int[] block in blocks)
			{
				for (int n = 0; n < 6; n++)
				{
					target[n] = block[n];
				}
			}
			return target;
		}

		private double Duration(int[] point, double[] from)
		{
			double steps = 0;
			for (int n = 0; n < 6; n++)
			{
				steps = Math.Max(steps, Math.Abs(point[n] - from[n]));
			}
			return Math.Max(1, steps * 1000 / (StepRates[stepRate] * FeedOverride));
		}

		// Runs the blocks and the jog up to now.
		private void Advance()
		{
			double now = clock.Elapsed.TotalMilliseconds;
			if (jogAxis >= 0)
			{
				position[jogAxis] += jogRate * (now - lastTime) / 1000;
			}
			lastTime = now;
			while (blocks.Count > 0 && blockEnd <= now)
			{
				int[] point = blocks.Dequeue();
				backlash = false;
				for (int n = 0; n < 6; n++)
				{
					int move = Math.Sign(point[n] - Math.Round(position[n]));
					backlash |= move != 0 && lastMove[n] != 0 && move != lastMove[n];
					lastMove[n] = move != 0 ? move : lastMove[n];
					position[n] = point[n];
				}
				if (blocks.Count > 0)
				{
					blockEnd += Duration(blocks.Peek(), position);
				}
			}
		}

		private void Halt()
		{
			blocks.Clear();
			jogAxis = -1;
		}

		// The factors a controller may apply to its feed and its spindle speed.
		protected virtual double FeedOverride => 1;

		protected virtual double SpindleOverride => 1;

		protected int Flags()
		{
			return (jogAxis >= 0 ? 1 : 0) | (homeSwitch ? 2 : 0) | (blocks.Count > 0 || jogAxis >= 0 ? 4 : 0) | (softLimit ? 8 : 0)
				| (hardLimit ? 16 : 0) | (backlash && blocks.Count > 0 ? 32 : 0) | (probe ? 64 : 0) | (estop ? 128 : 0);
		}

		private string SpindleText()
		{
			return (spindleDir != 0 ? "ccw " : "cw ") + Math.Round(spindleSpeed * SpindleOverride * 100) + "%";
		}

		protected virtual string Name => "001";

		protected void Log(string text)
		{
			Console.WriteLine(Name + " < " + text);
		}

		public virtual string Command(string[] words)
		{
			Advance();
			bool on = words.Length > 1 && words[words.Length - 1] == "1";
			switch (words[0])
			{
				case "inp":
					int bit;
					if (words.Length != 3 || !int.TryParse(words[1], out bit) || bit < 0 || bit > 4)
					{
						return "usage: inp 0-4 0|1";
					}
					inputs = on ? inputs | 1 << bit : inputs & ~(1 << bit);
					break;
				case "estop":
					estop = on;
					if (estop)
					{
						Halt();
					}
					break;
				case "limit":
					if (words.Length != 3)
					{
						return "usage: limit soft|hard|home 0|1";
					}
					if (words[1] == "soft")
					{
						softLimit = on;
					}
					else if (words[1] == "hard")
					{
						hardLimit = on;
					}
					else if (words[1] == "home")
					{
						homeSwitch = on;
					}
					else
					{
						return "usage: limit soft|hard|home 0|1";
					}
					break;
				case "probe":
					probe = on;
					break;
				case "status":
					break;
				default:
					return "commands: " + Help + "estop 0|1, limit soft|hard|home 0|1, probe 0|1, status, quit";
			}
			return Status();
		}

		protected virtual string Help => "inp N 0|1, ";

		// The output and input lines as the status shows them.
		protected virtual string Lines()
		{
			return "out " + outputs.ToString("X4") + " | inp " + inputs.ToString("X2");
		}

		// The parameters as last loaded.
		protected virtual string Settings()
		{
			return "step rate " + StepRates[stepRate] + ", index prescaler " + prescale + ", THC dwell " + thcDwell + ", dereference on estop " + dereference;
		}

		protected string Status()
		{
			string[] pos = new string[6];
			for (int n = 0; n < 6; n++)
			{
				pos[n] = Math.Round(position[n]).ToString();
			}
			return "pos " + string.Join(" ", pos) + " | buffer " + blocks.Count + " | jog " + (jogAxis >= 0 ? "axis " + jogAxis : "off")
				+ " | " + Lines() + " | spindle " + (spindle ? "on " + SpindleText() : "off")
				+ " | program " + program + ", rewinds " + rewinds + " | " + Settings() + " | estop " + estop + ", soft limit " + softLimit
				+ ", hard limit " + hardLimit + ", home " + homeSwitch + ", probe " + probe + " | bad frames " + badFrames
				+ ", refused blocks " + refusedBlocks;
		}
	}
}
