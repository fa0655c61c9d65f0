namespace TELVATIX
{
    using System.Drawing;
    using System.Windows.Forms;

    public partial class UC3005LPT : Form
    {
        public System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.TabPage tabPage3;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label56;
        public System.Windows.Forms.PictureBox ProbeLampa;
        private System.Windows.Forms.Label label55;
        public System.Windows.Forms.PictureBox BacklashLampa;
        public System.Windows.Forms.Label label37;
        public System.Windows.Forms.Label label35;
        private System.Windows.Forms.Label label34;
        private System.Windows.Forms.Label label33;
        private System.Windows.Forms.Label label52;
        private System.Windows.Forms.Label label53;
        private System.Windows.Forms.Label label54;
        private System.Windows.Forms.Label label57;
        private System.Windows.Forms.Label label58;
        private System.Windows.Forms.Label label50;
        private System.Windows.Forms.Label label49;
        private System.Windows.Forms.Label label48;
        private System.Windows.Forms.Label label47;
        private System.Windows.Forms.Label label46;
        private System.Windows.Forms.Label label45;
        private System.Windows.Forms.Label label44;
        private System.Windows.Forms.Label label43;
        public System.Windows.Forms.PictureBox HardlimitLampa;
        public System.Windows.Forms.PictureBox SoftlimitLampa;
        public System.Windows.Forms.PictureBox EstopLampa;
        public System.Windows.Forms.PictureBox HomeLampa;
        public System.Windows.Forms.PictureBox DwellLampa;
        public System.Windows.Forms.PictureBox JogLampa;
        public System.Windows.Forms.PictureBox RunLampa;
        public System.Windows.Forms.PictureBox IdleLampa;
        public System.Windows.Forms.Label label36;
        private System.Windows.Forms.Label label31;
        private System.Windows.Forms.Label label30;
        private System.Windows.Forms.Label label25;
        private System.Windows.Forms.Label label26;
        private System.Windows.Forms.Label label27;
        private System.Windows.Forms.Label label28;
        private System.Windows.Forms.Label label29;
        private System.Windows.Forms.Label label24;
        public System.Windows.Forms.Label label21;
        private System.Windows.Forms.Label label39;
        private System.Windows.Forms.Label label40;
        private System.Windows.Forms.Label label41;
        private System.Windows.Forms.Label label42;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label19;
        private System.Windows.Forms.Label label20;
        private System.Windows.Forms.Label label23;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.Label label14;
        public System.Windows.Forms.Label label13;
        public System.Windows.Forms.ProgressBar progressBar1;
        public System.Windows.Forms.Label label12;
        public System.Windows.Forms.Label label11;
        public System.Windows.Forms.Label label10;
        public System.Windows.Forms.Label label9;
        public System.Windows.Forms.Label label4;
        public System.Windows.Forms.Label label3;
        private System.Windows.Forms.TabPage tabPage4;
        public System.Windows.Forms.Label label138;
        public System.Windows.Forms.Label label139;
        private System.Windows.Forms.Label label142;
        private System.Windows.Forms.Label label143;
        public System.Windows.Forms.Label label70;
        public System.Windows.Forms.Label label69;
        private System.Windows.Forms.Label label66;
        private System.Windows.Forms.Label label38;
        private System.Windows.Forms.TabPage tabPage5;
        private System.Windows.Forms.TabPage tabPage6;
        public System.Windows.Forms.TextBox textBox1;
        public System.Windows.Forms.Label label32;
        private System.Windows.Forms.Label label51;
        public System.Windows.Forms.ComboBox comboBox1;
        private System.Windows.Forms.StatusStrip statusStrip1;
        public System.Windows.Forms.ToolStripStatusLabel UC300Status;
        public System.Windows.Forms.CheckBox WindowsAlwaysOnTop;
        private System.Windows.Forms.Button button1;
        public System.Windows.Forms.PictureBox L1Out17;
        public System.Windows.Forms.PictureBox L1Out1;
        public System.Windows.Forms.PictureBox L1Out14;
        public System.Windows.Forms.PictureBox L1Out16;
        public System.Windows.Forms.PictureBox L5Out17;
        public System.Windows.Forms.PictureBox L5Out1;
        public System.Windows.Forms.PictureBox L5Out14;
        public System.Windows.Forms.PictureBox L5Out16;
        public System.Windows.Forms.PictureBox L4Out17;
        public System.Windows.Forms.PictureBox L4Out1;
        public System.Windows.Forms.PictureBox L4Out14;
        public System.Windows.Forms.PictureBox L4Out16;
        public System.Windows.Forms.PictureBox L3Out4;
        public System.Windows.Forms.PictureBox L3Out1;
        public System.Windows.Forms.PictureBox L3Out2;
        public System.Windows.Forms.PictureBox L3Out3;
        public System.Windows.Forms.PictureBox L2Out4;
        public System.Windows.Forms.PictureBox L2Out1;
        public System.Windows.Forms.PictureBox L2Out2;
        public System.Windows.Forms.PictureBox L2Out3;
        public System.Windows.Forms.PictureBox L3Out17;
        private System.Windows.Forms.Label label75;
        public System.Windows.Forms.PictureBox L3Out9;
        private System.Windows.Forms.Label label76;
        public System.Windows.Forms.PictureBox L3Out14;
        private System.Windows.Forms.Label label77;
        public System.Windows.Forms.PictureBox L3Out16;
        private System.Windows.Forms.Label label78;
        public System.Windows.Forms.PictureBox L3Out8;
        private System.Windows.Forms.Label label79;
        public System.Windows.Forms.PictureBox L3Out5;
        private System.Windows.Forms.Label label80;
        public System.Windows.Forms.PictureBox L3Out6;
        private System.Windows.Forms.Label label81;
        public System.Windows.Forms.PictureBox L3Out7;
        private System.Windows.Forms.Label label82;
        public System.Windows.Forms.PictureBox L2Out17;
        private System.Windows.Forms.Label label63;
        public System.Windows.Forms.PictureBox L2Out9;
        private System.Windows.Forms.Label label64;
        public System.Windows.Forms.PictureBox L2Out14;
        private System.Windows.Forms.Label label73;
        public System.Windows.Forms.PictureBox L2Out16;
        private System.Windows.Forms.Label label74;
        public System.Windows.Forms.PictureBox L2Out8;
        private System.Windows.Forms.Label label59;
        public System.Windows.Forms.PictureBox L2Out5;
        private System.Windows.Forms.Label label60;
        public System.Windows.Forms.PictureBox L2Out6;
        private System.Windows.Forms.Label label61;
        public System.Windows.Forms.PictureBox L2Out7;
        private System.Windows.Forms.Label label62;
        public System.Windows.Forms.PictureBox L5Inp15;
        public System.Windows.Forms.PictureBox L5Inp13;
        public System.Windows.Forms.PictureBox L5Inp12;
        public System.Windows.Forms.PictureBox L5Inp11;
        public System.Windows.Forms.PictureBox L5Inp10;
        public System.Windows.Forms.PictureBox L5Inp9;
        public System.Windows.Forms.PictureBox L5Inp8;
        public System.Windows.Forms.PictureBox L5Inp7;
        public System.Windows.Forms.PictureBox L5Inp6;
        public System.Windows.Forms.PictureBox L4Inp15;
        public System.Windows.Forms.PictureBox L1Inp15;
        public System.Windows.Forms.PictureBox L4Inp13;
        private System.Windows.Forms.Label label124;
        public System.Windows.Forms.PictureBox L1Inp13;
        private System.Windows.Forms.Label label125;
        public System.Windows.Forms.PictureBox L4Inp12;
        public System.Windows.Forms.PictureBox L4Inp9;
        public System.Windows.Forms.PictureBox L4Inp10;
        public System.Windows.Forms.PictureBox L4Inp11;
        public System.Windows.Forms.PictureBox L4Inp8;
        public System.Windows.Forms.PictureBox L3Inp15;
        private System.Windows.Forms.Label label88;
        public System.Windows.Forms.PictureBox L4Inp6;
        public System.Windows.Forms.PictureBox L4Inp7;
        public System.Windows.Forms.PictureBox L1Inp12;
        private System.Windows.Forms.Label label91;
        public System.Windows.Forms.PictureBox L1Inp9;
        private System.Windows.Forms.Label label92;
        public System.Windows.Forms.PictureBox L1Inp10;
        private System.Windows.Forms.Label label93;
        public System.Windows.Forms.PictureBox L1Inp11;
        private System.Windows.Forms.Label label94;
        public System.Windows.Forms.PictureBox L1Inp8;
        private System.Windows.Forms.Label label95;
        public System.Windows.Forms.PictureBox L2Inp15;
        private System.Windows.Forms.Label label96;
        public System.Windows.Forms.PictureBox L1Inp6;
        private System.Windows.Forms.Label label97;
        public System.Windows.Forms.PictureBox L1Inp7;
        private System.Windows.Forms.Label label98;
        public System.Windows.Forms.PictureBox L5Inp5;
        private System.Windows.Forms.Label label100;
        public System.Windows.Forms.PictureBox L5Inp2;
        public System.Windows.Forms.PictureBox L5Inp3;
        public System.Windows.Forms.PictureBox L5Inp4;
        public System.Windows.Forms.PictureBox L4Inp5;
        private System.Windows.Forms.Label label105;
        public System.Windows.Forms.PictureBox L4Inp2;
        public System.Windows.Forms.PictureBox L4Inp3;
        public System.Windows.Forms.PictureBox L4Inp4;
        public System.Windows.Forms.PictureBox L3Inp13;
        private System.Windows.Forms.Label label109;
        private System.Windows.Forms.Label label110;
        public System.Windows.Forms.PictureBox L3Inp10;
        private System.Windows.Forms.Label label111;
        public System.Windows.Forms.PictureBox L3Inp11;
        private System.Windows.Forms.Label label112;
        public System.Windows.Forms.PictureBox L3Inp12;
        private System.Windows.Forms.Label label113;
        public System.Windows.Forms.PictureBox L2Inp13;
        private System.Windows.Forms.Label label114;
        private System.Windows.Forms.Label label115;
        public System.Windows.Forms.PictureBox L2Inp10;
        private System.Windows.Forms.Label label116;
        public System.Windows.Forms.PictureBox L2Inp11;
        private System.Windows.Forms.Label label117;
        public System.Windows.Forms.PictureBox L2Inp12;
        private System.Windows.Forms.Label label118;
        public System.Windows.Forms.PictureBox L1Inp5;
        private System.Windows.Forms.Label label119;
        private System.Windows.Forms.Label label120;
        public System.Windows.Forms.PictureBox L1Inp2;
        private System.Windows.Forms.Label label121;
        public System.Windows.Forms.PictureBox L1Inp3;
        private System.Windows.Forms.Label label122;
        public System.Windows.Forms.PictureBox L1Inp4;
        private System.Windows.Forms.Label label123;
        private System.Windows.Forms.Label label107;
        private System.Windows.Forms.Label label108;
        private System.Windows.Forms.Label label126;
        private System.Windows.Forms.Label label127;
        private System.Windows.Forms.Label label128;
        private System.Windows.Forms.Label label129;
        private System.Windows.Forms.Label label130;
        private System.Windows.Forms.Label label131;
        private System.Windows.Forms.Label label132;
        private System.Windows.Forms.Label label133;
        private System.Windows.Forms.Label label134;
        private System.Windows.Forms.Label label22;
        private System.Windows.Forms.Label label144;
        private System.Windows.Forms.Label label145;
        private System.Windows.Forms.Label label83;
        private System.Windows.Forms.Label label84;
        private System.Windows.Forms.Label label85;
        private System.Windows.Forms.Label label86;
        private System.Windows.Forms.Label label87;
        private System.Windows.Forms.Label label89;
        private System.Windows.Forms.Label label90;
        private System.Windows.Forms.Label label99;
        private System.Windows.Forms.Label label101;
        private System.Windows.Forms.Label label102;
        private System.Windows.Forms.Label label103;
        private System.Windows.Forms.Label label104;
        private System.Windows.Forms.Label label106;
        public System.Windows.Forms.CheckBox checkBox3;
        public System.Windows.Forms.CheckBox checkBox2;
        public System.Windows.Forms.CheckBox checkBox1;
        public System.Windows.Forms.ComboBox comboBox2;
        private System.Windows.Forms.ToolTip toolTip1;
        public System.Windows.Forms.TextBox textBox5;
        public System.Windows.Forms.TextBox textBox4;
        public System.Windows.Forms.TextBox textBox3;
        public System.Windows.Forms.TextBox textBox2;
        public System.Windows.Forms.ComboBox comboBox5;
        public System.Windows.Forms.ComboBox comboBox4;
        public System.Windows.Forms.ComboBox comboBox3;
        public System.Windows.Forms.CheckBox checkBox4;
        public System.Windows.Forms.DataGridView dataGridView1;
        private System.Windows.Forms.DataGridViewTextBoxColumn Oszlop1;
        private System.Windows.Forms.DataGridViewTextBoxColumn Oszlop2;
        private System.Windows.Forms.DataGridViewImageColumn Oszlop3;
        private System.Windows.Forms.DataGridViewImageColumn Oszlop4;
        public System.Windows.Forms.DataGridViewComboBoxColumn Oszlop5;
        public System.Windows.Forms.CheckBox checkBox5;
        private System.ComponentModel.IContainer components;

        public UC3005LPT()
        {
            bool built = false;
            try
            {
                this.InitializeComponent();
                built = true;
            }
            finally
            {
                if (!built)
                {
                    base.Dispose(true);
                }
            }
        }

        public Bitmap Bekapcs;

        public Bitmap Kikapcs;

        public Bitmap InpOn;

        public Bitmap InpOff;

        private void ReleaseComponents()
        {
            if (this.components != null)
            {
                this.components.Dispose();
            }
        }
    }
}
