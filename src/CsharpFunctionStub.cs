/*
 * Builds C# data-access code from text templates in two phases. Each GenerateFunction call picks a
 * template by ReturnType and fills in the function name, a parameter list and the stored procedure
 * name. It also adds a body of SqlParameter set-up, then appends the result to a scratch file in
 * the working directory. GenerateClass later reads that scratch file, deletes it, wraps the
 * collected stubs in a class and namespace from a file template, writes them to FileName and then
 * writes a connection helper file. The properties must be set before GenerateFunction runs, and
 * every stub appended since the last GenerateClass ends up in the next class.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.SqlServer.Management.Smo;
using System.IO;
using System.Data;
using System.Windows.Forms;
using Microsoft.SqlServer.Management.Common;
using System.Data.SqlClient;
namespace DBCodeGenerator
{
    public class CsharpFunctionStub
    {
        //Place holders for the template files.
        private const string RETURN_TYPE = "[RETURN_TYPE]";
        private const string FUNCTION_NAME = "[FUNCTION_NAME]";
        private const string FUNCTION_PARAMS = "[FUNCTION_PARAMS]";
        private const string FUNCTION_BODY = "[FUNCTION_BODY]";
        private const string EXCEPTION_BODY = "[EXCEPTION_BODY]";
        private const string STOREDPROC_NAME = "[STOREDPROC_NAME]";
        private const string CLASS_NAME = "[CLASS_NAME]";
        private const string NAMESPACE = "[NAMESPACE]";
        private const string CLASS_BODY = "[CLASS_BODY]";

        private string _returnType;
        private string _filename;
        private List<StubParam> _parameters;
        private string _functionName;
        private string _storedProcedureName;
        private string _functiontype;
        private string _filenamespace;
        private string _classnamespace;
        private string _classname;
        /// <summary>
        /// Relative to the working directory. Each Write*Function appends to this file, and
        /// GenerateClass reads it and then deletes it, so stubs pile up across calls until the next
        /// class is generated.
        /// </summary>
        private string tempfilename = "funcstub.temp";
        /// <summary>
        /// Written to the working directory by GenerateBaseConnectionClass and replaced on every
        /// GenerateClass call that succeeds.
        /// </summary>
        private string connectionbasefilename = "SQLServerConnection.cs";

        public string ReturnType { get { return _returnType; } set { _returnType = value; } }
        public string FileName { get { return _filename; } set { _filename = value; } }
        /// <summary>
        /// Must be set before GenerateFunction. Each entry's Name becomes both a C# parameter name
        /// and, after an "@", the SQL parameter name, so it has to be valid in both places.
        /// </summary>
        public List<StubParam> Parameters { get { return _parameters; } set { _parameters = value; } }
        public string FunctionName { get { return _functionName; } set { _functionName = value; } }
        /// <summary>
        /// Goes into the template's STOREDPROC_NAME placeholder. For query and scalar stubs it also
        /// goes into the string literal of the emitted call.
        /// </summary>
        public string stdProcname { get { return _storedProcedureName; } set { _storedProcedureName = value; } }
        public string FunctionType { get { return _functiontype; } set { _functiontype = value; } }
        public string fileNamespace { get { return _filenamespace; } set { _filenamespace = value; } }
        public string classnamespace { get { return _classnamespace; } set { _classnamespace = value; } }
        public string classname { get { return _classname; } set { _classname = value; } }
        
        /// <summary>
        /// Chooses the writer by exact string match of ReturnType against three CSharpGenerator
        /// constants. Any other value, null included, writes nothing and raises no error.
        /// </summary>
        public void GenerateFunction()
        {
            if (ReturnType == CSharpGenerator.RETURNTYPE_DS)
            {
                WriteQueryFunction();
            }
            else if (ReturnType == CSharpGenerator.RETURNTYPE_BOOL)
            {
                WriteNonQueryFunction();
            }
            else if (ReturnType == CSharpGenerator.RETURNTYPE_SINGLEVALUE)
            {
                WriteScalarFunction();
            }
        }

        /// <summary>
        /// Loads the query template, fills its placeholders, builds SqlParameter code for every
        /// parameter, and adds a GetDataset return line. The finished stub is appended to the
        /// scratch file. If anything throws inside the try, the catch ends the method without a
        /// message.
        /// </summary>
        private void WriteQueryFunction()
        {
            string fstub = "";
            string functionSignature = "";
            StringBuilder sqlparamstub = new StringBuilder();
            try
            {
                fstub = GetQueryTemplate();
                fstub = fstub.Replace(FUNCTION_NAME, FunctionName);
                // Append mode creates the scratch file if it is missing and otherwise adds at its
                // end, so stubs from earlier calls are kept.
                FileStream fs = File.Open(tempfilename, FileMode.Append);
                StreamWriter sw = new StreamWriter(fs);

                foreach (StubParam sp in Parameters)
                {
                    string part = GetCSharptype(sp.DataType) +" "+ sp.Name;
                    // Each part is put in front, so the signature lists parameters in reverse.
                    // Example: a (Int) then b (VarChar) gives "Int32 a," and then "string b,Int32
                    // a,".
                    functionSignature = part + "," + functionSignature;
                }
                // Removes the one trailing comma, giving "string b,Int32 a". With no parameters
                // the signature is an empty string.
                functionSignature = functionSignature.TrimEnd(',');
                fstub = fstub.Replace(FUNCTION_PARAMS, functionSignature);
                fstub = fstub.Replace(STOREDPROC_NAME, stdProcname);

                // The leading empty line puts the first generated statement on its own line after
                // the spot where FUNCTION_BODY stood.
                sqlparamstub.AppendLine("");
                // For Name "id" and type Int this emits: SqlParameter sqlp_id = new
                // SqlParameter("@id", SqlDbType.Int); then the value binding and the list add.
                foreach (StubParam sp in Parameters)
                {
                    //create sqlparam
                    sqlparamstub.AppendLine("\t\t\tSqlParameter sqlp_" + sp.Name + " = new SqlParameter(\"@" + sp.Name + "\", SqlDbType." + GetSqlDbType(sp.DataType) + ");");
                    //bind value to sqlparam
                    sqlparamstub.AppendLine("\t\t\tsqlp_" + sp.Name + ".Value =" + sp.Name + ";");
                    //Add params to sqlparams list
                    sqlparamstub.AppendLine("\t\t\tsqlparams.Add(sqlp_" + sp.Name + ");");
                }
                //invoke the executionplan
                sqlparamstub.AppendLine("\t\t\treturn connection.GetDataset(\"" + stdProcname + "\", sqlparams);");
                // The emitted lines use sqlparams and connection without declaring them, so the
                // text around the body has to declare them for the generated code to compile.
                fstub = fstub.Replace(FUNCTION_BODY, sqlparamstub.ToString());
                sw.Write(fstub);
                // Closing the writer flushes its buffer into the stream; until then the appended
                // text may not have reached the file.
                sw.Close();
                fs.Close();
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Works like WriteQueryFunction but uses the non-query template, indents by two tabs and
        /// adds no return line, so the template text decides how the generated function ends.
        /// </summary>
        private void WriteNonQueryFunction()
        {
            string fstub = "";
            string functionSignature = "";
            StringBuilder sqlparamstub = new StringBuilder();
            try
            {
                fstub = GetNonQueryTemplate();
                fstub = fstub.Replace(FUNCTION_NAME, FunctionName);
                FileStream fs = File.Open(tempfilename, FileMode.Append);
                StreamWriter sw = new StreamWriter(fs);

                foreach (StubParam sp in Parameters)
                {
                    string part = GetCSharptype(sp.DataType) +" "+ sp.Name;
                    functionSignature = part + "," + functionSignature;
                }
                functionSignature = functionSignature.TrimEnd(',');
                fstub = fstub.Replace(FUNCTION_PARAMS, functionSignature);
                fstub = fstub.Replace(STOREDPROC_NAME, stdProcname);

                sqlparamstub.AppendLine("");
                foreach (StubParam sp in Parameters)
                {
                    //create sqlparam
                    sqlparamstub.AppendLine("\t\tSqlParameter sqlp_" + sp.Name + " = new SqlParameter(\"@" + sp.Name + "\", SqlDbType." + GetSqlDbType(sp.DataType) + ");");
                    //bind value to sqlparam
                    sqlparamstub.AppendLine("\t\tsqlp_" + sp.Name + ".Value =" + sp.Name + ";");
                    //Add params to sqlparams list
                    sqlparamstub.AppendLine("\t\tsqlparams.Add(sqlp_" + sp.Name + ");");
                }
                fstub = fstub.Replace(FUNCTION_BODY, sqlparamstub.ToString());
                sw.Write(fstub);
                sw.Close();
                fs.Close();
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Works like WriteQueryFunction but uses the scalar template, and the emitted return calls
        /// connection.GetScalarValue rather than GetDataset.
        /// </summary>
        private void WriteScalarFunction()
        {
            string fstub = "";
            string functionSignature = "";
            StringBuilder sqlparamstub = new StringBuilder();
            try
            {
                fstub = GetScalarTemplate();
                fstub = fstub.Replace(FUNCTION_NAME, FunctionName);
                FileStream fs = File.Open(tempfilename, FileMode.Append);
                StreamWriter sw = new StreamWriter(fs);

                foreach (StubParam sp in Parameters)
                {
                    string part = GetCSharptype(sp.DataType) +" "+ sp.Name;
                    functionSignature = part + "," + functionSignature;
                }
                functionSignature = functionSignature.TrimEnd(',');
                fstub = fstub.Replace(FUNCTION_PARAMS, functionSignature);
                fstub = fstub.Replace(STOREDPROC_NAME, stdProcname);

                sqlparamstub.AppendLine("");
                foreach (StubParam sp in Parameters)
                {
                    //create sqlparam
                    sqlparamstub.AppendLine("\t\t\tSqlParameter sqlp_" + sp.Name + " = new SqlParameter(\"@" + sp.Name + "\", SqlDbType." + GetSqlDbType(sp.DataType) + ");");
                    //bind value to sqlparam
                    sqlparamstub.AppendLine("\t\t\tsqlp_" + sp.Name + ".Value =" + sp.Name + ";");
                    //Add params to sqlparams list
                    sqlparamstub.AppendLine("\t\t\tsqlparams.Add(sqlp_" + sp.Name + ");");
                }
                //invoke the executionplan
                sqlparamstub.AppendLine("\t\t\treturn connection.GetScalarValue(\"" + stdProcname + "\", sqlparams);");
                fstub = fstub.Replace(FUNCTION_BODY, sqlparamstub.ToString());
                sw.Write(fstub);
                sw.Close();
                fs.Close();
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Turns an SMO column type into the C# type name written into the signature. Geography,
        /// Geometry and HierarchyId give "unknown", and the three user-defined kinds give
        /// "userdefined", word for word. None and any member not listed give an empty string.
        /// </summary>
        private string GetCSharptype(DataType type)
        {
            string ctype = "";
            // Example: a parameter named total with SMO type BigInt becomes "long total" in the
            // signature.
            switch(type.SqlDataType)
            {
                case SqlDataType.BigInt:
                    ctype = "long";
                    break;
                case SqlDataType.Binary:
                    ctype = "byte[]";
                    break;
                case SqlDataType.Bit:
                    ctype = "bool";
                    break;
                case SqlDataType.Char:
					ctype = "string";
                    break;
                case SqlDataType.Date:
                    ctype = "DateTime";
                    break;
                case SqlDataType.DateTime:
                    ctype = "DateTime";
                    break;
                case SqlDataType.DateTime2:
                    ctype = "DateTime";
                    break;
                case SqlDataType.DateTimeOffset:
                    ctype = "DateTime";
                    break;
                case SqlDataType.Decimal:
                    ctype = "decimal";
                    break;
                case SqlDataType.Float:
                    ctype = "double";
                    break;
                case SqlDataType.Geography:
                    ctype = "unknown";
                    break;
                case SqlDataType.Geometry:
                    ctype = "unknown";
                    break;
                case SqlDataType.HierarchyId:
                    ctype = "unknown";
                    break;
                case SqlDataType.Image:
                    ctype = "byte[]";
                    break;
                case SqlDataType.Int:
                    ctype = "Int32";
                    break;
                case SqlDataType.Money:
                    ctype = "decimal";
                    break;
                case SqlDataType.NChar:
                    ctype = "string";
                    break;
                case SqlDataType.NText:
                    ctype = "string";
                    break;
                case SqlDataType.NVarChar:
                    ctype = "string";
                    break;
                case SqlDataType.NVarCharMax:
                    ctype = "string";
                    break;
                // No type name is set here, so the signature part is just a space followed by the
                // name.
                case SqlDataType.None:
                    break;
                case SqlDataType.Numeric:
                    ctype = "decimal";
                    break;
                case SqlDataType.Real:
                    ctype = "float";
                    break;
                case SqlDataType.SmallDateTime:
                    ctype = "DateTime";
                    break;
                case SqlDataType.SmallInt:
                    ctype = "Int16";
                    break;
                case SqlDataType.SmallMoney:
                    ctype = "decimal";
                    break;
                case SqlDataType.SysName:
                    ctype = "string";
                    break;
                case SqlDataType.Text:
                    ctype = "string";
                    break;
                case SqlDataType.Time:
                    ctype = "DateTime";
                    break;
                case SqlDataType.Timestamp:
                    ctype = "byte[]";
                    break;
                case SqlDataType.TinyInt:
                    ctype = "int";
                    break;
                case SqlDataType.UniqueIdentifier:
                    ctype = "Guid";
                    break;
                case SqlDataType.UserDefinedDataType:
                    ctype = "userdefined";
                    break;
                case SqlDataType.UserDefinedTableType:
                    ctype = "userdefined";
                    break;
                case SqlDataType.UserDefinedType:
                    ctype = "userdefined";
                    break;
                case SqlDataType.VarBinary:
                    ctype = "byte[]";
                    break;
                case SqlDataType.VarBinaryMax:
                    ctype = "byte[]";
                    break;
                case SqlDataType.VarChar:
                    ctype = "string";
                    break;
                case SqlDataType.VarCharMax:
                    ctype = "string";
                    break;
                case SqlDataType.Variant:
                    ctype = "object";
                    break;
                case SqlDataType.Xml:
                    ctype = "string";
                    break;
           }
            return ctype;
        }

        /// <summary>
        /// Names the SqlDbType member for an SMO type. The SMO name is kept where SqlDbType has
        /// a member of the same name.
        /// </summary>
        private string GetSqlDbType(DataType type)
        {
            switch (type.SqlDataType)
            {
                case SqlDataType.NVarCharMax:
                case SqlDataType.SysName:
                    return "NVarChar";
                case SqlDataType.VarCharMax:
                    return "VarChar";
                case SqlDataType.VarBinaryMax:
                    return "VarBinary";
                case SqlDataType.Numeric:
                    return "Decimal";
            }
            // Every member not listed passes through by its enum name. For example,
            // SqlDataType.Int gives "Int", so the emitted code reads SqlDbType.Int.
            return type.SqlDataType.ToString();
        }

        /// <summary>
        /// Reads the template by a path relative to the working directory. The text is added after
        /// two newlines, which separate this stub from the one appended before it in the scratch
        /// file.
        /// </summary>
        private string GetQueryTemplate()
        {
            string cconnstub = "\n\n";
            try
            {
                FileStream fs = File.OpenRead(@"templates\csharptquery.template");
                StreamReader sr = new StreamReader(fs);
                cconnstub += sr.ReadToEnd();
                sr.Close();
                fs.Close();
            }
            catch (Exception exc)
            {
            }
            // If the file can't be read, only the two newlines come back. No placeholder is then
            // found, so the stub appended is those newlines alone.
            return cconnstub;
        }

        /// <summary>
        /// Same as GetQueryTemplate but for the scalar template; on a read failure it also returns
        /// just the two newlines.
        /// </summary>
        private string GetScalarTemplate()
        {
            string cconnstub = "\n\n";
            try
            {
                FileStream fs = File.OpenRead(@"templates\csharptscalar.template");
                StreamReader sr = new StreamReader(fs);
                cconnstub += sr.ReadToEnd();
                sr.Close();
                fs.Close();
            }
            catch (Exception exc)
            {
            }
            return cconnstub;
        }

        /// <summary>
        /// Starts empty rather than with newlines, because this text becomes a whole file of its
        /// own. On a read failure the connection file is written empty.
        /// </summary>
        private string GetBaseConnectionTemplate()
        {
            string cconnstub = "";
            try
            {
                FileStream fs = File.OpenRead(@"templates\connectionbase.template");
                StreamReader sr = new StreamReader(fs);
                cconnstub = sr.ReadToEnd();
                sr.Close();
                fs.Close();
            }
            catch (Exception exc)
            {
            }
            return cconnstub;
        }

        /// <summary>
        /// Same as GetQueryTemplate but for the non-query template, with the same two-newline
        /// prefix and the same fallback.
        /// </summary>
        private string GetNonQueryTemplate()
        {
            string cconnstub = "\n\n";
            try
            {
                FileStream fs = File.OpenRead(@"templates\csharptnonquery.template");
                StreamReader sr = new StreamReader(fs);
                cconnstub += sr.ReadToEnd();
                sr.Close();
                fs.Close();
            }
            catch (Exception exc)
            {
            }
            return cconnstub;
        }

        /// <summary>
        /// Outer template for the class file. It gets CLASS_NAME, NAMESPACE and CLASS_BODY filled
        /// in; a read failure returns an empty string.
        /// </summary>
        private string GetfileTemplate()
        {
            string cconnstub = "";
            try
            {
                FileStream fs = File.OpenRead(@"templates\filebase.template");
                StreamReader sr = new StreamReader(fs);
                cconnstub = sr.ReadToEnd();
                sr.Close();
                fs.Close();
            }
            catch (Exception exc)
            {
            }
            return cconnstub;
        }

        /// <summary>
        /// Returns every stub appended since the last GenerateClass. If the scratch file does not
        /// exist, because no function was written since then, it returns an empty string and the
        /// class body is empty.
        /// </summary>
        private string Gettempstub()
        {
            string tstub = "";
            try
            {
                FileStream fs = File.OpenRead(tempfilename);
                StreamReader sr = new StreamReader(fs);
                tstub = sr.ReadToEnd();
                sr.Close();
                fs.Close();
            }
            catch (Exception exc)
            {
            }
            return tstub;
        }

        /// <summary>
        /// Writes one class holding all pending stubs to FileName, then writes the connection
        /// helper in the same namespace. A file that can't be written throws.
        /// </summary>
        public void GenerateClass(string className, string filenamespace)
        {
            string fstub = "";
            string tempstub = "";
            FileStream fs=null;
            StreamWriter sw=null;

            try
            {
                // The scratch file has to be read before it is deleted; deleting first would leave
                // the class with an empty body.
                fstub = Gettempstub();
                // Deleting here means the next GenerateFunction starts a new scratch file, so
                // stubs are not carried into the next class.
                if (File.Exists(tempfilename))
                    File.Delete(tempfilename);
                tempstub = GetfileTemplate();
                tempstub = tempstub.Replace(CLASS_NAME, className);
                tempstub = tempstub.Replace(NAMESPACE, filenamespace);
                // CLASS_BODY is replaced last. Stub text that happened to contain the class-name
                // or namespace markers is therefore left as it is.
                tempstub = tempstub.Replace(CLASS_BODY, fstub);
                // Create mode overwrites FileName, so saving again gives one copy of the class.
                fs = File.Open(FileName, FileMode.Create);
                sw = new StreamWriter(fs);
                sw.Write(tempstub);
                sw.Close();
                fs.Close();
                // Runs only if the class file was written without an exception. Each call
                // overwrites the connection file.
                GenerateBaseConnectionClass(filenamespace);
            }
            finally
            {
                // The try closes both objects on success. Closing a stream or writer that is
                // already closed is allowed, so this block only matters when an exception skipped
                // those calls.
                if (fs != null)
                    fs.Close();
                if (sw != null)
                    sw.Close();
            }
        }

        /// <summary>
        /// Writes the connection template, with its namespace filled in, to SQLServerConnection.cs
        /// in the working directory, in place of what that file held.
        /// </summary>
        private void GenerateBaseConnectionClass(string classnamespace)
        {
            string fstub = "";
            FileStream fs = null;
            StreamWriter sw = null;

            try
            {
                // The only placeholder filled is NAMESPACE, so the helper compiles in the same
                // namespace as the generated class that calls it.
                fstub = GetBaseConnectionTemplate();
                fstub = fstub.Replace(NAMESPACE, classnamespace);
                // Create mode truncates any file already present, so the file holds only this
                // run's output.
                fs = File.Open(connectionbasefilename, FileMode.Create);
                sw = new StreamWriter(fs);
                sw.Write(fstub);
                sw.Close();
                fs.Close();
            }
            finally
            {
                if (fs != null)
                    fs.Close();
                if (sw != null)
                    sw.Close();
            }
        }

        
        /// <summary>
        /// Holds one parameter of the stub being generated: a name, and the SMO type that both type
        /// mappings read.
        /// </summary>
        public class StubParam
        {
            private string _name;
            private DataType _type;

            public string Name { get { return _name; } set { _name = value; } }
            /// <summary>
            /// Its SqlDataType value drives both GetCSharptype and GetSqlDbType.
            /// </summary>
            public DataType DataType { get { return _type; } set { _type = value; } }
        }
    }
}
