namespace TELVATIX
{
	using System;
	using System.Drawing;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;
	using System.Windows.Forms;
	
	
	public partial class MK44 : Form
	{
		private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
		{
			Module1.KlikkMK44();
		}
		
		/// <summary>
		/// Cancelling a user's close keeps the form instance alive so it can be shown again; it is
		/// only hidden, never disposed by the user closing it. Other closes (application exit,
		/// shutdown) go on.
		/// </summary>
		private void MK44A_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (e.CloseReason == CloseReason.UserClosing)
			{
				e.Cancel = true;
				Visible = false;
			}
		}
		
		private void textBox2_TextChanged(object sender, EventArgs e)
		{
			Module1.OemDroChange(0, 3);
		}
		
		private void textBox3_TextChanged(object sender, EventArgs e)
		{
			Module1.OemDroChange(1, 3);
		}
		
		private void textBox4_TextChanged(object sender, EventArgs e)
		{
			Module1.OemDroChange(4, 3);
		}
		
		private void textBox5_TextChanged(object sender, EventArgs e)
		{
			Module1.OemDroChange(5, 3);
		}
		
		private void WindowsAlwaysOnTop_CheckedChanged(object sender, EventArgs e)
		{
			TopMost = WindowsAlwaysOnTop.Checked;
			Module1.WinAlwOnTop = WindowsAlwaysOnTop.Checked;
		}
		
		private void button1_Click(object sender, EventArgs e)
		{
			Visible = false;
		}
		
		private void textBox1_TextChanged(object sender, EventArgs e)
		{
			Module1.IndexChange3();
		}
		
		private void checkBox1_CheckedChanged(object sender, EventArgs e)
		{
			Module1.SROIn = checkBox1.Checked;
			// The text box is enabled only while the box is unchecked.
			textBox2.Enabled = !checkBox1.Checked;
		}
		
		private void checkBox2_CheckedChanged(object sender, EventArgs e)
		{
			Module1.FROIn = checkBox2.Checked;
			textBox3.Enabled = !checkBox2.Checked;
		}
		
		private void checkBox3_CheckedChanged(object sender, EventArgs e)
		{
			Module1.SpindleAnalogOut = checkBox3.Checked;
			textBox4.Enabled = !checkBox3.Checked;
		}
		
		private void comboBox2_SelectedIndexChanged(object sender, EventArgs e)
		{
			Module1.UnitAnIn1 = comboBox2.SelectedIndex;
		}
		
		private void comboBox3_SelectedIndexChanged(object sender, EventArgs e)
		{
			Module1.UnitAnIn2 = comboBox3.SelectedIndex;
		}
		
		private void comboBox4_SelectedIndexChanged(object sender, EventArgs e)
		{
			Module1.UnitAnOut1 = comboBox4.SelectedIndex;
		}
		
		private void comboBox5_SelectedIndexChanged(object sender, EventArgs e)
		{
			Module1.UnitAnOut2 = comboBox5.SelectedIndex;
		}
		
		private void dataGridView1_EnabledChanged(object sender, EventArgs e)
		{
            if (this.dataGridView1.Enabled)
            {
                this.dataGridView1.DefaultCellStyle.BackColor = SystemColors.Window;
                this.dataGridView1.DefaultCellStyle.ForeColor = SystemColors.ControlText;
                this.dataGridView1.ColumnHeadersDefaultCellStyle.BackColor = SystemColors.Control;
                this.dataGridView1.ColumnHeadersDefaultCellStyle.ForeColor = SystemColors.ControlText;
                this.dataGridView1.EnableHeadersVisualStyles = true;
            }
            else
            {
                this.dataGridView1.DefaultCellStyle.BackColor = SystemColors.Control;
                this.dataGridView1.DefaultCellStyle.ForeColor = SystemColors.GrayText;
                this.dataGridView1.ColumnHeadersDefaultCellStyle.BackColor = SystemColors.Control;
                this.dataGridView1.ColumnHeadersDefaultCellStyle.ForeColor = SystemColors.GrayText;
                this.dataGridView1.EnableHeadersVisualStyles = false;
                // Clearing the current cell removes the selection highlight so the disabled grid
                // shows no active cell.
                this.dataGridView1.CurrentCell = null;
            }
		}
		
		private void dataGridView1_CellEndEdit(object sender, DataGridViewCellEventArgs e)
		{
			// Only the function column (index 4) is reported, and header edits (row -1) are
			// skipped; the value is passed as its position in Oszlop5.Items, which is -1 if the
			// value is not in the list.
			if ((e.ColumnIndex == 4) & (e.RowIndex != -1))
			{
				Module1.CellFunctionChange(e.RowIndex, Oszlop5.Items.IndexOf(dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value));
			}
		}
		
		private void dataGridView1_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
		{
			// Acts on the current cell rather than the clicked cell from the event args, so it
			// relies on the click having already moved the current cell; a header click, or one
			// after the grid was disabled, leaves none.
			if (dataGridView1.CurrentCell != null && dataGridView1.CurrentCell.ColumnIndex == 3)
			{
				// CheckNegate's result picks which value the invert column shows for the row,
				// Bekapcs when true and Kikapcs when false.
				if (Module1.CheckNegate(dataGridView1.CurrentCell.RowIndex))
				{
					dataGridView1.Rows[dataGridView1.CurrentCell.RowIndex].Cells[3].Value = Bekapcs;
				}
				else
				{
					dataGridView1.Rows[dataGridView1.CurrentCell.RowIndex].Cells[3].Value = Kikapcs;
				}
			}
		}
		
		/// <summary>
		/// A value in the function column that the combo column cannot show is replaced with "None"
		/// instead of raising the grid's error dialog.
		/// </summary>
		private void dataGridView1_DataError(object sender, DataGridViewDataErrorEventArgs e)
		{
			if (e.ColumnIndex == 4)
			{
				dataGridView1.Rows[e.RowIndex].Cells[4].Value = "None";
			}
		}
		
		private void checkBox4_CheckedChanged(object sender, EventArgs e)
		{
			Module1.IPFE = checkBox4.Checked;
			// The input function grid can be edited only while input functions are turned on.
			dataGridView1.Enabled = checkBox4.Checked;
		}

        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Calls ReleaseComponents only when disposing from code, and the finally block makes
            // sure the base form is disposed even if ReleaseComponents throws.
            if (disposing)
            {
                try
                {
                    this.ReleaseComponents();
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
