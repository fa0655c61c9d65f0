/*
 * A settings form whose handlers copy each control's state into Module1 fields, or call Module1
 * methods, as soon as the control changes, so the form itself keeps no settings of its own. Three
 * checkboxes each disable a matching text box when checked, and checkBox4 enables the grid, whose
 * enabled state then sets the grid's colours. A user's close only hides the form, so it can be
 * reopened with its controls as they were left.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Resources;

namespace TELVATIX
{
	public partial class UC3005LPT : System.Windows.Forms.Form
	{
		
		private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
		{
				Module1.Klikk5LPT();
		}
		private void UC3005LPT_Load(object sender, System.EventArgs e)
		{
			
			
		}
		
		private void UC3005LPT_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Cancelling a user's close keeps the form alive so it can be shown again; it is only
			// hidden, and its control state persists. Other closes (application exit, shutdown) go on.
			if (e.CloseReason == CloseReason.UserClosing){
				e.Cancel = true ;
				this.Visible = false;
			}
				
		}
		
		void button1_Click(object sender, System.EventArgs e)
		{
			// Hides rather than closes, matching the FormClosing handler, so the control state
			// survives.
			this.Visible = false;
		}
		void WindowsAlwaysOnTop_CheckedChanged(object sender, System.EventArgs e)
		{
			 

			TopMost = WindowsAlwaysOnTop.Checked;
			// The same flag is also stored in Module1.WinAlwOnTop, alongside this form's own
			// TopMost setting.
			Module1.WinAlwOnTop = WindowsAlwaysOnTop.Checked;
		}
		void pictureBox9_Click(object sender, System.EventArgs e)
		{
			
		}
		
		void checkBox1_CheckedChanged(object sender, System.EventArgs e)
		{
			Module1.SROIn = checkBox1.Checked;
			// While SROIn is on, textBox2 is disabled, so its value can't be edited.
			textBox2.Enabled = !checkBox1.Checked;
		}
		
		
		void checkBox2_CheckedChanged(object sender, System.EventArgs e)
		{
			Module1.FROIn = checkBox2.Checked;
			textBox3.Enabled = !checkBox2.Checked;
		}
		
		void checkBox3_CheckedChanged(object sender, System.EventArgs e)
		{
			Module1.SpindleAnalogOut = checkBox3.Checked;
			textBox4.Enabled = !checkBox3.Checked;
		}
		
		void comboBox2_SelectedIndexChanged(object sender, System.EventArgs e)
		{
				// The raw position is stored, so the item order in comboBox2 must match what
				// Module1 expects; it is -1 if the selection is cleared.
				Module1.UnitAnIn1 = comboBox2.SelectedIndex;

			
		}

		void comboBox3_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			Module1.UnitAnIn2 = comboBox3.SelectedIndex;
		}
		
		void comboBox4_SelectedIndexChanged(object sender, System.EventArgs e)
		{
				Module1.UnitAnOut1 = comboBox4.SelectedIndex;

		}
		
		void comboBox5_SelectedIndexChanged(object sender, System.EventArgs e)
		{
				Module1.UnitAnOut2 = comboBox5.SelectedIndex;

		}
		void textBox2_TextChanged(object sender, System.EventArgs e)
		{
            // TextChanged fires on every keystroke. The first argument differs per box (textBox2
            // 0, textBox3 1, textBox4 4, textBox5 5), and the second is always 1.
            Module1.OemDroChange(0, 1);
		}
		
		void textBox1_TextChanged(object sender, System.EventArgs e)
		{
			Module1.IndexChange1();
		}
		
		void textBox3_TextChanged(object sender, System.EventArgs e)
		{
            Module1.OemDroChange(1, 1);
		}
		
		void textBox4_TextChanged(object sender, System.EventArgs e)
		{
            Module1.OemDroChange(4, 1);
		}
		
		void textBox5_TextChanged(object sender, System.EventArgs e)
		{
            Module1.OemDroChange(5, 1);
		}
		
		
		void checkBox4_CheckedChanged(object sender, System.EventArgs e)
		{
			Module1.IPFE = checkBox4.Checked;
			// Changing Enabled raises dataGridView1_EnabledChanged, which restyles the grid.
			dataGridView1.Enabled = checkBox4.Checked;
		}
		
		void AdatHiba(object sender, System.Windows.Forms.DataGridViewDataErrorEventArgs e)
		{
			// Column 4 holds the list column. A value missing from its items is replaced with
			// "None". Errors in other columns are dropped without a message, because this handler
			// is attached.
			if (e.ColumnIndex == 4){
				dataGridView1.Rows[e.RowIndex].Cells[4].Value = "None";
			}
		}
		
		
		void dataGridView1_CellMouseClick(object sender, System.Windows.Forms.DataGridViewCellMouseEventArgs e)
		{
			// A header click, or one after the grid was disabled, leaves no current cell.
			if (dataGridView1.CurrentCell != null && dataGridView1.CurrentCell.ColumnIndex == 3){
				// The click writes nothing to Module1. The cell shows Bekapcs when CheckNegate
				// returns true for the row, and Kikapcs when it returns false.
				if (Module1.CheckNegate(dataGridView1.CurrentCell.RowIndex)){
					dataGridView1.Rows[dataGridView1.CurrentCell.RowIndex].Cells[3].Value = Bekapcs;
				}else{
					dataGridView1.Rows[dataGridView1.CurrentCell.RowIndex].Cells[3].Value = Kikapcs;
				}
			}
		}
		
		void dataGridView1_CellEndEdit(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
		{
			if (e.ColumnIndex == 4 && e.RowIndex != -1){
				// IndexOf gives the chosen value's position in Oszlop5's items, or -1 if the value
				// isn't there. The RowIndex check skips the header row.
				Module1.CellFunctionChange(e.RowIndex , Oszlop5.Items.IndexOf(dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value));
			}
		}
		void dataGridView1_EnabledChanged(object sender, System.EventArgs e)
		{
			if (dataGridView1.Enabled){
				dataGridView1.DefaultCellStyle.BackColor = System.Drawing.SystemColors.Window;
				dataGridView1.DefaultCellStyle.ForeColor = System.Drawing.SystemColors.ControlText;
				dataGridView1.ColumnHeadersDefaultCellStyle.BackColor = System.Drawing.SystemColors.Control;
				dataGridView1.ColumnHeadersDefaultCellStyle.ForeColor = System.Drawing.SystemColors.ControlText;
				// The header colours set here only take effect while visual styles are off.
				dataGridView1.EnableHeadersVisualStyles = true;
			}else{
				dataGridView1.DefaultCellStyle.BackColor = System.Drawing.SystemColors.Control;
				dataGridView1.DefaultCellStyle.ForeColor = System.Drawing.SystemColors.GrayText;
				dataGridView1.ColumnHeadersDefaultCellStyle.BackColor = System.Drawing.SystemColors.Control;
				dataGridView1.ColumnHeadersDefaultCellStyle.ForeColor = System.Drawing.SystemColors.GrayText;
				dataGridView1.EnableHeadersVisualStyles = false;
				// Clearing the current cell removes the selection highlight, and CellMouseClick
				// then finds no current cell.
				dataGridView1.CurrentCell = null;
			}
		}
		
		
		void checkBox5_CheckedChanged(object sender, System.EventArgs e)
		{
			Module1.DereferenceAxisOnEstop = checkBox5.Checked;
		}
		/// <summary>
		/// With true, ReleaseComponents runs first and the base dispose always follows, even if it throws.
		/// </summary>
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
					ReleaseComponents();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}
	}
}
