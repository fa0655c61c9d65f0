using System.Linq;

namespace TELVATIX
{
	/// <summary>
	/// Part 002's layout of the MK44 board's window; the handlers MK44.Handlers.cs defines are wired by name.
	/// </summary>
	public partial class MK44
	{
		private void InitializeComponent()
		{
			BoardLayout.Build(this, 4, Enumerable.Empty<string>());
			BoardLayout.WireHandlers(this);
			this.dataGridView1.Enabled = false;
		}
	}
}
