/*
 * Part of XYZDemoConfig that holds four public boolean flags, named as they stand.
 */
using System.Windows.Forms;

namespace TELVATIX
{
    public partial class XYZDemoConfig
    {
        public bool enableDlg, enableX, enableY, enableZ;
    }
}
