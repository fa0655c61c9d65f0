using System.Linq;

namespace TELVATIX
{
	/// <summary>
	/// Part 002's layout of the 5LPT board's window; the handlers UC3005LPT.cs defines are wired by name.
	/// </summary>
	public partial class UC3005LPT
	{
		private void InitializeComponent()
		{
			BoardLayout.Build(this, 4, Enumerable.Empty<string>());
			BoardLayout.WireHandlers(this);
			this.dataGridView1.DataError += this.AdatHiba;
			this.dataGridView1.Enabled = false;
		}
	}
}
