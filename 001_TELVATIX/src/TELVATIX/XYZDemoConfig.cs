using System.Windows.Forms;

namespace TELVATIX
{
	/// <summary>
	/// Which plug-in axes and which secondary dialog are switched on.
	/// </summary>
	public class XYZDemoConfig
	{
		public bool enableDlg; // true if the plugin's secondary dlg is specified to be used
		public bool enableX; // true if the plugin's X-Axis support is enabled
		public bool enableY; // ditto for Y-Axis support
		public bool enableZ; // ditto for Z-Axis support

		public XYZDemoConfig()
		{
		}
	}
}
