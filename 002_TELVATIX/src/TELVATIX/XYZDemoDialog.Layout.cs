using System.Linq;

namespace TELVATIX
{
	/// <summary>
	/// Part 002's layout of the plain board's dialog; its handlers are Module1's functions.
	/// </summary>
	public partial class XYZDemoDialog
	{
		private void InitializeComponent()
		{
			BoardLayout.Build(this, 8, Enumerable.Empty<string>());
			BoardLayout.Wire(this, Module1.Klikk, Module1.IndexChange, 0, 0, 1, 2, 3, 4, 5, 6, 7);
			this.dataGridView1.CellMouseClick += (sender, e) => BoardLayout.NegateClick(this.dataGridView1, this.Bekapcs, this.Kikapcs);
			this.dataGridView1.CellEndEdit += (sender, e) => BoardLayout.FunctionEdit(this.dataGridView1, e);
			this.checkBox4.CheckedChanged += (sender, e) => this.dataGridView1.Enabled = Module1.IPFE = this.checkBox4.Checked;
			this.dataGridView1.Enabled = false;
			// The settings as the 5LPT window's handlers make them; here analog output 1's DRO box
			// is textBox6 and its unit box comboBox6.
			this.button1.Click += (sender, e) => this.Visible = false;
			this.WindowsAlwaysOnTop.CheckedChanged += (sender, e) => this.TopMost = Module1.WinAlwOnTop = this.WindowsAlwaysOnTop.Checked;
			this.checkBox1.CheckedChanged += (sender, e) => this.textBox2.Enabled = !(Module1.SROIn = this.checkBox1.Checked);
			this.checkBox2.CheckedChanged += (sender, e) => this.textBox3.Enabled = !(Module1.FROIn = this.checkBox2.Checked);
			this.checkBox3.CheckedChanged += (sender, e) => this.textBox6.Enabled = !(Module1.SpindleAnalogOut = this.checkBox3.Checked);
			this.checkBox5.CheckedChanged += (sender, e) => Module1.DereferenceAxisOnEstop = this.checkBox5.Checked;
			this.comboBox2.SelectedIndexChanged += (sender, e) => Module1.UnitAnIn1 = this.comboBox2.SelectedIndex;
			this.comboBox3.SelectedIndexChanged += (sender, e) => Module1.UnitAnIn2 = this.comboBox3.SelectedIndex;
			this.comboBox6.SelectedIndexChanged += (sender, e) => Module1.UnitAnOut1 = this.comboBox6.SelectedIndex;
			this.comboBox7.SelectedIndexChanged += (sender, e) => Module1.UnitAnOut2 = this.comboBox7.SelectedIndex;
		}
	}
}
