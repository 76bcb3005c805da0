using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

// The program keeps its files in the working folder and its login in static settings.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DBCodeGenerator.Tests
{
    /// <summary>
    /// What the tests share: a fresh working folder with the templates, the login of the SQL Server
    /// stand-in (stubs/SqlServer/start.sh), a database with three procedures, and the forms' fields.
    /// </summary>
    static class TestPlace
    {
        public const string Server = "localhost", Login = "sa", Password = "Codegen1", Database = "codegen_tests";
        private static bool databaseMade;

        public static void EnterFreshFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "codegen-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(folder, "templates"));
            foreach (string file in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "templates")))
                File.Copy(file, Path.Combine(folder, "templates", Path.GetFileName(file)));
            Environment.CurrentDirectory = folder;
        }

        /// <summary>
        /// Sets the shared settings as a successful login does, and makes the test database once.
        /// </summary>
        public static void LogIn()
        {
            GlobalSettings.ServerName = Server;
            GlobalSettings.Uname = Login;
            GlobalSettings.Password = Password;
            if (databaseMade)
                return;
            Run(null, "DROP DATABASE IF EXISTS " + Database);
            Run(null, "CREATE DATABASE " + Database);
            Run(Database, "CREATE DOMAIN sysname AS varchar(128);"
                + "CREATE PROCEDURE GetCustomers() LANGUAGE sql AS $$ SELECT 1 $$;"
                + "CREATE PROCEDURE GetOrders(CustomerId int, Active bit) LANGUAGE sql AS $$ SELECT 1 $$;"
                + "CREATE PROCEDURE AddNote(Note varchar, At timestamp, Id int, Code char(5), Total bigint, Owner sysname) LANGUAGE sql AS $$ SELECT 1 $$");
            databaseMade = true;
        }

        private static void Run(string database, string sql)
        {
            var builder = new SqlConnectionStringBuilder { DataSource = Server, UserID = Login, Password = Password };
            if (database != null)
                builder.InitialCatalog = database;
            using (var connection = new SqlConnection(builder.ConnectionString))
            {
                connection.Open();
                new SqlCommand(sql, connection).ExecuteNonQuery();
            }
        }

        public static T Get<T>(object owner, string field)
        {
            return (T)owner.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        public static object Call(object owner, string method)
        {
            return owner.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(owner, null);
        }

        /// <summary>
        /// Runs the action, closing each message box that it shows, and gives their captions in order.
        /// </summary>
        public static List<string> ClosingMessageBoxes(Action action)
        {
            var captions = new List<string>();
            using (var timer = new Timer { Interval = 50 })
            {
                timer.Tick += (s, e) => Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList().ForEach(f => { captions.Add(f.Text); f.Close(); });
                timer.Start();
                action();
            }
            return captions;
        }
    }
}
