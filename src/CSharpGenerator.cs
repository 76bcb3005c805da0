/*
 * Connects to a SQL Server through SMO with the login held in GlobalSettings, lists its databases,
 * and turns each non-system stored procedure of a chosen database into a C# function stub. The
 * caller sets SelectedDatabase and calls GetStoredProc, which fills StordProcData with one entry
 * per procedure, each marked "None". Those return types may be changed before GenerateClass runs.
 * GenerateClass looks each procedure up in that list by ID and needs Prefix, ClassName and
 * clNamespace already set. It raises StubComplete once per procedure and builds the class from the
 * last stub created.
 */
using System;
using System.Collections.Generic;
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo;

namespace DBCodeGenerator {
    /// <summary>
    /// Raised with a stored procedure's name right after its stub function has been generated.
    /// </summary>
    public delegate void OnStubComplete(string procname);

    public class CSharpGenerator {
        public const string RETURNTYPE_DS = "DataSet";
        public const string RETURNTYPE_BOOL = "bool";
        public const string RETURNTYPE_SINGLEVALUE = "object";

        /// <summary>
        /// Made once in the constructor and shared by GetStoredProc and GenerateClass.
        /// </summary>
        Server CurrentServer;
        public event OnStubComplete StubComplete;

        private string databaseName, prefix, className, classNamespace;
        public string SelectedDatabase {
            get { return databaseName; }
            set { databaseName = value;}
        }
        public string Prefix {
            get { return prefix; }
            set { prefix = value; }
        }

        public string ClassName {
            get { return className; }
            set { className = value; }
        }
        public string clNamespace {
            get { return classNamespace; }
            set { classNamespace = value; }
        }

        /// <summary>
        /// Filled by GetStoredProc; GenerateClass reads each entry's ReturnType to choose the
        /// generated method's return type.
        /// </summary>
        private List<CustomStoredProcedure> storedProcData;
        public List<CustomStoredProcedure> StordProcData {
            get { return storedProcData; }
            set { storedProcData = value; }
        }
        public CSharpGenerator()
        {
            // Connects once at construction; on failure this is null and both procedure-reading
            // methods then throw, saying the login is needed.
            CurrentServer = GetMsSqlServer(GlobalSettings.Uname, GlobalSettings.Password, GlobalSettings.ServerName);

            // A no-op handler keeps the event non-null, so GenerateClass raises it without a null
            // check when nobody subscribes.
            StubComplete = stcomplete;
        }

        private void stcomplete(string pname)
        {
        }

        public List<string> GetAllDbs()
        {
            List<string> result = new List<string>();
            // Opens a separate connection instead of reusing CurrentServer; if connecting fails
            // the caller gets an empty list after the error box.
            Server dbs = GetMsSqlServer(GlobalSettings.Uname, GlobalSettings.Password, GlobalSettings.ServerName);
            if (dbs != null)
            {
                foreach (Database db in dbs.Databases)
                {
                    result.Add(db.Name);
                }
            }
            return result;
        }

        public void GetStoredProc()
        {

            List<CustomStoredProcedure> result = new List<CustomStoredProcedure>();
            if (CurrentServer == null)
                throw new InvalidOperationException(@"You need to login to the database server!");
            Database myDatabase = CurrentServer.Databases[SelectedDatabase];
            foreach (StoredProcedure myStoredProcedure in myDatabase.StoredProcedures)
            {
                // Same system-object filter as GenerateClass, so the two walks see the same
                // procedures.
                if (!myStoredProcedure.IsSystemObject)
                {
                    CustomStoredProcedure cSP = new CustomStoredProcedure();
                    cSP.ID = myStoredProcedure.ID.ToString();
                    cSP.Name = myStoredProcedure.Name;
                    // Every procedure starts as "None", which GenerateClass maps to a bool return
                    // unless the entry is changed in between.
                    cSP.ReturnType = "None";
                    result.Add(cSP);
                }
            }
            StordProcData = result;
        }

