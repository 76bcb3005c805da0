/*
 * Signs in to a SQL Server with a login name and password. Loading the form fills the server box
 * from saved settings. The login button, or Enter in any control, runs the sign-in, which opens a
 * connection, reads the database names from sys.databases and stores them with the credentials in
 * GlobalSettings. On success the server name is saved, this form hides, a settings dialog is shown
 * modally, and this form closes once that dialog returns.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Windows.Forms;
using Microsoft.SqlServer;
using System.Data;
using Microsoft.SqlServer.Management.Smo;
using Microsoft.SqlServer.Management.Common;

namespace DBCodeGenerator
{
    public partial class frmmssqllogin : Form
    {
        private string formatedconnstr;
        private UserSettings usettings;
        private bool Status;


        private SqlConnection conn = null;
        public frmmssqllogin()
        {
            InitializeComponent();
            // Starts as an empty table, so there is a non-null table before any login fills it.
            GlobalSettings.Databases = new DataTable();
            Control.CheckForIllegalCrossThreadCalls = false;
            usettings = new UserSettings();
        }

        private void BindServers()
        {
            // Uses the strings from usettings as the combo's data source; the user can still type
            // a server that is not in the list.
            List<string> i = usettings.Getallsettings();
            cmbservers.DataSource = i;
        }

        private Boolean Authenticate()
        {
            try
            {
                if (string.IsNullOrEmpty(txtlogin.Text))
                {
                    MessageBox.Show("Invalid user name!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
                if (string.IsNullOrEmpty(txtpwd.Text))
                {
                    MessageBox.Show("Invalid password!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }

                DataTable tbl = new DataTable();
                // Uses SQL authentication with the trimmed entries. The builder quotes the values,
                // so a password containing a semicolon stays a single key value.
                formatedconnstr = new SqlConnectionStringBuilder { DataSource = cmbservers.Text.Trim(), UserID = txtlogin.Text.Trim(), Password = txtpwd.Text.Trim() }.ConnectionString;
                conn = new SqlConnection(formatedconnstr);
                conn.Open();
                SqlCommand selectCMD = new SqlCommand("SELECT name FROM sys.databases", conn);
                SqlDataAdapter adapter = new SqlDataAdapter(selectCMD);
                adapter.Fill(tbl);
                // Status is set to true only when at least one row comes back; zero rows leave it
                // unchanged.
                if (tbl.Rows.Count > 0)
                {
                    GlobalSettings.Databases = tbl;
                    Status = true;
                }
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message);
                Status = false;
            }
            finally
            {
                // Closes the connection on both success and failure, because only the list of
                // names is kept, not the open connection.
                if (conn != null && conn.State == ConnectionState.Open)
                    conn.Close();
            }
            // GlobalSettings is changed only after a successful login, so a failed attempt leaves
            // the earlier values in place.
            if (Status)
            {
                GlobalSettings.Uname = txtlogin.Text.Trim();
                GlobalSettings.Password = txtpwd.Text.Trim();
                GlobalSettings.ServerName = cmbservers.Text.Trim();
                GlobalSettings.ConnectionString = formatedconnstr;
            }

            return Status;
        }

        private void btnlogin_Click(object sender, EventArgs e)
        {
            CallAuthProcess();
        }

        private void CallAuthProcess()
        {
            if (Authenticate())
            {
                // Saves the server text as it was entered, untrimmed, after the trimmed value was
                // used to connect.
                usettings.SaveSettings(cmbservers.Text);
                this.ShowInTaskbar=false;
                this.Hide();
            
                frmcsharpsettings f = new frmcsharpsettings();
                // ShowDialog blocks until the settings form closes, and only then does this hidden
                // form close.
                f.ShowDialog();
                this.Close();
            }
        }

        private void GetAllAvailableInstances()
        {
            // With false, SMO enumerates SQL Server instances on the network and returns them as a
            // table, whose name column is shown in the combo box.
            DataTable dt = SmoApplication.EnumAvailableSqlServers(false);
            cmbservers.DataSource = dt;
            cmbservers.DisplayMember = "name";
            cmbservers.ValueMember = "Server";
        }

        private void frmmssqllogin_Load(object sender, EventArgs e)
        {
            BindServers();
        }

        /// <summary>
        /// Wired to the form, the button, both text boxes and the combo box, so Enter in any of
        /// them starts a login. Key-down, so the Enter that closes an error box starts none.
        /// </summary>
        private void frmmssqllogin_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                CallAuthProcess();
            }
        }
    }
}
