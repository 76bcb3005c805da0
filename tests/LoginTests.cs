/*
 * Checks the SQL Server login window. It lists the servers saved in lastconfig.ini without
 * repeats, and a correct login stores the shared settings and the server and opens the settings
 * window. A wrong password shows one error and stores nothing.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace DBCodeGenerator.Tests
{
    public class LoginTests
    {
        public LoginTests()
        {
            TestPlace.EnterFreshFolder();
        }

        [Fact]
        public void StartListsEachSavedServerOnce()
        {
            // Covers the edge cases: padded names, a blank line, and "beta" saved again, which
            // must all still give three plain entries.
            File.WriteAllText("lastconfig.ini", " alpha \n\nbeta\n");
            var settings = new UserSettings();
            settings.SaveSettings("beta");
            settings.SaveSettings("gamma");
            using (var form = new frmmssqllogin())
            {
                form.Show();
                Assert.Equal(new[] { "alpha", "beta", "gamma" }, TestPlace.Get<ComboBox>(form, "cmbservers").Items.Cast<string>());
            }
        }

        [Fact]
        public void RightLoginSavesServerAndOpensSettingsWindow()
        {
            frmcsharpsettings opened = null;
            var form = new frmmssqllogin();
            form.Show();
            TestPlace.Get<ComboBox>(form, "cmbservers").Text = TestPlace.Server;
            TestPlace.Get<TextBox>(form, "txtlogin").Text = TestPlace.Login;
            TestPlace.Get<TextBox>(form, "txtpwd").Text = TestPlace.Password;
            // A WinForms timer ticks only while a message loop runs, so it can record and close a
            // settings window opened during CallAuthProcess, and the call can then return.
            using (var timer = new Timer { Interval = 50 })
            {
                timer.Tick += (s, e) => Application.OpenForms.OfType<frmcsharpsettings>().ToList().ForEach(f => { opened = f; f.Close(); });
                timer.Start();
                TestPlace.Call(form, "CallAuthProcess");
            }
            Assert.NotNull(opened);
            Assert.True(form.IsDisposed);
            Assert.Equal(TestPlace.Login, GlobalSettings.Uname);
            Assert.Equal(TestPlace.Server, GlobalSettings.ServerName);
            // The folder is fresh, so the file holds only the server of this login.
            Assert.Equal(new[] { TestPlace.Server }, File.ReadAllLines("lastconfig.ini"));
        }

        [Fact]
        public void WrongPasswordIsRefusedWithAnErrorBox()
        {
            // Cleared first, so that the check below shows a refused login leaves the password
            // unset.
            GlobalSettings.Password = null;
            var form = new frmmssqllogin();
            form.Show();
            TestPlace.Get<ComboBox>(form, "cmbservers").Text = TestPlace.Server;
            TestPlace.Get<TextBox>(form, "txtlogin").Text = TestPlace.Login;
            TestPlace.Get<TextBox>(form, "txtpwd").Text = "wrong";
            object accepted = null;
            // Exactly one message box must appear, and Authenticate must report false.
            Assert.Single(TestPlace.ClosingMessageBoxes(() => accepted = TestPlace.Call(form, "Authenticate")));
            Assert.False((bool)accepted);
            Assert.Null(GlobalSettings.Password);
            form.Dispose();
        }
    }
}
