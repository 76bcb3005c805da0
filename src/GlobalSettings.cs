/*
 * Keeps connection details and a database list in static properties, so one set of values is
 * shared by every caller in the process. Each property simply reads or writes its private backing
 * field, with no validation or derived values.
 */
using System.Data;

namespace DBCodeGenerator
{
    public class GlobalSettings
    {
        /// <summary>
        /// Every field starts as null and keeps its value until overwritten.
        /// </summary>
        private static string uname;

        public static string Uname
        {
            get { return GlobalSettings.uname; }
            set { GlobalSettings.uname = value; }
        }
        private static string password;

        public static string Password
        {
            get { return GlobalSettings.password; }
            set { GlobalSettings.password = value; }
        }
        private static string servername;

        public static string ServerName
        {
            get { return GlobalSettings.servername; }
            set { GlobalSettings.servername = value; }
        }

        private static System.Data.DataTable databases;
        /// <summary>
        /// Assigning stores a reference to the DataTable, so later changes to that table are seen
        /// through this property.
        /// </summary>
        public static System.Data.DataTable Databases
        {
            get { return GlobalSettings.databases; }
            set { GlobalSettings.databases = value; }
        }

        private static string connectionstring;
        /// <summary>
        /// Setting Uname, Password or ServerName never rebuilds this string, so it must be assigned
        /// separately.
        /// </summary>
        public static string ConnectionString
        {
            get { return GlobalSettings.connectionstring; }
            set { GlobalSettings.connectionstring = value; }
        }

    }
}
