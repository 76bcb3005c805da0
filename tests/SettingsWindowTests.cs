/*
 * Drives the C# settings window against the test database. It lists that database's procedures
 * into the grid, generates the class file and compiles it, fails to write it, refuses work without
 * a login, skips a method whose return type is unknown, and closes. Each test starts in a fresh
 * folder with the shared login already set, and private fields and methods are reached by
 * reflection through TestPlace.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.CSharp;
using Xunit;

namespace DBCodeGenerator.Tests
{
    public class SettingsWindowTests
    {
        public SettingsWindowTests()
        {
            TestPlace.EnterFreshFolder();
            TestPlace.LogIn();
        }

        private static frmcsharpsettings ListProcedures()
        {
            var form = new frmcsharpsettings();
            form.Show();
            // Picking the database and calling BindProc fills the grid as the Get List button
            // would.
            TestPlace.Get<ComboBox>(form, "cmballdb").SelectedItem = TestPlace.Database;
            TestPlace.Call(form, "BindProc");
            return form;
        }

        [Fact]
        public void DatabaseListHoldsTheServersDatabases()
        {
            Assert.Contains(TestPlace.Database, new CSharpGenerator().GetAllDbs());
        }

        [Fact]
        public void GetListFillsTheGridWithUserProcedures()
        {
            using (frmcsharpsettings form = ListProcedures())
            {
                var procedures = (List<CustomStoredProcedure>)TestPlace.Get<DataGridView>(form, "gvstroedproc").DataSource;
                // PostgreSQL folds unquoted names to lower case, so GetCustomers is listed as
                // getcustomers.
                Assert.Equal(new[] { "addnote", "getcustomers", "getorders" }, procedures.Select(p => p.Name).OrderBy(n => n));
                Assert.All(procedures, p => Assert.Equal("None", p.ReturnType));
                Assert.Equal(3, procedures.Select(p => p.ID).Distinct().Count());
                Assert.Equal("Found 3", TestPlace.Get<Label>(form, "lblmsglst").Text);
            }
        }

        [Fact]
        public void SaveWritesOneMethodPerProcedureThatCompiles()
        {
            using (frmcsharpsettings form = ListProcedures())
            {
                var procedures = (List<CustomStoredProcedure>)TestPlace.Get<DataGridView>(form, "gvstroedproc").DataSource;
                // These strings must match the return-type choices that the generator knows.
                procedures.Find(p => p.Name == "getorders").ReturnType = "Muiltiple Rows";
                procedures.Find(p => p.Name == "addnote").ReturnType = "Single Value";
                var generator = TestPlace.Get<CSharpGenerator>(form, "csharp");
                var label = TestPlace.Get<Label>(form, "lblprgmsg");
                var progress = new List<string>();
                generator.StubComplete += p => progress.Add(label.Text);
                generator.Prefix = "get";
                generator.ClassName = "ShopCalls";
                generator.clNamespace = "Shop";
                generator.GenerateClass();
                // StubComplete fires once for each of the three procedures, after the label shows
                // the count.
                Assert.Equal(new[] { "1 of 3", "2 of 3", "3 of 3" }, progress);
                // Saving again writes each file anew.
                generator.GenerateClass();

                string code = File.ReadAllText("ShopCalls.cs");
                Assert.Contains("namespace Shop", code);
                Assert.Contains("public bool get_getcustomers()", code);
                // GetOrders was declared as (CustomerId int, Active bit), and the generated
                // signature lists the parameters in reverse order with bit mapped to bool and int
                // to Int32.
                Assert.Contains("public DataSet get_getorders(bool active,Int32 customerid)", code);
                // The parameters of AddNote also come out reversed: bigint gives long, timestamp
                // gives DateTime, and char, varchar and the sysname domain all give string.
                Assert.Contains("public object get_addnote(string owner,long total,string code,Int32 id,DateTime at,string note)", code);
                Assert.Contains("SqlParameter sqlp_at = new SqlParameter(\"@at\", SqlDbType.DateTime);", code);
                // The generated class is compiled with SQLServerConnection.cs from the working
                // folder; only errors fail the test, not warnings.
                var options = new CompilerParameters(new[] { "System.dll", "System.Data.dll", "System.Xml.dll" }, "ShopCalls.dll");
                CompilerResults results = new CSharpCodeProvider().CompileAssemblyFromFile(options, "ShopCalls.cs", "SQLServerConnection.cs");
                Assert.Empty(results.Errors.Cast<CompilerError>().Where(e => !e.IsWarning).Select(e => e.ToString()));
            }
        }

        [Fact]
        public void SaveThatCannotWriteTheClassFileShowsAnError()
        {
            using (frmcsharpsettings form = ListProcedures())
            {
                TestPlace.Get<TextBox>(form, "txtclassname").Text = "ShopCalls";
                TestPlace.Get<TextBox>(form, "txtnamespace").Text = "Shop";
                // A directory that takes the class file's name makes writing that file fail.
                Directory.CreateDirectory("ShopCalls.cs");
                Assert.Equal(new[] { "Error" }, TestPlace.ClosingMessageBoxes(() => TestPlace.Call(form, "Func_Generate")));
            }
        }

        [Fact]
        public void WithoutALoginGetListAndReadingProceduresSayALoginIsNeeded()
        {
            // An empty server name is how the window sees that no one has logged in.
            GlobalSettings.ServerName = "";
            frmcsharpsettings form = null;
            var boxes = TestPlace.ClosingMessageBoxes(() =>
            {
                form = new frmcsharpsettings();
                form.Show();
                TestPlace.Get<Button>(form, "btngetlst").PerformClick();
            });
            // Opening the window and clicking Get List show three error boxes between them.
            Assert.Equal(new[] { "Error", "Error", "Error" }, boxes);
            // Outside the window, GetStoredProc throws instead of showing a box.
            var error = Assert.Throws<InvalidOperationException>(() => TestPlace.Get<CSharpGenerator>(form, "csharp").GetStoredProc());
            Assert.Equal("You need to login to the database server!", error.Message);
            form.Dispose();
        }

        [Fact]
        public void UnknownReturnTypeWritesNoMethod()
        {
            // "Single Row" is not a return type the stub writes, so GenerateClass writes the class
            // with no method in it.
            var stub = new CsharpFunctionStub { FileName = "Empty.cs", FunctionName = "get_x", stdProcname = "x", ReturnType = "Single Row" };
            stub.Parameters = new List<CsharpFunctionStub.StubParam>();
            stub.GenerateFunction();
            stub.GenerateClass("Empty", "Shop");
            string code = File.ReadAllText("Empty.cs");
            Assert.Contains("public class Empty", code);
            Assert.DoesNotContain("get_x", code);
        }

        [Fact]
        public void ExitClosesTheWindow()
        {
            var form = new frmcsharpsettings();
            form.Show();
            // The exit button closes the window, and the form is disposed with it.
            TestPlace.Get<Button>(form, "btnext").PerformClick();
            Assert.True(form.IsDisposed);
        }
    }
}