        public void GenerateClass()
        {
            // Read all stored procedure
            if (CurrentServer == null)
                throw new InvalidOperationException(@"You need to login to the database server!");
            Database myDatabase = CurrentServer.Databases[SelectedDatabase];
            // Holds the last stub created; it stays null when the database has no user procedures,
            // and then no class is generated.
            CsharpFunctionStub cSharpFuncStub = null;
            foreach (StoredProcedure myStoredProcedure in myDatabase.StoredProcedures)
            {
                if (!myStoredProcedure.IsSystemObject)
                {
                    var sp = new List<CsharpFunctionStub.StubParam>();

                    cSharpFuncStub = new CsharpFunctionStub();
                    foreach (Parameter p in myStoredProcedure.Parameters)
                    {
                        var f = new CsharpFunctionStub.StubParam();
                        f.Name = p.Name.Replace("@", "");
                        f.DataType = p.DataType;
                        sp.Add(f);
                    }

                    // Matches by object ID in the same string form GetStoredProc stored, so
                    // GetStoredProc must have run for this same database first.
                    var ps = StordProcData.Find(p => p.ID == myStoredProcedure.ID.ToString());

                    // Comparisons are exact and case-sensitive: "Muiltiple Rows" and "Single Row"
                    // both give DataSet, "Single Value" gives object, and any other text falls
                    // back to DataSet.
                    var returnTypeName = "";
                    if (ps.ReturnType == "None")
                        returnTypeName = RETURNTYPE_BOOL;
                    else if (ps.ReturnType == "Muiltiple Rows")
                        returnTypeName = RETURNTYPE_DS;
                    else if (ps.ReturnType == "Single Row")
                        returnTypeName = RETURNTYPE_DS;
                    else if (ps.ReturnType == "Single Value")
                        returnTypeName = RETURNTYPE_SINGLEVALUE;
                    else
                       returnTypeName = RETURNTYPE_DS;

                    cSharpFuncStub.FileName = ClassName + ".cs";
                    // Exactly one underscore joins prefix and name: Prefix "usp" or "usp_" with
                    // procedure "GetUser" both give "usp_GetUser", while an empty Prefix gives
                    // "_GetUser".
                    if (Prefix.EndsWith("_"))
                        cSharpFuncStub.FunctionName = Prefix + myStoredProcedure.Name;
                    else
                        cSharpFuncStub.FunctionName = Prefix + "_" + myStoredProcedure.Name;

                    cSharpFuncStub.Parameters = sp;
                    cSharpFuncStub.stdProcname = myStoredProcedure.Name;
                    cSharpFuncStub.ReturnType = returnTypeName;
                    cSharpFuncStub.GenerateFunction();
                    // Raised in the order the procedures are enumerated, once each, after that
                    // procedure's function text is produced.
                    StubComplete(myStoredProcedure.Name);
                }
            }

            //generate class
            if(cSharpFuncStub != null)
                cSharpFuncStub.GenerateClass(ClassName, clNamespace);
        }

        /// <summary>
        /// Connect to the SQL Server.
        /// </summary>
        private Server GetMsSqlServer(string username, string password, string servername)
        {
            // Login to SQL Server
            try
            {
                // A null or empty server name is treated as a missing login; the exception thrown
                // below lands in the catch.
                if (!string.IsNullOrEmpty(servername))
                {

                    Server server = new Server(servername);

                    // Use a SQL-server login.
                    server.ConnectionContext.LoginSecure = false;
                    // With LoginSecure off, SQL Server authentication uses this username and
                    // password instead of Windows credentials.
                    server.ConnectionContext.Login = username;
                    server.ConnectionContext.Password = password;

                    // Connect to the server
                    server.ConnectionContext.Connect();
                    return server;
                }
                else
                {
                    throw new Exception(@"You need to login to the database server!");
                }
            }
            catch (Exception ex)
            {
                // Every failure, including connection errors, is shown in a message box and
                // reported to the caller only as null.
                System.Windows.Forms.MessageBox.Show(ex.Message, "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                return null;
            }
        }
      
    }
}
