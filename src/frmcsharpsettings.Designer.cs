using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace DBCodeGenerator
{
	public class frmcsharpsettings : Form
	{
		private IContainer components = null;

		private GroupBox groupBox4;

		private Label label12;

		private TextBox txtclsprefix;

		private Button btnext;

		private Button btnsav;

		private TextBox txtclassname;

		private Label label1;

		private TextBox txtnamespace;

		private Label label2;

		private ProgressBar prgbar;

		private GroupBox groupBox1;

		private Label label6;

		private ComboBox cmballdb;

		private DataGridView gvstroedproc;

		private Button btngetlst;

		private Label lblprgmsg;

		private Label lblmsglst;

		private DataGridViewTextBoxColumn colprocname;

		private DataGridViewComboBoxColumn colretType;

		private DataGridViewTextBoxColumn colid;

		private List<CustomStoredProcedure> allprocs;
		private CSharpGenerator csharp = null;

		private Thread tbind;

		private Thread tGenerate;

		private int stdCount = 0;

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(DBCodeGenerator.frmcsharpsettings));
			this.groupBox4 = new GroupBox();
			this.txtnamespace = new TextBox();
			this.label2 = new Label();
			this.txtclassname = new TextBox();
			this.label1 = new Label();
			this.label12 = new Label();
			this.txtclsprefix = new TextBox();
			this.btnext = new Button();
			this.btnsav = new Button();
			this.prgbar = new ProgressBar();
			this.groupBox1 = new GroupBox();
			this.lblmsglst = new Label();
			this.btngetlst = new Button();
			this.gvstroedproc = new DataGridView();
			this.colprocname = new DataGridViewTextBoxColumn();
			this.colretType = new DataGridViewComboBoxColumn();
			this.colid = new DataGridViewTextBoxColumn();
			this.cmballdb = new ComboBox();
			this.label6 = new Label();
			this.lblprgmsg = new Label();
			this.groupBox4.SuspendLayout();
			this.groupBox1.SuspendLayout();
			((ISupportInitialize)this.gvstroedproc).BeginInit();
			base.SuspendLayout();
			this.groupBox4.Controls.Add(this.txtnamespace);
			this.groupBox4.Controls.Add(this.label2);
			this.groupBox4.Controls.Add(this.txtclassname);
			this.groupBox4.Controls.Add(this.label1);
			this.groupBox4.Controls.Add(this.label12);
			this.groupBox4.Controls.Add(this.txtclsprefix);
			this.groupBox4.Location = new System.Drawing.Point(12, 12);
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.Size = new System.Drawing.Size(504, 87);
			this.groupBox4.TabIndex = 0;
			this.groupBox4.TabStop = false;
			this.groupBox4.Text = "Settings";
			this.txtnamespace.Location = new System.Drawing.Point(320, 22);
			this.txtnamespace.Name = "txtnamespace";
			this.txtnamespace.Size = new System.Drawing.Size(163, 20);
			this.txtnamespace.TabIndex = 2;
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(256, 25);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(58, 13);
			this.label2.TabIndex = 0;
			this.label2.Text = "Namespce";
			this.txtclassname.Location = new System.Drawing.Point(85, 48);
			this.txtclassname.Name = "txtclassname";
			this.txtclassname.Size = new System.Drawing.Size(163, 20);
			this.txtclassname.TabIndex = 3;
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(16, 51);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(63, 13);
			this.label1.TabIndex = 5;
			this.label1.Text = "Class Name";
			this.label12.AutoSize = true;
			this.label12.Location = new System.Drawing.Point(16, 25);
			this.label12.Name = "label12";
			this.label12.Size = new System.Drawing.Size(33, 13);
			this.label12.TabIndex = 4;
			this.label12.Text = "Prefix";
			this.txtclsprefix.Location = new System.Drawing.Point(85, 22);
			this.txtclsprefix.MaxLength = 8;
			this.txtclsprefix.Name = "txtclsprefix";
			this.txtclsprefix.Size = new System.Drawing.Size(103, 20);
			this.txtclsprefix.TabIndex = 1;
			this.txtclsprefix.Text = "dbcall_";
			this.btnext.Location = new System.Drawing.Point(121, 491);
			this.btnext.Name = "btnext";
			this.btnext.Size = new System.Drawing.Size(108, 23);
			this.btnext.TabIndex = 5;
			this.btnext.Text = "Exit";
			this.btnext.UseVisualStyleBackColor = true;
			this.btnext.Click += this.btnext_Click;
			this.btnsav.Location = new System.Drawing.Point(7, 491);
			this.btnsav.Name = "btnsav";
			this.btnsav.Size = new System.Drawing.Size(108, 23);
			this.btnsav.TabIndex = 4;
			this.btnsav.Text = "Save";
			this.btnsav.UseVisualStyleBackColor = true;
			this.btnsav.Click += this.btnsav_Click;
			this.prgbar.Location = new System.Drawing.Point(12, 465);
			this.prgbar.Name = "prgbar";
			this.prgbar.Size = new System.Drawing.Size(367, 16);
			this.prgbar.TabIndex = 3;
			this.groupBox1.Controls.Add(this.lblmsglst);
			this.groupBox1.Controls.Add(this.btngetlst);
			this.groupBox1.Controls.Add(this.gvstroedproc);
			this.groupBox1.Controls.Add(this.cmballdb);
			this.groupBox1.Controls.Add(this.label6);
			this.groupBox1.Location = new System.Drawing.Point(12, 105);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(504, 333);
			this.groupBox1.TabIndex = 1;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Database Settings";
			this.lblmsglst.AutoSize = true;
			this.lblmsglst.ForeColor = System.Drawing.Color.Red;
			this.lblmsglst.Location = new System.Drawing.Point(14, 56);
			this.lblmsglst.Name = "lblmsglst";
			this.lblmsglst.Size = new System.Drawing.Size(0, 13);
			this.lblmsglst.TabIndex = 3;
			this.btngetlst.Location = new System.Drawing.Point(356, 28);
			this.btngetlst.Name = "btngetlst";
			this.btngetlst.Size = new System.Drawing.Size(75, 23);
			this.btngetlst.TabIndex = 2;
			this.btngetlst.Text = "Get List";
			this.btngetlst.UseVisualStyleBackColor = true;
			this.btngetlst.Click += this.btngetlst_Click;
			this.gvstroedproc.AllowUserToAddRows = false;
			this.gvstroedproc.AllowUserToDeleteRows = false;
			this.gvstroedproc.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.gvstroedproc.Columns.AddRange(this.colprocname, this.colretType, this.colid);
			this.gvstroedproc.Location = new System.Drawing.Point(6, 82);
			this.gvstroedproc.Name = "gvstroedproc";
			this.gvstroedproc.Size = new System.Drawing.Size(492, 234);
			this.gvstroedproc.TabIndex = 4;
			this.gvstroedproc.CellContentClick += this.gvstroedproc_CellContentClick;
			this.colprocname.DataPropertyName = "Name";
			this.colprocname.HeaderText = "Stored Procedure Name";
			this.colprocname.Name = "colprocname";
			this.colprocname.Width = 250;
			this.colretType.DataPropertyName = "ReturnType";
			this.colretType.HeaderText = "Return Type";
			this.colretType.Items.AddRange("None", "Muiltiple Rows", "Single Row", "Single Value");
			this.colretType.Name = "colretType";
			this.colretType.Width = 180;
			this.colid.DataPropertyName = "ID";
			this.colid.HeaderText = "ID";
			this.colid.Name = "colid";
			this.colid.Visible = false;
			this.cmballdb.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cmballdb.FormattingEnabled = true;
			this.cmballdb.Location = new System.Drawing.Point(109, 28);
			this.cmballdb.Name = "cmballdb";
			this.cmballdb.Size = new System.Drawing.Size(241, 21);
			this.cmballdb.TabIndex = 1;
			this.label6.AutoSize = true;
			this.label6.Location = new System.Drawing.Point(16, 31);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(86, 13);
			this.label6.TabIndex = 0;
			this.label6.Text = "Select Database";
			this.lblprgmsg.AutoSize = true;
			this.lblprgmsg.Location = new System.Drawing.Point(15, 449);
			this.lblprgmsg.Name = "lblprgmsg";
			this.lblprgmsg.Size = new System.Drawing.Size(0, 13);
			this.lblprgmsg.TabIndex = 2;
			base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
			base.AutoScaleMode = AutoScaleMode.Font;
			base.ClientSize = new System.Drawing.Size(528, 524);
			base.Controls.Add(this.lblprgmsg);
			base.Controls.Add(this.groupBox1);
			base.Controls.Add(this.prgbar);
			base.Controls.Add(this.btnext);
			base.Controls.Add(this.btnsav);
			base.Controls.Add(this.groupBox4);
			base.FormBorderStyle = FormBorderStyle.FixedSingle;
			base.Icon = (Icon)resources.GetObject("$this.Icon");
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "frmcsharpsettings";
			base.StartPosition = FormStartPosition.CenterParent;
			this.Text = "C# Code Generator";
			base.Load += this.frmcsharpsettings_Load;
			this.groupBox4.ResumeLayout(false);
			this.groupBox4.PerformLayout();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			((ISupportInitialize)this.gvstroedproc).EndInit();
			base.ResumeLayout(false);
			base.PerformLayout();
		}

		public frmcsharpsettings()
		{
			this.InitializeComponent();
			this.csharp = new CSharpGenerator();
			this.csharp.StubComplete += this.csharp_StubComplete;
			this.tbind = new Thread(this.BindProc);
			this.tGenerate = new Thread(this.Func_Generate);
			Control.CheckForIllegalCrossThreadCalls = false;
		}

		// The worker threads change the controls through here, on the controls' own thread, while the window is open.
		private void ChangeControls(MethodInvoker change)
		{
			if (this.IsHandleCreated)
				this.Invoke(change);
		}

		private void csharp_StubComplete(string procname)
		{
			this.ChangeControls(delegate
			{
				this.prgbar.Increment(1);
				this.stdCount++;
				this.lblprgmsg.Text = this.stdCount.ToString() + " of " + this.prgbar.Maximum.ToString();
			});
		}

		private void BindProc()
		{
			this.csharp.SelectedDatabase = this.cmballdb.SelectedItem.ToString();
			try
			{
				this.csharp.GetStoredProc();
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return;
			}
			this.allprocs = this.csharp.StordProcData;
			this.ChangeControls(delegate
			{
				this.gvstroedproc.DataSource = this.allprocs;
				this.prgbar.Maximum = this.allprocs.Count;
				this.lblmsglst.Text = "Found " + this.allprocs.Count.ToString();
			});
		}

		private void btnsav_Click(object sender, EventArgs e)
		{
			if (this.cmballdb.Items.Count == 0)
			{
				MessageBox.Show("You need to login to the database server!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
			else if (string.IsNullOrEmpty(this.txtclassname.Text))
			{
				MessageBox.Show("Class name can not be empty!", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
			else if (string.IsNullOrEmpty(this.txtclsprefix.Text))
			{
				MessageBox.Show("Class prefix can not be empty!", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
			else if (string.IsNullOrEmpty(this.txtnamespace.Text))
			{
				MessageBox.Show("Namespace can not be empty!", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
			else
			{
				if (this.tGenerate.ThreadState != ThreadState.Unstarted)
				{
					if (this.tGenerate.IsAlive)
					{
						return;
					}
					this.tGenerate = new Thread(this.Func_Generate);
				}
				this.tGenerate.Start();
			}
		}

		private void Func_Generate()
		{
			this.allprocs = this.gvstroedproc.DataSource as List<CustomStoredProcedure>;
			this.csharp.Prefix = this.txtclsprefix.Text;
			this.csharp.clNamespace = this.txtnamespace.Text;
			this.csharp.ClassName = this.txtclassname.Text;
			this.csharp.StordProcData = this.allprocs;
			this.csharp.SelectedDatabase = this.cmballdb.SelectedItem.ToString();
			string failure = null;
			try
			{
				this.csharp.GenerateClass();
			}
			catch (Exception ex)
			{
				failure = ex.Message;
			}
			this.ChangeControls(delegate
			{
				this.prgbar.Value = 0;
				this.stdCount = 0;
				this.lblprgmsg.Text = "";
			});
			if (failure != null)
				MessageBox.Show(failure, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			else
				MessageBox.Show("Successfully Generated!", "Success", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
		}

		private void frmcsharpsettings_Load(object sender, EventArgs e)
		{
			this.cmballdb.DataSource = this.csharp.GetAllDbs();
		}

		private void btnext_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		private void btngetlst_Click(object sender, EventArgs e)
		{
			if (this.cmballdb.SelectedItem == null)
			{
				MessageBox.Show("You need to login to the database server!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return;
			}
			if (this.tbind.IsAlive)
			{
				return;
			}
			this.lblmsglst.Text = "Looking for stored procedures in " + this.cmballdb.SelectedItem.ToString();
			this.tbind = new Thread(this.BindProc);
			this.tbind.Start();
		}

		private void ctl_Enter(object sender, EventArgs e)
		{
			ComboBox cb = sender as ComboBox;
			cb.DroppedDown = true;
		}

		private void gvstroedproc_CellContentClick(object sender, DataGridViewCellEventArgs e)
		{
			ComboBox cb = this.gvstroedproc.Rows[e.RowIndex].Cells[e.ColumnIndex].Value as ComboBox;
			if (cb != null)
			{
				cb.DroppedDown = true;
			}
		}
	}
}
