/*
 * Holds program-wide static references to the demo config, two dialogs and a CNC object, all
 * starting as null.
 */
using System.Windows.Forms;


namespace TELVATIX
{
	public class MG
	{
		public static XYZDemoConfig xyzDemoConfig = null;
		public static XYZDemoDialog xyzDemoDialog = null;
		public static PlugInControlDialog plugInControlDialog = null;		
		public static CNC cnc = null;

	}
}
