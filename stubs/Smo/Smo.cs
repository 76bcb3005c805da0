// Stand-in for SQL Server Management Objects (SMO), whose real package cannot run under Mono here.
// It holds only the members that src/ uses, and reads them from the server's catalog views
// through the framework's own System.Data.SqlClient.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Microsoft.SqlServer.Management.Common;

namespace Microsoft.SqlServer.Management.Common
{
    public class ServerConnection
    {
        private string serverInstance;

        internal ServerConnection(string serverInstance)
        {
            this.serverInstance = serverInstance;
        }

        public bool LoginSecure { get; set; }
        public string Login { get; set; }
        public string Password { get; set; }

        /// <summary>
        /// Opens a connection with the login set above, and throws what SqlConnection.Open throws.
        /// </summary>
        public void Connect()
        {
            Open(null).Close();
        }

        private SqlConnection Open(string database)
        {
            var builder = new SqlConnectionStringBuilder();
            builder.DataSource = serverInstance;
            builder.IntegratedSecurity = LoginSecure;
            if (!LoginSecure)
            {
                builder.UserID = Login;
                builder.Password = Password;
            }
            if (database != null)
                builder.InitialCatalog = database;
            var connection = new SqlConnection(builder.ConnectionString);
            connection.Open();
            return connection;
        }

        /// <summary>
        /// Runs a query in the given database (the login's default one when null).
        /// </summary>
        internal DataTable ExecuteQuery(string database, string sql)
        {
            using (SqlConnection connection = Open(database))
            {
                var table = new DataTable();
                new SqlDataAdapter(sql, connection).Fill(table);
                return table;
            }
        }
    }
}

namespace Microsoft.SqlServer.Management.Smo
{
    public enum SqlDataType
    {
        None, BigInt, Binary, Bit, Char, Date, DateTime, DateTime2, DateTimeOffset, Decimal, Float,
        Geography, Geometry, HierarchyId, Image, Int, Money, NChar, NText, NVarChar, NVarCharMax,
        Numeric, Real, SmallDateTime, SmallInt, SmallMoney, SysName, Text, Time, Timestamp, TinyInt,
        UniqueIdentifier, UserDefinedDataType, UserDefinedTableType, UserDefinedType, VarBinary,
        VarBinaryMax, VarChar, VarCharMax, Variant, Xml
    }

    public class DataType
    {
        public DataType(SqlDataType sqlDataType)
        {
            SqlDataType = sqlDataType;
        }

        public SqlDataType SqlDataType { get; private set; }

        /// <summary>
        /// The member whose name is the catalog's type name, case aside; None for any other name.
        /// </summary>
        internal static DataType FromName(string name)
        {
            SqlDataType type;
            if (!Enum.TryParse(name, true, out type) || !Enum.IsDefined(typeof(SqlDataType), type))
                type = SqlDataType.None;
            return new DataType(type);
        }
    }

    public class Parameter
    {
        public string Name { get; internal set; }
        public DataType DataType { get; internal set; }
    }

    public class StoredProcedure
    {
        public int ID { get; internal set; }
        public string Name { get; internal set; }
        public bool IsSystemObject { get; internal set; }
        public List<Parameter> Parameters { get; private set; }

        internal StoredProcedure()
        {
            Parameters = new List<Parameter>();
        }
    }

    public class Database
    {
        private ServerConnection connection;

        internal Database(ServerConnection connection, string name)
        {
            this.connection = connection;
            Name = name;
        }

        public string Name { get; private set; }

        /// <summary>
        /// Read anew from this database on each call, with their parameters in order.
        /// </summary>
        public List<StoredProcedure> StoredProcedures
        {
            get
            {
                var procedures = new List<StoredProcedure>();
                foreach (DataRow row in connection.ExecuteQuery(Name, "SELECT object_id, name, is_ms_shipped FROM sys.procedures").Rows)
                    procedures.Add(new StoredProcedure { ID = (int)row[0], Name = (string)row[1], IsSystemObject = (bool)row[2] });
                foreach (DataRow row in connection.ExecuteQuery(Name, "SELECT p.object_id, p.name, t.name FROM sys.parameters p JOIN sys.types t ON t.user_type_id = p.user_type_id ORDER BY p.object_id, p.parameter_id").Rows)
                {
                    StoredProcedure procedure = procedures.Find(p => p.ID == (int)row[0]);
                    if (procedure != null)
                        procedure.Parameters.Add(new Parameter { Name = row[1].ToString(), DataType = DataType.FromName((string)row[2]) });
                }
                return procedures;
            }
        }
    }

    public class DatabaseCollection : List<Database>
    {
        /// <summary>
        /// The database of that name, or null.
        /// </summary>
        public Database this[string name]
        {
            get { return Find(d => d.Name == name); }
        }
    }

    public class Server
    {
        public Server(string name)
        {
            ConnectionContext = new ServerConnection(name);
        }

        public ServerConnection ConnectionContext { get; private set; }

        /// <summary>
        /// Read anew on each call, so databases made since are listed too.
        /// </summary>
        public DatabaseCollection Databases
        {
            get
            {
                var databases = new DatabaseCollection();
                foreach (DataRow row in ConnectionContext.ExecuteQuery(null, "SELECT name FROM sys.databases").Rows)
                    databases.Add(new Database(ConnectionContext, (string)row[0]));
                return databases;
            }
        }
    }

    public static class SmoApplication
    {
        /// <summary>
        /// No SQL Server Browser answers on this network, so the list has its columns and no rows.
        /// </summary>
        public static DataTable EnumAvailableSqlServers(bool localOnly)
        {
            var servers = new DataTable();
            servers.Columns.Add("Name");
            servers.Columns.Add("Server");
            return servers;
        }
    }
}
