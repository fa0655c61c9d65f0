/*
 * Declares static fields shared program-wide for an XYZDemoConfig and an XYZDemoDialog.
 */
using System.Windows.Forms;

namespace TELVATIX
{
    public partial class MG
    {
        public static XYZDemoConfig xyzDemoConfig;
        public static XYZDemoDialog xyzDemoDialog;
    }
}
