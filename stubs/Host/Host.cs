// Host stand-in: a plain WinForms program standing in for the CNC host program (a Windows program
// that can't be had here). It loads a part, hands it the host's two memory blocks and calls its
// entries by name on Module1, as ../shared/HOST.md says. It prints what it does.
//   mono Host.exe <plug-in assembly> <profile.xml>
// One host event a line on standard input: notify N, dwell S, reset, jogon A D S, jogoff A,
// purge F, probe, home A, queue X Y Z A B C, poke engine|planner OFFSET byte|int|double VALUE,
// peek engine|planner OFFSET byte|int|double, stop.
using System;
using System.Globalization;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace Host
{
	internal static class Program
	{
		private const int EngineSize = 196608;
		private const int PlannerSize = 2800000;
		private const int ErrorText = 1161996;
		private const int Ring = 163840;
		private const int RingSlots = 4096;
		private const int PointSize = 40;
		private const int FirstDro = 1000;

		private static Type module;
		private static IntPtr engine;
		private static IntPtr planner;
		private static readonly double[] dros = new double[1256];
		private static string shownError = "";
		private static bool stopped;

		[STAThread]
		private static int Main(string[] args)
		{
			if (args.Length != 2)
			{
				Console.Error.WriteLine("usage: Host.exe <plug-in assembly> <profile.xml>");
				return 2;
			}
			module = Assembly.LoadFrom(args[0]).GetType("Module1", true);
			engine = Zeroed(EngineSize);
			planner = Zeroed(PlannerSize);
			// The error text starts empty: a 16-byte header (length, allocation, references at 4,
			// 8 and 12) and the ending zero, its characters' address in the string's slot.
			IntPtr text = Zeroed(17);
			Marshal.WriteInt32(text, 12, 1);
			Marshal.WriteIntPtr(planner, ErrorText, text + 16);

			Form window = new Form { Text = "Host stand-in: " + args[0], Width = 400, Height = 120 };
			MenuStrip menu = new MenuStrip();
			ToolStripMenuItem plugIn = new ToolStripMenuItem("Plug-in");
			menu.Items.Add(plugIn);
			window.Controls.Add(menu);
			window.MainMenuStrip = menu;
			window.FormClosed += (s, e) => Stop();
			window.Load += (s, e) =>
			{
				Call("piSetProName", System.IO.Path.GetFullPath(args[1]));
				MethodInfo init = module.GetMethod("piInitControl", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
				if (init != null && init.GetParameters().Length == 4)
				{
					Call("piInitControl", engine, planner, new Func<int, double>(GetDro), new Action<int, double>(SetDro));
				}
				else
				{
					Call("piInitControl", engine, planner);
				}
				FieldInfo menuStart = module.GetField("menuStart", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
				if (menuStart != null)
				{
					int id = Convert.ToInt32(menuStart.GetValue(null));
					plugIn.Click += (o, a) => Event("notify " + id);
				}
				ShowError();
				System.Windows.Forms.Timer tick = new System.Windows.Forms.Timer { Interval = 100 };
				tick.Tick += (o, a) =>
				{
					if (module.GetMethod("piUpdate", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public) != null)
					{
						Invoke("piUpdate");
					}
					ShowError();
				};
				tick.Start();
				Thread input = new Thread(() =>
				{
					string line;
					while ((line = Console.ReadLine()) != null && line.Trim() != "stop")
					{
						string typed = line;
						window.Invoke(new Action(() => Event(typed)));
					}
					window.BeginInvoke(new Action(window.Close));
				}) { IsBackground = true };
				input.Start();
			};
			Application.Run(window);
			return 0;
		}

		private static IntPtr Zeroed(int size)
		{
			IntPtr block = Marshal.AllocHGlobal(size);
			for (int i = 0; i < size; i++)
			{
				Marshal.WriteByte(block, i, 0);
			}
			return block;
		}

		private static void Stop()
		{
			if (!stopped)
			{
				stopped = true;
				Call("piStopPlug");
			}
		}

		private static void Event(string line)
		{
			string[] w = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0)
			{
				return;
			}
			try
			{
				switch (w[0])
				{
					case "notify": Call("piNotify", w[1]); break;
					case "dwell": Call("piDoDwell", w[1]); break;
					case "reset": Call("piReset"); break;
					case "jogon": Call("piJogOn", w[1], w[2], w[3]); break;
					case "jogoff": Call("piJogOff", w[1]); break;
					case "purge": Call("piPurge", w[1]); break;
					case "probe": Call("piProbe"); break;
					case "home": Call("piHome", w[1]); break;
					case "queue": Queue(w); break;
					case "poke": Poke(Block(w[1]) + int.Parse(w[2]), w[3], w[4]); break;
					case "peek": Console.WriteLine(w[1] + "+" + w[2] + " = " + Peek(Block(w[1]) + int.Parse(w[2]), w[3])); break;
					default: Console.WriteLine("host: unknown event " + w[0]); break;
				}
			}
			catch (IndexOutOfRangeException)
			{
				Console.WriteLine("host: " + w[0] + " wants more values");
			}
			ShowError();
		}

		// Writes one point of six axis positions into the trajectory ring and moves the host's
		// write slot on.
		private static void Queue(string[] w)
		{
			int slot = Marshal.ReadInt32(engine, Ring);
			for (int axis = 0; axis < 6; axis++)
			{
				Marshal.WriteInt32(engine, slot * PointSize + axis * 4, int.Parse(w[axis + 1]));
			}
			Marshal.WriteInt32(engine, Ring, (slot + 1) % RingSlots);
			Console.WriteLine("host: queued point in slot " + slot);
		}

		private static IntPtr Block(string name)
		{
			return name == "engine" ? engine : name == "planner" ? planner : throw new ArgumentException("engine or planner");
		}

		private static void Poke(IntPtr at, string kind, string value)
		{
			switch (kind)
			{
				case "byte": Marshal.WriteByte(at, byte.Parse(value)); break;
				case "int": Marshal.WriteInt32(at, int.Parse(value)); break;
				default: Marshal.WriteInt64(at, BitConverter.DoubleToInt64Bits(double.Parse(value, CultureInfo.InvariantCulture))); break;
			}
		}

		private static string Peek(IntPtr at, string kind)
		{
			switch (kind)
			{
				case "byte": return Marshal.ReadByte(at).ToString();
				case "int": return Marshal.ReadInt32(at).ToString();
				default: return BitConverter.Int64BitsToDouble(Marshal.ReadInt64(at)).ToString(CultureInfo.InvariantCulture);
			}
		}

		private static double GetDro(int number)
		{
			return number >= FirstDro && number < FirstDro + dros.Length ? dros[number - FirstDro] : 0d;
		}

		private static void SetDro(int number, double value)
		{
			if (number >= FirstDro && number < FirstDro + dros.Length && dros[number - FirstDro] != value)
			{
				dros[number - FirstDro] = value;
				Console.WriteLine("host: DRO " + number + " = " + value.ToString(CultureInfo.InvariantCulture));
			}
		}

		private static void ShowError()
		{
			IntPtr text = Marshal.ReadIntPtr(planner, ErrorText);
			string shown = text == IntPtr.Zero ? "" : Marshal.PtrToStringAnsi(text, Marshal.ReadInt32(text, -12));
			if (shown != shownError)
			{
				shownError = shown;
				Console.WriteLine("error: " + shown);
			}
		}

		// Calls an entry, turning typed words into the types its parameters take.
		private static void Call(string name, params object[] values)
		{
			MethodInfo entry = module.GetMethod(name, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
			if (entry == null)
			{
				Console.WriteLine("host: this plug-in has no " + name);
				return;
			}
			ParameterInfo[] parameters = entry.GetParameters();
			object[] arguments = new object[parameters.Length];
			for (int i = 0; i < parameters.Length; i++)
			{
				Type type = parameters[i].ParameterType;
				arguments[i] = values[i] is string word && type != typeof(string)
					? Convert.ChangeType(double.Parse(word, CultureInfo.InvariantCulture), type, CultureInfo.InvariantCulture)
					: values[i];
			}
			Console.WriteLine("host: " + name + "(" + string.Join(", ", values) + ")");
			entry.Invoke(null, arguments);
		}

		private static void Invoke(string name)
		{
			module.GetMethod(name, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).Invoke(null, null);
		}
	}
}
