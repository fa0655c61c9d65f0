/*
 * A Windows Forms dialog that declares a large set of display controls spread across tab pages.
 * These include picture boxes numbered Out1 to Out41 and Inp1 to Inp54, status lamp picture boxes,
 * many labels, combo boxes, text boxes, check boxes, a progress bar and a data grid. Most display
 * controls are public, so code holding the dialog can update images, text and selections directly.
 * The constructor builds the controls through InitializeComponent and disposes the half-built form
 * if that throws. DisposeComponents releases the shared components container.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TELVATIX
{
	public partial class XYZDemoDialog : Form
	{
		/// <summary>
		/// These four bitmaps start out null, and this class never assigns them, so code holding
		/// the dialog has to fill them in before anything uses them.
		/// </summary>
		public Bitmap Bekapcs;

		public Bitmap Kikapcs;

		public Bitmap InpOn;

		public Bitmap InpOff;

		/// <summary>
		/// Container for components owned by the form. It may be null, which is why
		/// DisposeComponents checks it before disposing.
		/// </summary>
		private IContainer components;

		private StatusStrip statusStrip1;

		/// <summary>
		/// Public status-bar label, so text on the status strip can be written from outside the
		/// dialog.
		/// </summary>
		public ToolStripStatusLabel UC300Status;

		/// <summary>
		/// Public so outside code can read or change which tab page is selected.
		/// </summary>
		public TabControl tabControl1;

		private TabPage tabPage1;

		private Label label75;

		private Label label76;

		/// <summary>
		/// The Out picture boxes are public so their images can be swapped by code outside this
		/// class.
		/// </summary>
		public PictureBox Out40;

		public PictureBox Out39;

		public PictureBox Out38;

		private Label label77;

		public PictureBox Out37;

		private Label label78;

		public PictureBox Out36;

		private Label label79;

		public PictureBox Out35;

		private Label label80;

		public PictureBox Out34;

		private Label label81;

		public PictureBox Out33;

		public Label label82;

		public PictureBox Out32;

		public Label label83;

		private Label label65;

		public PictureBox Out41;

		private Label label64;

		public PictureBox Out31;

		private Label label53;

		private Label label54;

		private Label label57;

		private Label label58;

		private Label label59;

		private Label label60;

		private Label label61;

		private Label label62;

		private Label label63;

		private Label label52;

		public PictureBox Out30;

		public PictureBox Out29;

		public PictureBox Out28;

		public PictureBox Out27;

		public PictureBox Out26;

		public PictureBox Out25;

		public PictureBox Out24;

		public PictureBox Out23;

		public PictureBox Out22;

		public PictureBox Out21;

		private Label label40;

		private Label label41;

		public PictureBox Out20;

		public PictureBox Out19;

		public PictureBox Out18;

		private Label label39;

		private Label label42;

		public PictureBox Out17;

		private Label label30;

		public PictureBox Out16;

		private Label label29;

		public PictureBox Out15;

		private Label label28;

		public PictureBox Out14;

		private Label label27;

		public PictureBox Out13;

		private Label label26;

		public PictureBox Out12;

		private Label label25;

		public PictureBox Out11;

		private Label label23;

		public PictureBox Out10;

		private Label label22;

		public PictureBox Out9;

		private Label label20;

		private Label label19;

		private Label label8;

		private Label label7;

		private Label label6;

		private Label label5;

		private Label label2;

		private Label label1;

		public PictureBox Out8;

		public PictureBox Out7;

		public PictureBox Out6;

		public PictureBox Out5;

		public PictureBox Out4;

		public PictureBox Out3;

		public PictureBox Out2;

		public PictureBox Out1;

		private TabPage tabPage2;

		/// <summary>
		/// The Inp picture boxes are public for the same reason as the Out boxes, with their labels
		/// kept private.
		/// </summary>
		public PictureBox Inp52;

		private Label label74;

		private Label label125;

		public PictureBox Inp51;

		private Label label126;

		private Label label127;

		private Label label128;

		private Label label129;

		private Label label130;

		private Label label131;

		private Label label132;

		private Label label133;

		private Label label134;

		public PictureBox Inp50;

		public PictureBox Inp49;

		public PictureBox Inp48;

		public PictureBox Inp47;

		public PictureBox Inp46;

		public PictureBox Inp45;

		public PictureBox Inp44;

		public PictureBox Inp43;

		public PictureBox Inp42;

		public Label label84;

		public Label label85;

		public PictureBox Inp40;

		public PictureBox Inp39;

		public PictureBox Inp38;

		public Label label86;

		public PictureBox Inp37;

		private Label label87;

		public PictureBox Inp36;

		private Label label88;

		public PictureBox Inp35;

		private Label label89;

		public PictureBox Inp34;

		private Label label90;

		public PictureBox Inp33;

		private Label label91;

		public PictureBox Inp32;

		private Label label92;

		private Label label93;

		public PictureBox Inp41;

		private Label label94;

		public PictureBox Inp31;

		private Label label95;

		private Label label96;

		private Label label97;

		private Label label98;

		private Label label99;

		private Label label100;

		private Label label101;

		private Label label102;

		private Label label103;

		private Label label104;

		public PictureBox Inp30;

		public PictureBox Inp29;

		public PictureBox Inp28;

		public PictureBox Inp27;

		public PictureBox Inp26;

		public PictureBox Inp25;

		public PictureBox Inp24;

		public PictureBox Inp23;

		public PictureBox Inp22;

		public PictureBox Inp21;

		private Label label105;

		private Label label106;

		public PictureBox Inp20;

		public PictureBox Inp19;

		public PictureBox Inp18;

		private Label label107;

		private Label label108;

		public PictureBox Inp17;

		private Label label109;

		public PictureBox Inp16;

		private Label label110;

		public PictureBox Inp15;

		private Label label111;

		public PictureBox Inp14;

		private Label label112;

		public PictureBox Inp13;

		private Label label113;

		public PictureBox Inp12;

		private Label label114;

		public PictureBox Inp11;

		private Label label115;

		public PictureBox Inp10;

		private Label label116;

		public PictureBox Inp9;

		private Label label117;

		private Label label118;

		private Label label119;

		private Label label120;

		private Label label121;

		private Label label122;

		private Label label123;

		private Label label124;

		public PictureBox Inp8;

		public PictureBox Inp7;

		public PictureBox Inp6;

		public PictureBox Inp5;

		public PictureBox Inp4;

		public PictureBox Inp3;

		public PictureBox Inp2;

		public PictureBox Inp1;

		private TabPage tabPage3;

		private Label label56;

		/// <summary>
		/// Lamp picture boxes on this tab are public, while most of the labels beside them are
		/// private and only describe them.
		/// </summary>
		public PictureBox ProbeLampa;

		private Label label55;

		public PictureBox BacklashLampa;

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
		/// Public so progress can be reported into the dialog from elsewhere.
		/// </summary>
		public ProgressBar progressBar1;

		public Label label12;

		public Label label11;

		public Label label10;

		public Label label9;

		public Label label4;

		public Label label3;

		private TabPage tabPage4;

		public Label label136;

		public Label label137;

		public Label label138;

		public Label label139;

		private Label label140;

		private Label label141;

		private Label label142;

		private Label label143;

		public Label label135;

		public Label label71;

		public Label label70;

		public Label label69;

		private Label label68;

		private Label label67;

		private Label label66;

		public Label label38;

		private TabPage tabPage5;

		public TextBox textBox1;

		public Label label32;

		private Label label51;

		public ComboBox comboBox1;

		/// <summary>
		/// Public check box whose Checked state outside code can read.
		/// </summary>
		public CheckBox WindowsAlwaysOnTop;

		private Button button1;

		public Label label144;

		public Label label145;

		public Label label146;

		public Label label147;

		public Label label148;

		public Label label149;

		public Label label150;

		public Label label151;

		private Label label73;

		private Label label72;

		public PictureBox Inp54;

		public PictureBox Inp53;

		public CheckBox checkBox3;

		public CheckBox checkBox2;

		public CheckBox checkBox1;

		public ComboBox comboBox5;

		public ComboBox comboBox4;

		public ComboBox comboBox3;

		public ComboBox comboBox2;

		public ComboBox comboBox9;

		public ComboBox comboBox8;

		public ComboBox comboBox7;

		public ComboBox comboBox6;

		public TextBox textBox2;

		public TextBox textBox6;

		public TextBox textBox5;

		public TextBox textBox4;

		public TextBox textBox3;

		public TextBox textBox9;

		public TextBox textBox8;

		public TextBox textBox7;

		/// <summary>
		/// Private, so tooltips are set up only inside the form's own initialisation.
		/// </summary>
		private ToolTip toolTip1;

		public CheckBox checkBox5;

		private TabPage tabPage6;

		public CheckBox checkBox4;

		/// <summary>
		/// The grid is public, and the form declares two sets of columns: the Oszlop1 to Oszlop5
		/// fields and the dataGridView-prefixed fields.
		/// </summary>
		public DataGridView dataGridView1;

		private DataGridViewTextBoxColumn Oszlop1;

		private DataGridViewTextBoxColumn Oszlop2;

		private DataGridViewImageColumn Oszlop3;

		private DataGridViewImageColumn Oszlop4;

		/// <summary>
		/// The combo-box columns are public so their item lists can be filled from outside, while
		/// the text and image columns stay private.
		/// </summary>
		public DataGridViewComboBoxColumn Oszlop5;

		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;

		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;

		private DataGridViewImageColumn dataGridViewImageColumn1;

		private DataGridViewImageColumn dataGridViewImageColumn2;

		public DataGridViewComboBoxColumn dataGridViewComboBoxColumn1;

		/// <summary>
		/// Builds the dialog. If InitializeComponent throws partway, the controls already created
		/// are released before the exception reaches the caller.
		/// </summary>
		public XYZDemoDialog()
		{
			// Set only after InitializeComponent returns, so the finally block can tell a
			// completed build from a failed one.
			bool built = false;
			try
			{
				this.InitializeComponent();
				built = true;
			}
			finally
			{
				// With no catch, the exception still propagates; this branch only frees the partly
				// built form so it does not hold window resources until finalisation.
				if (!built)
				{
					// Calls the base Form's Dispose(bool) directly, so any Dispose override in
					// this class is bypassed on the failure path.
					base.Dispose(true);
				}
			}
		}

		/// <summary>
		/// Disposes everything registered in the components container. It does not null the field
		/// afterwards, so a second call reaches the same container again.
		/// </summary>
		private void DisposeComponents()
		{
			// Skips disposal when no container was ever created, which avoids a
			// NullReferenceException.
			if (this.components != null)
			{
				this.components.Dispose();
			}
		}

	}
}
