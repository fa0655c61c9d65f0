// Controller stand-in for part 003: the Ethernet motion controller (a device that can't be had
// here). It answers the part's keyed UDP packets on 127.0.0.1 (layout and keying: the top of
// 003_TELVATIX/src/Module1.Driver.cs); each packet gets the status back under its own packet ID.
// Its state comes from what it is sent: outputs as last set, positions moved by the blocks (one
// every 5 ms), jogs (steps a second) and homing runs (half a second, to 0), buffer fill from
// blocks queued less blocks run, time in seconds. Typed commands set what the machine would:
//   input PORT PIN 0|1   an input pin (port 1 or 2, pins 10 to 13 and 15)
//   hlimit 0|1           the hard limit switch (on stops all motion)
//   hit                  the probe touches: a running probe stops there
//   outset R MASK, outreset R MASK   the board sets / resets outputs of word R (1 to 3)
//   corrupt              the next answer goes out with a broken checksum
//   status               prints the state
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace Controller
{
	internal sealed class Eth003 : IController
	{
		private const int Firmware = 1;
		private const int BufferSize = 512;
		private const int BlockMs = 5;
		private const int HomeMs = 500;

		private readonly Stopwatch clock = Stopwatch.StartNew();
		private readonly Queue<int[]> blocks = new Queue<int[]>();
		private int[] position = new int[6];
		private readonly int[] jog = new int[6];
		private readonly double[] jogPart = new double[6];
		private readonly int[] softMin = new int[6];
		private readonly int[] softMax = new int[6];
		private readonly int[] outputs = { 0xFFFF, 0xFFFF, 0xFFFF };
		private readonly int[] outSet = new int[3];
		private readonly int[] outReset = new int[3];
		private readonly int[] param = new int[5];
		private int inpA, inpB, homeAxis = -1, homeSpeed, rxErrors, packets;
		private long last, blockTime, homeEnd;
		private bool hardLimit, probing, corrupt;
		private uint key;

		public void Listen(int port)
		{
			using (UdpClient udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, port)))
			{
				Program.Bound.Set();
				while (true)
				{
					try
					{
						if (!udp.Client.Poll(BlockMs * 1000, SelectMode.SelectRead))
						{
							lock (this)
							{
								Advance();
							}
							continue;
						}
						IPEndPoint from = null;
						byte[] packet = udp.Receive(ref from);
						byte[] answer;
						lock (this)
						{
							Advance();
							answer = Answer(packet);
						}
						if (answer != null)
						{
							udp.Send(answer, answer.Length, from);
						}
					}
					catch (Exception e) when (e is SocketException || e is IndexOutOfRangeException)
					{
						// A packet naming an axis or output word the controller lacks goes unanswered.
					}
				}
			}
		}

		public string Command(string[] w)
		{
			lock (this)
			{
				Advance();
				try
				{
					return Typed(w);
				}
				catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
				{
					return "what? " + string.Join(" ", w);
				}
			}
		}

		private string Typed(string[] w)
		{
			switch (w[0])
			{
				case "input":
					int[] bit = InputBit(int.Parse(w[1]), int.Parse(w[2]));
					if (bit == null)
					{
						return "no such input";
					}
					if (bit[0] == 0)
					{
						inpA = w[3] != "0" ? inpA | bit[1] : inpA & ~bit[1];
					}
					else
					{
						inpB = w[3] != "0" ? inpB | bit[1] : inpB & ~bit[1];
					}
					return Status();
				case "hlimit":
					hardLimit = w[1] != "0";
					Advance();
					return Status();
				case "hit":
					if (probing)
					{
						probing = false;
						Halt();
					}
					return Status();
				case "outset":
					outSet[int.Parse(w[1]) - 1] |= int.Parse(w[2]);
					return Status();
				case "outreset":
					outReset[int.Parse(w[1]) - 1] |= int.Parse(w[2]);
					return Status();
				case "corrupt":
					corrupt = true;
					return "the next answer goes out corrupted";
				case "status":
					return Status();
				default:
					return "commands: input PORT PIN 0|1, hlimit 0|1, hit, outset R MASK, outreset R MASK, corrupt, status, quit";
			}
		}

		// The word (0: A, 1: B) and bit of an input pin, as the board wires them.
		private static int[] InputBit(int port, int pin)
		{
			int[] pins = { 10, 11, 12, 13, 15 };
			int[][] port1 = { new[] { 1, 16384 }, new[] { 1, 4096 }, new[] { 1, 1 }, new[] { 0, 1 }, new[] { 0, 4096 } };
			int[][] port2 = { new[] { 0, 256 }, new[] { 0, 16 }, new[] { 0, 4 }, new[] { 1, 8192 }, new[] { 0, 32 } };
			int slot = Array.IndexOf(pins, pin);
			return slot < 0 || port < 1 || port > 2 ? null : (port == 1 ? port1 : port2)[slot];
		}

		private string Status()
		{
			return string.Format(
				"pos {0} | buffer {1} | jog {2} | home {3} at {16} | probe {4} | hlimit {5} | softlimit {6} | out {7:X4} {8:X4} {9:X4} | inp {10:X4} {11:X4} | soft {12} | param {13} | packets {14} | bad {15}",
				string.Join(" ", position), blocks.Count, string.Join(" ", jog), homeAxis, probing, hardLimit, SoftLimit(),
				outputs[0], outputs[1], outputs[2], inpA, inpB, string.Join(" ", softMin.Zip(softMax, (a, b) => a + ".." + b)),
				string.Join(" ", param), packets, rxErrors, homeSpeed);
		}

		private bool SoftLimit()
		{
			for (int axis = 0; axis < 6; axis++)
			{
				if (softMin[axis] < softMax[axis] && (position[axis] < softMin[axis] || position[axis] > softMax[axis]))
				{
					return true;
				}
			}
			return false;
		}

		private void Halt()
		{
			blocks.Clear();
			Array.Clear(jog, 0, 6);
			homeAxis = -1;
		}

		// Runs the machine up to now: queued blocks, jogs, a homing run; the hard limit stops all.
		private void Advance()
		{
			long now = clock.ElapsedMilliseconds;
			long elapsed = now - last;
			last = now;
			if (hardLimit)
			{
				Halt();
			}
			blockTime = blocks.Count == 0 ? 0 : blockTime + elapsed;
			while (blocks.Count > 0 && blockTime >= BlockMs)
			{
				position = blocks.Dequeue();
				blockTime -= BlockMs;
			}
			for (int axis = 0; axis < 6; axis++)
			{
				jogPart[axis] += jog[axis] * elapsed / 1000d;
				position[axis] += (int)jogPart[axis];
				jogPart[axis] -= (int)jogPart[axis];
			}
			if (homeAxis >= 0 && now >= homeEnd)
			{
				position[homeAxis] = 0;
				homeAxis = -1;
			}
		}

		private byte Code()
		{
			key = key * 214013u + 2531011u;
			return (byte)(key >> 16);
		}

		private void Key(int id)
		{
			key = (uint)id + 538181632u;
			Code();
			Code();
		}

		private static int Word(byte[] p, int index)
		{
			int at = 6 + index * 4;
			return p[at] << 24 | p[at + 1] << 16 | p[at + 2] << 8 | p[at + 3];
		}

		// Undoes the keying and checks header and sum; null for a packet that fails.
		private byte[] Decode(byte[] p)
		{
			if (p.Length < 8)
			{
				return null;
			}
			Key(p[4] << 8 | p[5]);
			int sum = 0;
			for (int i = 0; i < p.Length; i++)
			{
				if (i != 4 && i != 5)
				{
					p[i] -= Code();
				}
				if (i < p.Length - 2)
				{
					sum += p[i];
				}
			}
			bool good = p[0] == 35 && p[1] == 45 && p[2] == 62 && (sum & 0xFFFF) == (p[p.Length - 2] << 8 | p[p.Length - 1]);
			return good ? p : null;
		}

		private byte[] Answer(byte[] packet)
		{
			byte[] p = Decode(packet);
			if (p == null)
			{
				rxErrors++;
				return null;
			}
			packets++;
			int n = (p.Length - 8) / 4;
			int[] w = new int[n];
			for (int i = 0; i < n; i++)
			{
				w[i] = Word(p, i);
			}
			switch (p[3])
			{
				case 20: Array.Copy(w, outputs, Math.Min(3, n)); break;
				case 21: if (blocks.Count < BufferSize && n >= 6 && !hardLimit) blocks.Enqueue(w.Take(6).ToArray()); break;
				case 22: if (!hardLimit) jog[w[0]] = w[1] != 0 ? -w[2] : w[2]; break;
				case 23: jog[w[0]] = 0; break;
				case 24: Array.Copy(w, position, 6); break;
				case 25: for (int axis = 0; axis < 6; axis++) { softMin[axis] = w[axis * 2]; softMax[axis] = w[axis * 2 + 1]; } break;
				case 26: homeAxis = w[0]; homeSpeed = w[1]; homeEnd = clock.ElapsedMilliseconds + HomeMs; break;
				case 27: Halt(); probing = false; break;
				case 28: Array.Copy(w, param, 5); break;
				case 29: probing = true; break;
			}
			return Reply(p[3], p[4] << 8 | p[5]);
		}

		// The status under the packet's ID and command, keyed the same way.
		private byte[] Reply(int command, int id)
		{
			int flags = (jog.Any(s => s != 0) ? 2 : 0) | (homeAxis >= 0 ? 4 : 0) | (blocks.Count > 0 ? 8 : 0)
				| (SoftLimit() ? 16 : 0) | (hardLimit ? 32 : 0) | (probing ? 64 : 0) | 128;
			int[] words = new[] { inpA, inpB }.Concat(outputs).Concat(outSet).Concat(outReset).Concat(new[] { blocks.Count })
				.Concat(position).Concat(new[] { flags, (int)(clock.ElapsedMilliseconds / 1000), Firmware, BufferSize }).ToArray();
			Array.Clear(outSet, 0, 3);
			Array.Clear(outReset, 0, 3);
			byte[] p = new byte[8 + words.Length * 4];
			p[0] = 35;
			p[1] = 45;
			p[2] = 62;
			p[3] = (byte)command;
			p[4] = (byte)(id >> 8);
			p[5] = (byte)id;
			for (int i = 0; i < words.Length * 4; i++)
			{
				p[6 + i] = (byte)(words[i / 4] >> (24 - i % 4 * 8));
			}
			int sum = 0;
			for (int i = 0; i < p.Length - 2; i++)
			{
				sum += p[i];
			}
			p[p.Length - 2] = (byte)(sum >> 8);
			p[p.Length - 1] = (byte)sum;
			Key(id);
			for (int i = 0; i < p.Length; i++)
			{
				if (i != 4 && i != 5)
				{
					p[i] += Code();
				}
			}
			if (corrupt)
			{
				corrupt = false;
				p[p.Length - 1] ^= 0x5A;
			}
			return p;
		}
	}
}
