/*
 * Declares a Windows Forms window whose tab pages hold many picture boxes, labels, text boxes,
 * combo boxes, check boxes, a progress bar, a status strip and a data grid. The L-prefixed input
 * and output picture boxes, the named lamp boxes and the settings controls are public fields, so
 * any code holding an MK44 instance can change their images, texts and values directly, while
 * caption labels and tab pages stay private. The constructor runs InitializeComponent and, if that
 * throws, disposes the partly built form before rethrowing. ReleaseComponents disposes the
 * component container when one exists.
 */
using System;
using System.Drawing;
using System.Windows.Forms;


namespace TELVATIX
{

  public partial class MK44 : Form
  {
    /// <summary>
    /// Four public Bitmap fields; as plain fields rather than properties, any code with the form
    /// instance can read or replace them directly.
    /// </summary>
    public Bitmap Bekapcs;
    public Bitmap Kikapcs;
    public Bitmap InpOn;
    public Bitmap InpOff;
    /// <summary>
    /// Public, so callers can switch or inspect the selected tab; the TabPage fields themselves are
    /// private.
    /// </summary>
    public TabControl tabControl1;
    private TabPage tabPage1;
    /// <summary>
    /// Picture boxes named by an L1 to L5 prefix plus Out or Inp and a number, interleaved with
    /// private labels; each is public so outside code can set its image.
    /// </summary>
    public PictureBox L1Out17;
    private Label label63;
    public PictureBox L1Out9;
    private Label label64;
    public PictureBox L1Out14;
    private Label label73;
    public PictureBox L1Out16;
    private Label label74;
    public PictureBox L1Out8;
    private Label label59;
    public PictureBox L1Out5;
    private Label label60;
    public PictureBox L1Out6;
    private Label label61;
    public PictureBox L1Out7;
    private Label label62;
    public PictureBox L5Out28;
    private Label label52;
    public PictureBox L5Out25;
    private Label label54;
    public PictureBox L5Out26;
    private Label label57;
    public PictureBox L5Out27;
    private Label label58;
    public PictureBox L5Out8;
    private Label label30;
    private Label label39;
    public PictureBox L5Out5;
    private Label label40;
    public PictureBox L5Out6;
    private Label label41;
    public PictureBox L5Out7;
    private Label label42;
    public PictureBox L3Out17;
    private Label label25;
    private Label label26;
    public PictureBox L3Out1;
    private Label label27;
    public PictureBox L3Out14;
    private Label label28;
    public PictureBox L3Out16;
    private Label label29;
    public PictureBox L1Out4;
    private Label label7;
    private Label label8;
    public PictureBox L1Out1;
    private Label label19;
    public PictureBox L1Out2;
    private Label label20;
    public PictureBox L1Out3;
    private Label label23;
    public PictureBox L2Out17;
    private Label label6;
    private Label label22;
    public PictureBox L2Out1;
    private Label label1;
    public PictureBox L2Out14;
    private Label label2;
    public PictureBox L2Out16;
    private Label label5;
    private TabPage tabPage2;
    private Label label127;
    private Label label128;
    private Label label130;
    private Label label131;
    private Label label132;
    private Label label133;
    private Label label134;
    private Label label144;
    private Label label145;
    private Label label84;
    private Label label85;
    private Label label86;
    private Label label87;
    private Label label89;
    private Label label90;
    private Label label99;
    private Label label101;
    private Label label102;
    private Label label103;
    private Label label104;
    private Label label106;
    /// <summary>
    /// The input picture boxes on the second tab follow the same naming and are public for the same
    /// reason as the Out boxes above.
    /// </summary>
    public PictureBox L4Inp33;
    public PictureBox L4Inp32;
    public PictureBox L4Inp31;
    public PictureBox L4Inp30;
    public PictureBox L4Inp29;
    public PictureBox L2Inp15;
    public PictureBox L4Inp16;
    private Label label124;
    public PictureBox L2Inp13;
    private Label label125;
    public PictureBox L4Inp15;
    public PictureBox L4Inp12;
    public PictureBox L4Inp13;
    public PictureBox L4Inp14;
    public PictureBox L4Inp11;
    public PictureBox L3Inp6;
    private Label label88;
    public PictureBox L4Inp9;
    public PictureBox L4Inp10;
    public PictureBox L2Inp12;
    private Label label91;
    public PictureBox L2Inp9;
    private Label label92;
    public PictureBox L2Inp10;
    private Label label93;
    public PictureBox L2Inp11;
    private Label label94;
    public PictureBox L2Inp8;
    private Label label95;
    public PictureBox L2Inp6;
    private Label label96;
    public PictureBox L1Inp15;
    private Label label97;
    public PictureBox L2Inp7;
    private Label label98;
    public PictureBox L4Inp28;
    public PictureBox L4Inp25;
    public PictureBox L4Inp26;
    public PictureBox L4Inp27;
    public PictureBox L4Inp8;
    private Label label105;
    public PictureBox L4Inp5;
    public PictureBox L4Inp6;
    public PictureBox L4Inp7;
    public PictureBox L3Inp5;
    private Label label109;
    private Label label110;
    public PictureBox L3Inp2;
    private Label label111;
    public PictureBox L3Inp3;
    private Label label112;
    public PictureBox L3Inp4;
    private Label label113;
    public PictureBox L2Inp5;
    private Label label114;
    private Label label115;
    public PictureBox L2Inp2;
    private Label label116;
    public PictureBox L2Inp3;
    private Label label117;
    public PictureBox L2Inp4;
    private Label label118;
    public PictureBox L1Inp13;
    private Label label119;
    private Label label120;
    public PictureBox L1Inp10;
    private Label label121;
    public PictureBox L1Inp11;
    private Label label122;
    public PictureBox L1Inp12;
    private Label label123;
    private TabPage tabPage3;
    private Label label56;
    /// <summary>
    /// Named lamp picture boxes, public so code outside the form can update each one's image
    /// independently.
    /// </summary>
    public PictureBox ProbeLampa;
    private Label label55;
    public PictureBox BacklashLampa;
    /// <summary>
    /// Some labels on this tab are public and others private; only the public ones can have their
    /// Text changed from outside the form.
    /// </summary>
    public Label label37;
    public Label label35;
    private Label label34;
    private Label label33;
    private Label label50;
    private Label label49;
    private Label label48;
    private Label label47;
    private Label label46;
    private Label label45;
    private Label label44;
    private Label label43;
    public PictureBox HardlimitLampa;
    public PictureBox SoftlimitLampa;
    public PictureBox EstopLampa;
    public PictureBox HomeLampa;
    public PictureBox DwellLampa;
    public PictureBox JogLampa;
    public PictureBox RunLampa;
    public PictureBox IdleLampa;
    public Label label36;
    private Label label31;
    private Label label24;
    public Label label21;
    private Label label18;
    private Label label17;
    private Label label16;
    private Label label15;
    private Label label14;
    public Label label13;
    /// <summary>
    /// Public, so outside code can set its Value within the bar's Minimum to Maximum range.
    /// </summary>
    public ProgressBar progressBar1;
    public Label label12;
    public Label label11;
    public Label label10;
    public Label label9;
    public Label label4;
    public Label label3;
    private TabPage tabPage4;
    /// <summary>
    /// Settings controls on the fourth tab are public, letting outside code read the entered text,
    /// selected combo items and check states.
    /// </summary>
    public TextBox textBox5;
    public TextBox textBox4;
    public TextBox textBox3;
    public TextBox textBox2;
    public ComboBox comboBox5;
    public ComboBox comboBox4;
    public ComboBox comboBox3;
    public ComboBox comboBox2;
    public CheckBox checkBox3;
    public CheckBox checkBox2;
    public CheckBox checkBox1;
    public Label label138;
    public Label label139;
    private Label label142;
    private Label label143;
    public Label label70;
    public Label label69;
    private Label label66;
    private Label label38;
    private TabPage tabPage5;
    public TextBox textBox1;
    public Label label32;
    private Label label51;
    public ComboBox comboBox1;
    /// <summary>
    /// Public check box; code holding the form can read its Checked state directly.
    /// </summary>
    public CheckBox WindowsAlwaysOnTop;
    private Button button1;
    private StatusStrip statusStrip1;
    /// <summary>
    /// Public status strip label, so text can be written to the strip from code outside the form.
    /// </summary>
    public ToolStripStatusLabel UC300Status;
    public PictureBox L5Out33;
    private Label label140;
    public PictureBox L5Out32;
    private Label label147;
    public PictureBox L5Out29;
    private Label label148;
    public PictureBox L5Out30;
    private Label label149;
    public PictureBox L5Out31;
    private Label label150;
    public PictureBox L5Out16;
    private Label label53;
    public PictureBox L5Out13;
    private Label label65;
    public PictureBox L5Out14;
    private Label label67;
    public PictureBox L5Out15;
    private Label label68;
    public PictureBox L5Out12;
    private Label label71;
    public PictureBox L5Out9;
    private Label label72;
    public PictureBox L5Out10;
    private Label label135;
    public PictureBox L5Out11;
    private Label label136;
    public PictureBox L3Inp15;
    private Label label137;
    public PictureBox L3Inp13;
    private Label label141;
    public PictureBox L3Inp12;
    private Label label146;
    public PictureBox L3Inp9;
    private Label label151;
    public PictureBox L3Inp10;
    private Label label152;
    public PictureBox L3Inp11;
    private Label label153;
    public PictureBox L3Inp8;
    private Label label154;
    public PictureBox L3Inp7;
    private Label label155;
    /// <summary>
    /// These picture boxes and the tool tip are private, so only the form's own code can reach
    /// them.
    /// </summary>
    private ToolTip toolTip1;
    private PictureBox pictureBox4;
    private PictureBox pictureBox3;
    private PictureBox pictureBox5;
    private PictureBox pictureBox1;
    private PictureBox pictureBox2;
    private TabPage tabPage6;
    /// <summary>
    /// The grid has two text columns, two image columns and one combo box column; only the combo
    /// column, Oszlop5, is public, so outside code can fill its item list.
    /// </summary>
    public DataGridView dataGridView1;
    private DataGridViewTextBoxColumn Oszlop1;
    private DataGridViewTextBoxColumn Oszlop2;
    private DataGridViewImageColumn Oszlop3;
    private DataGridViewImageColumn Oszlop4;
    public DataGridViewComboBoxColumn Oszlop5;
    public CheckBox checkBox4;
    /// <summary>
    /// Container for designer components; it stays null until something assigns it, which is why
    /// ReleaseComponents checks for null.
    /// </summary>
    private System.ComponentModel.IContainer components;

    /// <summary>
    /// Creates the form by running InitializeComponent inside a guard that disposes the form when
    /// initialization fails.
    /// </summary>
    public MK44()
    {
      // If any control creation fails partway, controls and handles already made would otherwise
      // stay alive until finalization.
      try
      {
        this.InitializeComponent();
      }
      catch (Exception)
      {
        // Disposing with true releases the Form's managed resources, including whatever
        // InitializeComponent managed to create before the exception.
        base.Dispose(true);
        // A bare throw rethrows the same exception with its original stack trace, so the caller
        // still sees why construction failed.
        throw;
      }
    }

    /// <summary>
    /// Disposes the component container, which in turn disposes every component added to it.
    /// </summary>
    private void ReleaseComponents()
    {
      // Without this check, calling the method while the field is still null would raise a
      // NullReferenceException.
      if (this.components == null)
        return;
      // Only the container is disposed here; the form itself and its controls are left as they
      // are.
      this.components.Dispose();
    }
  }
}
