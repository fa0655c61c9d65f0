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
		}
	}
}
