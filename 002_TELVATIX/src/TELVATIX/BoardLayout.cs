using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace TELVATIX
{
	/// <summary>
	/// Lays out part 002's five board windows plainly: the controls a window's fields name are made
	/// in loops and placed on the tab page of their kind (outputs, inputs, status, analog,
	/// settings, input functions). A window without a field for a control gets one by name.
	/// </summary>
	internal static class BoardLayout
	{
		// Placeholder lamp images: plain colours made in code.
		internal static readonly Bitmap Bekapcs = Lamp(Color.Lime), Kikapcs = Lamp(Color.DarkGreen);
		internal static readonly Bitmap InpOn = Lamp(Color.Yellow), InpOff = Lamp(Color.Gray);

		// An output or input lamp: L<port>Out<pin>, L<port>Inp<pin>, or Out<n>, Inp<n> on the plain board.
		internal static readonly Regex LampName = new Regex(@"^(?:L(\d))?(Out|Inp)(\d+)$");

		internal static readonly string[] StatusLamps = { "IdleLampa", "RunLampa", "JogLampa", "DwellLampa", "HomeLampa", "EstopLampa", "SoftlimitLampa", "HardlimitLampa", "BacklashLampa", "ProbeLampa" };
		private static readonly string[] StatusNames = { "Idle", "Run", "Jog", "Dwell", "Home", "Estop", "Soft limit", "Hard limit", "Backlash", "Probe" };
		private static readonly string[] Figures = { "label4", "Spindle", "label9", "X", "label10", "Y", "label11", "Z", "label21", "A", "label35", "B", "label37", "C", "label12", "Buffer", "label13", "Errors", "label36", "Time" };
		private const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		private static Bitmap Lamp(Color colour)
		{
			Bitmap lamp = new Bitmap(14, 14);
			using (Graphics g = Graphics.FromImage(lamp))
				g.Clear(colour);
			return lamp;
		}

		/// <summary>Lamps named for a port's pins 1 to count.</summary>
		internal static IEnumerable<string> Pins(string kind, int count) => Enumerable.Range(1, count).Select(pin => "L1" + kind + pin);

		// The control in the window's field of that name, else one made and named.
		private static T Get<T>(Form form, string name) where T : class, new()
		{
			if (form.GetType().GetField(name, Fields)?.GetValue(form) is T held)
				return held;
			T made = new T();
			if (made is Control control)
				control.Name = name;
			else if (made is ToolStripItem item)
				item.Name = name;
			return made;
		}

		private static bool Has(Form form, string name) => form.GetType().GetField(name, Fields) != null;

		private static T Put<T>(Control page, T control, string caption, int x, int y, int width) where T : Control
		{
			if (caption != null)
			{
				page.Controls.Add(new Label { Text = caption, Location = new Point(x, y + 3), AutoSize = true });
				x += 110;
			}
			control.Location = new Point(x, y);
			control.Width = width;
			page.Controls.Add(control);
			return control;
		}

		/// <summary>
		/// Makes the window's controls, its components container and lamp images, and lays them out;
		/// droBoxes is the number of analog DRO boxes (textBox2 on), lamps the lamps it has no field
		/// for.
		/// </summary>
		internal static void Build(Form form, int droBoxes, IEnumerable<string> lamps)
		{
			for (Type window = form.GetType(); window != typeof(Form); window = window.BaseType)
			{
				foreach (FieldInfo field in window.GetFields(Fields | BindingFlags.DeclaredOnly))
				{
					Type type = field.FieldType;
					if (field.GetValue(form) != null)
						continue;
					if (typeof(IComponent).IsAssignableFrom(type) && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null)
					{
						object made = Activator.CreateInstance(type);
						if (made is Control control)
							control.Name = field.Name;
						else if (made is ToolStripItem item)
							item.Name = field.Name;
						field.SetValue(form, made);
					}
					else if (type == typeof(IContainer))
						field.SetValue(form, new Container());
					else if (type == typeof(Bitmap))
						field.SetValue(form, typeof(BoardLayout).GetField(field.Name, BindingFlags.Static | BindingFlags.NonPublic).GetValue(null));
				}
			}
			form.SuspendLayout();
			form.ClientSize = new Size(500, 420);
			form.ShowInTaskbar = false;
			TabControl tabs = Get<TabControl>(form, "tabControl1");
			tabs.Dock = DockStyle.Fill;
			string[] titles = { "Outputs", "Inputs", "Status", "Analog", "Settings", "Input functions" };
			TabPage[] pages = new TabPage[6];
			for (int i = 0; i < 6; i++)
			{
				pages[i] = Get<TabPage>(form, "tabPage" + (i + 1));
				pages[i].Text = titles[i];
				if (i < 5 || Has(form, "dataGridView1"))
					tabs.TabPages.Add(pages[i]);
			}

			// Output and input lamps, port by port, fourteen to a column.
			IEnumerable<string> named = form.GetType().GetFields(Fields).Where(f => f.FieldType == typeof(PictureBox) && LampName.IsMatch(f.Name)).Select(f => f.Name);
			int[] placed = new int[2];
			List<string> inputs = new List<string>();
			foreach (Match m in named.Concat(lamps).Select(n => LampName.Match(n)).OrderBy(m => m.Groups[1].Value).ThenBy(m => int.Parse(m.Groups[3].Value)))
			{
				bool output = m.Groups[2].Value == "Out";
				int k = placed[output ? 0 : 1]++;
				string caption = (m.Groups[1].Success ? "Port " + m.Groups[1].Value + " pin " : m.Groups[2].Value + " ") + m.Groups[3].Value;
				PictureBox lamp = Get<PictureBox>(form, m.Value);
				lamp.Size = new Size(14, 14);
				lamp.Location = new Point(8 + k / 14 * 120, 10 + k % 14 * 22);
				pages[output ? 0 : 1].Controls.Add(lamp);
				pages[output ? 0 : 1].Controls.Add(new Label { Text = caption, Location = new Point(26 + k / 14 * 120, 10 + k % 14 * 22), AutoSize = true });
				if (!output)
					inputs.Add(m.Value);
			}

			// Status lamps and the figures the refresh functions write.
			for (int i = 0; i < StatusLamps.Length; i++)
			{
				PictureBox lamp = Put(pages[2], Get<PictureBox>(form, StatusLamps[i]), StatusNames[i], 8, 10 + i * 22, 14);
				lamp.Height = 14;
				lamp.BackColor = Color.LightGray;
			}
			for (int i = 0; i < Figures.Length / 2; i++)
				Put(pages[2], Get<Label>(form, Figures[2 * i]), Figures[2 * i + 1], 200, 10 + i * 22, 80);
			Put(pages[2], Get<ProgressBar>(form, "progressBar1"), "Buffer fill", 8, 240, 300).Maximum = 850;

			// Analog routing: the override boxes, then a user DRO number and a unit a channel.
			string[] checks = { "checkBox1", "Spindle override from analog input 1", "checkBox2", "Feed override from analog input 2", "checkBox3", "Spindle speed on analog output 1" };
			for (int i = 0; i < 3; i++)
				if (Has(form, checks[2 * i]))
					Put(pages[3], Get<CheckBox>(form, checks[2 * i]), null, 8, 10 + i * 24, 300).Text = checks[2 * i + 1];
			for (int i = 0; i < droBoxes; i++)
			{
				string channel = i < droBoxes / 2 ? "Analog in " + (i + 1) : "Analog out " + (i + 1 - droBoxes / 2);
				Put(pages[3], Get<TextBox>(form, "textBox" + (i + 2)), channel + " DRO", 8, 90 + i * 26, 60);
				// A unit box for channels 1 and 2; channels 3 and 4 take their units.
				if (Has(form, "comboBox" + (i + 2)) && i % (droBoxes / 2) < 2)
					Put(pages[3], Get<ComboBox>(form, "comboBox" + (i + 2)), null, 190, 90 + i * 26, 90).Items.AddRange(new object[] { "Volt", "Percent" });
			}

			// Settings.
			ComboBox rate = Put(pages[4], Get<ComboBox>(form, "comboBox1"), "Step rate", 8, 10, 100);
			rate.DropDownStyle = ComboBoxStyle.DropDownList;
			rate.Items.AddRange(new object[] { "100 kHz", "50 kHz", "25 kHz" });
			rate.SelectedIndex = 0;
			Put(pages[4], Get<TextBox>(form, "textBox1"), "Index prescaler", 8, 40, 60).Text = "1";
			string[] boxes = { "WindowsAlwaysOnTop", "Window always on top", "checkBox5", "Dereference axes on estop" };
			for (int i = 0; i < 2; i++)
				if (Has(form, boxes[2 * i]))
					Put(pages[4], Get<CheckBox>(form, boxes[2 * i]), null, 8, 70 + i * 24, 250).Text = boxes[2 * i + 1];
			if (Has(form, "button1"))
				Put(pages[4], Get<Button>(form, "button1"), null, 8, 130, 80).Text = "Hide";

			// The input-function grid: a row for each input lamp, its pin and port.
			if (Has(form, "dataGridView1"))
			{
				Put(pages[5], Get<CheckBox>(form, "checkBox4"), null, 8, 6, 250).Text = "Input functions enabled";
				DataGridView grid = Put(pages[5], Get<DataGridView>(form, "dataGridView1"), null, 8, 34, 470);
				grid.Height = 310;
				grid.AllowUserToAddRows = false;
				grid.RowHeadersVisible = false;
				string[] heads = { "Pin", "Port", "State", "Negate", "Function" };
				for (int i = 0; i < 5; i++)
				{
					DataGridViewColumn column = (DataGridViewColumn)form.GetType().GetField("Oszlop" + (i + 1), Fields).GetValue(form);
					column.HeaderText = heads[i];
					column.Width = i < 2 ? 50 : i < 4 ? 80 : 180;
					column.ReadOnly = i < 4;
					grid.Columns.Add(column);
				}
				((DataGridViewComboBoxColumn)grid.Columns[4]).Items.AddRange(Module1.InputFunctions);
				foreach (string name in inputs)
				{
					Match m = LampName.Match(name);
					int row = grid.Rows.Add(m.Groups[3].Value, m.Groups[1].Value, InpOff, Kikapcs, Module1.InputFunctions[0]);
					grid.Rows[row].Tag = name;
				}
			}
			StatusStrip strip = Get<StatusStrip>(form, "statusStrip1");
			strip.Items.Add(Get<ToolStripStatusLabel>(form, "UC300Status"));
			form.Controls.Add(tabs);
			form.Controls.Add(strip);
			form.ResumeLayout();
		}

		/// <summary>
		/// Wires each handler a window defines under the designer's names, field_Event, or
		/// Window_Event for the form's own events.
		/// </summary>
		internal static void WireHandlers(Form form)
		{
			foreach (MethodInfo method in form.GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				int cut = method.Name.LastIndexOf('_');
				if (cut < 0 || method.GetParameters().Length != 2)
					continue;
				object target = form.GetType().GetField(method.Name.Substring(0, cut), Fields)?.GetValue(form);
				EventInfo handled = target != null ? target.GetType().GetEvent(method.Name.Substring(cut + 1)) : typeof(Form).GetEvent(method.Name.Substring(cut + 1), BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);
				handled?.AddEventHandler(target ?? form, Delegate.CreateDelegate(handled.EventHandlerType, form, method));
			}
		}

		// The plain board's grid handlers, as the other windows' own: a click on the negate cell
		// flips it, an edited function is handed on by its index.
		internal static void NegateClick(DataGridView grid, Bitmap on, Bitmap off)
		{
			DataGridViewCell cell = grid.CurrentCell;
			if (cell != null && cell.ColumnIndex == 3)
				cell.Value = Module1.CheckNegate(cell.RowIndex) ? on : off;
		}

		internal static void FunctionEdit(DataGridView grid, DataGridViewCellEventArgs e)
		{
			if (e.ColumnIndex == 4 && e.RowIndex != -1)
				Module1.CellFunctionChange(e.RowIndex, ((DataGridViewComboBoxColumn)grid.Columns[4]).Items.IndexOf(grid.Rows[e.RowIndex].Cells[4].Value));
		}

		/// <summary>
		/// Wires the handlers a window without its own shares: the step rate, the prescaler, the
		/// DRO boxes (textBox2 on, as OemDroChange fields of window), and hiding on close.
		/// </summary>
		internal static void Wire(Form form, Action klikk, Action index, int window, params int[] fields)
		{
			Get<ComboBox>(form, "comboBox1").SelectedIndexChanged += (sender, e) => klikk();
			Get<TextBox>(form, "textBox1").TextChanged += (sender, e) => index();
			for (int i = 0; i < fields.Length; i++)
			{
				int field = fields[i];
				Get<TextBox>(form, "textBox" + (i + 2)).TextChanged += (sender, e) => Module1.OemDroChange(field, window);
			}
			form.FormClosing += (sender, e) =>
			{
				if (e.CloseReason == CloseReason.UserClosing)
				{
					e.Cancel = true;
					form.Visible = false;
				}
			};
		}
	}

	/// <summary>
	/// A board window with nothing but what Module1 drives: the step rate, the prescaler, four DRO
	/// boxes (OemDroChange fields 0, 1, 4, 5 of its window) and port 1's lamps.
	/// </summary>
	public class BoardWindow : Form
	{
		public ComboBox comboBox1;
		public TextBox textBox1, textBox2, textBox3, textBox4, textBox5;

		protected BoardWindow(int outputs, int inputs, Action klikk, Action index, int window)
		{
			BoardLayout.Build(this, 4, BoardLayout.Pins("Out", outputs).Concat(BoardLayout.Pins("Inp", inputs)));
			BoardLayout.Wire(this, klikk, index, window, 0, 1, 4, 5);
		}
	}
}
