using System.Windows.Forms;

namespace TELVATIX
{
	/// <summary>
	/// The plug-in's control dialog slot in MG; this part opens no such window of its own.
	/// </summary>
	public class PlugInControlDialog : Form
	{
	}
}
