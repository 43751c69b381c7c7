/*
 * Generates the C# source of an ODBC data-access class for one interface by concatenating strings.
 * WriteBeginInterface emits using directives and one return-value struct for each method that does
 * not insert, delete or update. WriteBeginClass emits the class header, connection fields,
 * properties, constructors and the DBConnect/DBClose pair. WriteMethod wraps each generated body
 * between WriteBeginMethod and WriteEndMethod, which declare rv and open try, connect and command
 * blocks that the body writers refer to as cmd. The body writers build SQL with double-quoted
 * identifiers and "?" marks, then add parameters in the same order the marks appear.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

using LANNENEX.SQL;
using LANNENEX.Engine;
using LANNENEX.Interface;

namespace LANNENEX.Code.csharp
{
	/// <summary>
	/// Implementation of interface classes that serve as an interface
	/// between the database and the rest of the program.
	/// </summary>
	public class CCSharpDB : CCSharp
	{
		/// <summary>
		/// Emitted at the top of every generated file, ahead of the interface's own includes. The
		/// generated code needs Data.Common for DbMetaDataCollectionNames, Odbc for the connection
		/// types, IO for the upload and download temp files, and Generic for the List used by list
		/// and composed bodies.
		/// </summary>
		private static string _using =
			"using System;\r\n" +
			"using System.Collections.Generic;\r\n" +
			"using System.Text;\r\n" +
			"using System.Data;\r\n" +
			"using System.Data.Odbc;\r\n" +
			"using System.Data.Common;\r\n" +
			"using System.IO;\r\n";
		/// <summary>
		/// Text assigned as Scale on every generated DateTime parameter, in WriteParameter,
		/// WriteExpressionParameter and WriteUniqueParameter alike.
		/// </summary>
		private string DATETIME_SCALE = "(byte)3";
		
		/// <summary>
		/// Five tabs is the depth inside the command or transaction block opened by
		/// WriteBeginMethod (namespace, class, method, try, using), so operation bodies line up
		/// inside it.
		/// </summary>
		private string codeIndent = "\t\t\t\t\t";
		/// <summary>
		/// Three tabs is the plain method-body depth; WriteComposedCode starts from it and adds or
		/// removes one tab as it opens and closes its own blocks.
		/// </summary>
		private string composedIndent = "\t\t\t";
		
		public CCSharpDB(CIFInterface interf, CCSharpCodeGenerator gen)
			: base(interf, gen)
		{}

		public override string GetNamespace()
		{
			// WriteComposedCode builds the type name of another interface's class from this same
			// Prefix + ".DB." + SafeName pattern, so the two must change together.
			return Interface.Model.ModelInfo.Prefix + ".DB." + Interface.SafeName;
		}
		
		#region Class-wrapper methods
		protected override string WriteBeginInterface()
		{
			// Shared directives first, then one using line for each entry in Interface.Includes,
			// then the base output, then the return structs, in that order.
			string ret = string.Empty;
			ret += _using;
			foreach(string inc in Interface.Includes)
			{
				ret += "using "+inc+";\r\n";
			}
			ret += base.WriteBeginInterface();
			
			// write return set structs
			ret += WriteReturnSetStructs();
			
			return ret;
		}
		
		/// <summary>
		/// Emits the class's doc summary, listing each distinct table, view or custom owner once,
		/// then the class header with its fields, properties, constructors and the
		/// DBConnect/DBClose helpers. Example: methods on table A, table A and view V give two
		/// summary lines, "Table A" and "View V".
		/// </summary>
		protected override string WriteBeginClass()
		{
			string ret = string.Empty;
			ret += "\t/// <summary>\r\n";
			ret += "\t/// Class implementing operations on:\r\n";
			// Owner labels already written; a later method with the same owner adds nothing, so
			// each label appears once in first-seen order.
			List<string> writtenObjects = new List<string>();
			foreach(CIFMethod method in Interface.Methods)
			{
				// A method with neither table nor view set is grouped under this label.
				string owner = "Custom object";
				if(method.Table!=null) owner = "Table "+method.Table.MakeName();
				else if(method.View!=null) owner = "View "+method.View.MakeName();
				if(!writtenObjects.Contains(owner))
				{
					writtenObjects.Add(owner);
					ret += "\t///     "+owner+"\r\n";
				}
			}
			ret += "\t/// </summary>\r\n";

			ret += "\tpublic class "+Interface.SafeName+"\r\n\t{\r\n";
			
			// The generated _odbcUseCount counts nested DBConnect calls, and _odbcCloseAfterUse
			// records whether the outermost DBConnect had to open the connection itself.
			ret += "\t\tprivate string _tempDir = \".\";\r\n";
			ret += "\t\tprivate bool _odbcCloseAfterUse;\r\n";
			ret += "\t\tprivate int _odbcUseCount;\r\n";
			ret += "\t\tprivate OdbcConnection _dbConnection = null;\r\n";
			ret += "\t\tprivate OdbcTransaction _dbTransaction = null;\r\n";
			ret += "\t\tprivate int? _dbTimeout = null;\r\n";
			// Filled lazily by the DataSourceProductName property and reused by IsSqlServer,
			// IsMySql and IsPostgreSql.
			ret += "\t\tprivate string _dataSourceProductName = null;\r\n";

			ret += "\t\tpublic string TempDir\r\n\t\t{\r\n";
			ret += "\t\t\tget { return _tempDir; }\r\n";
			ret += "\t\t\tset { _tempDir = value; }\r\n\t\t}\r\n";
			
			ret += "\t\tpublic OdbcConnection DbConnection\r\n\t\t{\r\n";
			ret += "\t\t\tget { return _dbConnection; }\r\n";
			ret += "\t\t\tset { _dbConnection = value; }\r\n\t\t}\r\n";
			
			ret += "\t\tpublic OdbcTransaction DbTransaction\r\n\t\t{\r\n";
			ret += "\t\t\tget { return _dbTransaction; }\r\n";
			ret += "\t\t\tset { _dbTransaction = value; }\r\n\t\t}\r\n";
			
			ret += "\t\tpublic int? DbTimeout\r\n\t\t{\r\n";
			ret += "\t\t\tget { return _dbTimeout; }\r\n";
			ret += "\t\t\tset { _dbTimeout = value; }\r\n\t\t}\r\n";
			
			// The generated getter reads the DataSourceInformation schema once and takes the
			// DataSourceProductName column of its first row. If that column is missing the field
			// stays null and the schema is queried again on the next access.
			ret += "\t\tpublic string DataSourceProductName\r\n";
			ret += "\t\t{\r\n";
			ret += "\t\t\tget\r\n";
			ret += "\t\t\t{\r\n";
			ret += "\t\t\t\tif (_dataSourceProductName == null)\r\n";
			ret += "\t\t\t\t{\r\n";
			ret += "\t\t\t\t\tDataTable dsiSchema = _dbConnection.GetSchema(DbMetaDataCollectionNames.DataSourceInformation);\r\n";
			ret += "\t\t\t\t\tif (dsiSchema != null && dsiSchema.Columns.Contains(\"DataSourceProductName\"))\r\n";
			ret += "\t\t\t\t\t{\r\n";
			ret += "\t\t\t\t\t\t_dataSourceProductName = dsiSchema.Rows[0].ItemArray[dsiSchema.Columns[\"DataSourceProductName\"].Ordinal] as string;\r\n";
			ret += "\t\t\t\t\t}\r\n";
			ret += "\t\t\t\t}\r\n";
			ret += "\t\t\t\treturn _dataSourceProductName;\r\n";
			ret += "\t\t\t}\r\n";
			ret += "\t\t}\r\n";
			
			// Each dialect check is a lower-case substring match on the product name, and a null
			// name counts as empty, so all three return false when the name is unknown.
			ret += "\t\tpublic bool IsSqlServer {\r\n";
			ret += "\t\t\tget { return (DataSourceProductName ?? \"\").ToLower().Contains(\"sql server\"); }\r\n";
			ret += "\t\t}\r\n";
			
			ret += "\t\tpublic bool IsMySql {\r\n";
			ret += "\t\t\tget { return (DataSourceProductName ?? \"\").ToLower().Contains(\"mysql\"); }\r\n";
			ret += "\t\t}\r\n";
			
			ret += "\t\tpublic bool IsPostgreSql {\r\n";
			ret += "\t\t\tget { return (DataSourceProductName ?? \"\").ToLower().Contains(\"postgre\"); }\r\n";
			ret += "\t\t}\r\n";
			
			// The parameterless constructor leaves the connection null; the string overload wraps
			// the connection string in a new OdbcConnection. Composed bodies use the
			// three-argument overload so that objects of other interfaces share this object's
			// connection, transaction and timeout.
			ret += "\t\tpublic "+Interface.SafeName+"() : this((OdbcConnection)null) { }\r\n";
			ret += "\t\tpublic "+Interface.SafeName+"(string connectionString) : this(new OdbcConnection(connectionString)) { }\r\n";
			
			ret += "\t\tpublic "+Interface.SafeName+"(OdbcConnection dbConnection, int? dbTimeout = null)\r\n\t\t{\r\n";
			
			ret += "\t\t\t_dbConnection = dbConnection;\r\n";
			ret += "\t\t\t_dbTimeout = dbTimeout;\r\n";
			ret += "\t\t}\r\n";
			
			ret += "\t\tpublic "+Interface.SafeName+"(OdbcConnection dbConnection, OdbcTransaction dbTransaction, int? dbTimeout = null)\r\n\t\t\t: this(dbConnection, dbTimeout)\r\n\t\t{\r\n";
			
			ret += "\t\t\t_dbTransaction = dbTransaction;\r\n";
			ret += "\t\t}\r\n";
			
			// Generated DBConnect increments the use count and acts only when it was zero. The
			// assignment inside the condition stores whether the connection was closed, and
			// short-circuiting means nested calls leave that flag as the outermost call set it.
			// Only a connection opened here gets the MySQL ANSI sql_mode, which lets the
			// double-quoted identifiers in all generated SQL parse as names.
			ret += "\t\tprotected void DBConnect()\r\n\t\t{\r\n";
			ret += "\t\t\tif (_odbcUseCount++ == 0 && (_odbcCloseAfterUse = (_dbConnection.State != ConnectionState.Open)))\r\n\t\t\t{\r\n\t\t\t\t_dbConnection.Open();\r\n";
			ret += "\t\t\t\tif (IsMySql)\r\n\t\t\t\t{\r\n";
			ret += "\t\t\t\t\tusing(OdbcCommand cmd = _dbConnection.CreateCommand())\r\n";
			ret += "\t\t\t\t\t{\r\n";
			ret += "\t\t\t\t\t\tif (_dbTransaction != null) cmd.Transaction = _dbTransaction;\r\n";
			ret += "\t\t\t\t\t\tcmd.CommandText = "+StringLiteralise("SET sql_mode = 'ANSI'")+";\r\n";
			ret += "\t\t\t\t\t\tcmd.ExecuteNonQuery();\r\n"+
				"\t\t\t\t\t}\r\n\t\t\t\t}\r\n\t\t\t}\r\n";
			ret += "\t\t}\r\n";
			
			// Generated DBClose closes only when the count drops back to zero and DBConnect was
			// the one that opened the connection. Example: counts go 0 to 1 (open), 1 to 2, 2 to 1
			// (kept), 1 to 0 (closed); a connection passed in already open is never closed here.
			ret += "\t\tprotected void DBClose() { if (--_odbcUseCount == 0 && _odbcCloseAfterUse) _dbConnection.Close(); }\r\n";
			
			return ret;
		}
		
		/// <summary>
		/// Insert, delete and update methods return a plain integer, so only the other operations
		/// get a struct. Download adds transactionId and endOfTransaction, upload adds
		/// transactionId and totalBytesUploaded, and any other method with no out args gets the
		/// placeholder methodReturnsNothing. Every struct then gets one field per out arg, so a
		/// download struct also carries its large column's field.
		/// </summary>
		protected string WriteReturnSetStructs()
		{
			string ret = string.Empty;
			foreach(CIFMethod method in Interface.Methods)
			{
				if(method.Operation!=EOperation.opNew &&
				   method.Operation!=EOperation.opDelete &&
				   method.Operation!=EOperation.opSet)
				{
					ret += "\t/// <summary>\r\n";
					ret += "\t/// Return value from method "+method.SafeName+"\r\n";
					ret += "\t/// </summary>\r\n";
					// The same ReturnValueTypeName is used by the list and composed writers for
					// their List and row variables, so the names must stay in step.
					ret += "\tpublic struct "+method.ReturnValueTypeName()+"\r\n\t{\r\n";
					if(method.Operation==EOperation.opDownload)
					{
						ret += "\t\tpublic string transactionId;\r\n";
						ret += "\t\tpublic bool endOfTransaction;\r\n";
					}
					else if(method.Operation==EOperation.opUpload)
					{
						ret += "\t\tpublic string transactionId;\r\n";
						ret += "\t\tpublic int totalBytesUploaded;\r\n";
					}
					else if(method.OutArgs.Count==0)
					{
						// void function
						ret += "\t\tpublic int methodReturnsNothing;\r\n";
					}
					foreach(CIFParameter arg in method.OutArgs)
					{
						ret += "\t\tpublic "+EDataTypeToCSharp(arg.DataType, arg.IsNullable)+" "+arg.SafeName+";\r\n";
					}
					ret += "\t}\r\n";
				}
			}
			return ret;
		}
		
		protected override string WriteMethod(CIFMethod method)
		{
			// Doc comment first, then the signature and wrapper opening, the operation body, and
			// the wrapper closing whose braces match WriteBeginMethod.
			string ret = string.Empty;
			ret += WriteMethodComment(method);
			ret += WriteBeginMethod(method);
			switch(method.Operation)
			{
				case EOperation.opNew:
					ret += WriteNewMethodCode(method);
					break;
				case EOperation.opDelete:
					ret += WriteDeleteMethodCode(method);
					break;
				case EOperation.opGet:
					ret += WriteGetMethodCode(method);
					break;
				case EOperation.opSet:
					ret += WriteSetMethodCode(method);
					break;
				case EOperation.opDownload:
					ret += WriteDownloadMethodCode(method);
					break;
				case EOperation.opUpload:
					ret += WriteUploadMethodCode(method);
					break;
				case EOperation.opList:
					ret += WriteListMethodCode(method);
					break;
				default:
					// Operations not listed above dispatch on method type; a method that is
					// neither custom nor composed gets only the wrapper and returns rv as
					// initialised.
					if(method.Type==EIFMethodType.Custom)
					{
						ret += WriteCustomCode(method);
					}
					else if(method.Type==EIFMethodType.Composed)
					{
						ret += WriteComposedCode(method);
					}
					break;
			}
			ret += WriteEndMethod(method);
			return ret;
		}
		
		public override string WriteEndClass()
		{
			string ret = string.Empty;
			ret += base.WriteEndClass();
			return ret;
		}
		
		public override string WriteEndInterface()
		{
			string ret = string.Empty;
			ret += base.WriteEndInterface();
			return ret;
		}
		#endregion
		
		#region Method parts
		/// <summary>
		/// Builds the generated XML doc comment. The description has every \r removed and each \n
		/// turned into a new "///" line, so "a\r\nb" becomes two doc lines "a" and "b". A summary
		/// sentence follows, chosen by owner (table and operation, view, composition, or custom),
		/// then param and returns tags.
		/// </summary>
		protected string WriteMethodComment(CIFMethod method)
		{
			string ret = string.Empty;
			ret += "\t\t/// <summary>\r\n";
			if(!string.IsNullOrEmpty(method.Description))
			{
				ret += "\t\t/// "+method.Description.Replace("\r", "").Replace("\n", "\r\n\t\t/// ")+"\r\n";
			}
			
			ret += "\t\t/// ";
			if(method.Table!=null)
			{
				switch(method.Operation)
				{
					case EOperation.opNew:
						ret += "insert a row in table "+method.Table.MakeName();
						break;
					case EOperation.opDelete:
						ret += "delete a row from table "+method.Table.MakeName();
						break;
					case EOperation.opGet:
						ret += "select a row from table "+method.Table.MakeName();
						break;
					case EOperation.opSet:
						ret += "update a row in table "+method.Table.MakeName();
						break;
					case EOperation.opList:
						ret += "select a set of rows from table "+method.Table.MakeName();
						break;
					case EOperation.opUpload:
						ret += "update a large column of a row in table "+method.Table.MakeName();
						break;
					case EOperation.opDownload:
						ret += "select a large column of a row in table "+method.Table.MakeName();
						break;
				}
			}
			else if(method.View!=null)
			{
				ret += "select a set of rows from view "+method.View.MakeName();
			}
			else if(method.Composition!=null)
			{
				// For a composition the summary names each call's method, comma-separated, with "
				// in a transaction" added when the method runs as one.
				ret += "runs a sequence of connected methods" + (method.RunAsTransaction ? " in a transaction" : "") + ": ";
				for(int idx=0; idx<method.Composition.Calls.Count; idx++)
				{
					ret += (idx == 0 ? "" : ", ") + method.Composition.Calls[idx].MethodName;
				}
				
			}
			else
			{
				ret += "perform custom defined operations";
			}
			
			ret += ".\r\n";
			
			ret += "\t\t/// </summary>\r\n";
			// These parameter names must match those the generated bodies read: maxRowsToReturn
			// and the extended* names in list code, transactionId, startReadingAt and
			// maxBytesToRead in upload and download code.
			if(method.Operation==EOperation.opList)
			{
				ret += "\t\t/// <param name=\"maxRowsToReturn\">Max number of rows to return. If null or 0 all rows are returned.</param>\r\n";
				if(method.ExtendedQuery)
				{
					ret += "\t\t/// <param name=\"extendedCriteria\">Statement appended to the end of the WHERE-clause</param>\r\n";
					ret += "\t\t/// <param name=\"extendedParameters\">Values bound to the query (?) marks in <code>extendedCriteria</code></param>\r\n";
					ret += "\t\t/// <param name=\"extendedSortOrder\">Statement appended to the end of the ORDER BY-clause</param>\r\n";
				}
			}
			else if(method.Operation==EOperation.opUpload)
			{
				ret += "\t\t/// <param name=\"transactionId\"></param>\r\n";
				ret += "\t\t/// <param name=\"endOfTransaction\"></param>\r\n";
			}
			else if(method.Operation==EOperation.opDownload)
			{
				ret += "\t\t/// <param name=\"transactionId\"></param>\r\n";
				ret += "\t\t/// <param name=\"startReadingAt\"></param>\r\n";
				ret += "\t\t/// <param name=\"maxBytesToRead\"></param>\r\n";
			}
			else if(method.Type==EIFMethodType.Composed && method.ReturnsArray())
			{
				ret += "\t\t/// <param name=\"maxRowsToReturn\">Max number of rows to return. If null or 0 all rows are returned.</param>\r\n";
			}
			foreach(CIFParameter param in method.InArgs)
			{
				ret += "\t\t/// <param name=\"" + param.SafeName + "\"></param>\r\n";
			}
			
			ret += "\t\t/// <returns>";
			// Insert and delete/update methods return a plain number, matching the structs skipped
			// by WriteReturnSetStructs; all others reuse the return type text.
			if(method.Operation==EOperation.opNew)
			{
				ret += "The integer ID of the new object.";
			}
			else if(method.Operation==EOperation.opDelete || method.Operation==EOperation.opSet)
			{
				ret += "Number of affected rows.";
			}
			else
			{
				ret += WriteReturnValue(method);
			}
			ret += "</returns>\r\n";
			return ret;
		}

		/// <summary>
		/// Declares rv from WriteInitReturnValue, then for methods needing a connection opens try,
		/// calls DBConnect and opens one using block. In the transaction case the block owns a new
		/// transaction stored through the DbTransaction property; otherwise it owns a command named
		/// cmd with the optional timeout and current transaction. DBConnect sits inside try because
		/// it has already incremented the use count before Open can throw, and the finally written
		/// by WriteEndMethod must balance it.
		/// </summary>
		protected string WriteBeginMethod(CIFMethod method)
		{
			string ret = string.Empty;
			ret += "\t\tpublic "+WriteReturnValue(method) + " " + method.SafeName + "(" + WriteArgumentList(method) + ")\r\n\t\t{\r\n";
			ret +=
				"\t\t\t" + WriteReturnValue(method) + " rv = " + WriteInitReturnValue(method) + ";\r\n";
			
			if(method.RequiresConnection())
			{
				ret += "\t\t\ttry\r\n";
				ret += "\t\t\t{\r\n";
				ret +=
					"\t\t\t\tDBConnect();\r\n";
				if(method.RunAsTransaction)
				{
					ret +=
						"\t\t\t\tusing (DbTransaction = DbConnection.BeginTransaction())\r\n";
					ret +=
						"\t\t\t\t{\r\n";
				}
				else
				{
					ret +=
						"\t\t\t\tusing (OdbcCommand cmd = _dbConnection.CreateCommand())\r\n";
					ret +=
						"\t\t\t\t{\r\n";
					ret +=
						"\t\t\t\t\tif (_dbTimeout.HasValue) cmd.CommandTimeout = _dbTimeout.Value;\r\n";
					ret +=
						"\t\t\t\t\tif (_dbTransaction != null) cmd.Transaction = _dbTransaction;\r\n";
				}
			}
			
			return ret;
		}
		
		/// <summary>
		/// Closes the using block and try, then in finally clears DbTransaction for transaction
		/// methods before DBClose, so later commands on the same object do not pick up a disposed
		/// transaction. The return of rv is written for every method.
		/// </summary>
		protected string WriteEndMethod(CIFMethod method)
		{
			string ret = string.Empty;
			if(method.RequiresConnection())
			{
				ret +=
					"\t\t\t\t}\r\n";
				ret +=
					"\t\t\t}\r\n";
				ret +=
					"\t\t\tfinally\r\n";
				ret +=
					"\t\t\t{\r\n";
				
				if(method.RunAsTransaction)
				{
					ret +=
						"\t\t\t\tDbTransaction = null;\r\n";
				}
				
				ret +=
					"\t\t\t\tDBClose();\r\n";
				ret +=
					"\t\t\t}\r\n";
			}
			
			ret += "\t\t\treturn rv;\r\n\t\t}\r\n";
			return ret;
		}
		#endregion
		
		/// <summary>
		/// Builds an INSERT from the in-args that map to columns, binds them, and emits code that
		/// reads back the new row's ID into rv.
		/// </summary>
		protected string WriteNewMethodCode(CIFMethod method)
		{
			string ret = string.Empty;
			string columns = string.Empty;
			string values = string.Empty;
			// With manualDefaults every table column starts here and supplied ones are removed
			// below; those left with a non-empty Default get that text inlined. Example: table a,
			// b, c where c has Default 0, args for a and b give ("a","b","c") VALUES(?,?,0).
			// Without manualDefaults the list is empty and no defaults are written.
			List<CSQLColumn> incompleteOperationColumns = GeneratorProperties.manualDefaults ?
				new List<CSQLColumn>(method.Table.Columns) :
				new List<CSQLColumn>();
			
			foreach(CIFParameter arg in method.InArgs)
			{
				if(arg.Column!=null)
				{
					columns += (columns==string.Empty ? "" : ",") + "\"" + arg.Column.MakeName() + "\"";
					values += values==string.Empty ? "?" : ",?";
					incompleteOperationColumns.Remove(arg.Column);
				}
			}
			
			// Defaults are inlined as literal text rather than "?" marks, so no parameter is added
			// for them and the positional binding below still lines up with the marks.
			foreach(CSQLColumn column in incompleteOperationColumns)
			{
				if(column.Default!=null && !string.Empty.Equals(column.Default))
				{
					string idef = column.Default;
					columns += (columns==string.Empty ? "" : ",") + "\"" + column.MakeName() + "\"";
					if(!string.Empty.Equals(values))
					{
						values += ",";
					}
					values += idef;
				}
			}
			
			// When no column is named at all, MySQL needs its "() VALUES()" form while other
			// databases get the standard DEFAULT VALUES.
			if(string.Empty.Equals(columns))
			{
				ret +=
					codeIndent + "if (IsMySql)\r\n" +
					codeIndent + "\tcmd.CommandText = " + StringLiteralise("INSERT INTO \"" + method.Table.MakeName() + "\"() VALUES()") + ";\r\n" +
					codeIndent + "else\r\n" +
					codeIndent + "\tcmd.CommandText = " + StringLiteralise("INSERT INTO \"" + method.Table.MakeName() + "\" DEFAULT VALUES") + ";\r\n";
			}
			else
			{
				ret +=
					codeIndent + "cmd.CommandText = " + StringLiteralise("INSERT INTO \"" + method.Table.MakeName() + "\"(" + columns + ") VALUES(" + values + ")") + ";\r\n";
			}
			
			// The ID is fetched in the same command on SQL Server (SCOPE_IDENTITY, converted to
			// bigint or int by IntegerSize) and on PostgreSQL (lastval). MySQL gets nothing
			// appended and is handled by the separate LAST_INSERT_ID command below.
			ret +=
				codeIndent + "if (IsSqlServer)\r\n" +
				codeIndent + "\tcmd.CommandText += " + StringLiteralise(" SELECT convert(" + (method.Model.ModelInfo.IntegerSize == 64 ? "bigint" : "int") + ",SCOPE_IDENTITY())") + ";\r\n" +
				codeIndent + "else if (IsPostgreSql)\r\n" +
				codeIndent + "\tcmd.CommandText += " + StringLiteralise("; SELECT lastval();") + ";\r\n";
			
			// Parameters follow InArgs order, and WriteParameter skips args without a column
			// exactly as the column loop did, so they match the "?" marks position by position as
			// ODBC binds them.
			foreach(CIFParameter arg in method.InArgs)
			{
				ret += WriteParameter(arg, codeIndent);
			}
			
			// MySQL runs the insert, then LAST_INSERT_ID on a second command in the same
			// transaction; the others read the appended SELECT. A NULL result becomes 0, an Int64
			// field is read with GetInt64 and anything else with GetInt32, and both are cast to
			// the ID type. A resulting 0 throws.
			ret +=
				codeIndent + "if (IsMySql)\r\n" +
				codeIndent + "{\r\n" +
				
				codeIndent + "	cmd.ExecuteNonQuery();\r\n" +
				
				codeIndent + "	using (OdbcCommand cmdid = _dbConnection.CreateCommand())\r\n" +
				codeIndent + "	{\r\n" +
				codeIndent + "		if (_dbTransaction != null) cmdid.Transaction = _dbTransaction;\r\n" +
				codeIndent + "		cmdid.CommandText = \"SELECT LAST_INSERT_ID()\";\r\n" +
				codeIndent + "		using (OdbcDataReader dri = cmdid.ExecuteReader())\r\n" +
				codeIndent + "		{\r\n" +
				codeIndent + "			dri.Read();\r\n" +
				codeIndent + "			rv = (dri.IsDBNull(0) ? 0 : (typeof(long).Equals(dri.GetFieldType(0)) ? (" + EDataTypeToCSharp(EDataType.dtID, false) + ")dri.GetInt64(0) : (" + EDataTypeToCSharp(EDataType.dtID, false) + ")dri.GetInt32(0)));\r\n" +
				codeIndent + "		}\r\n" +
				codeIndent + "	}\r\n" +
				codeIndent + "}\r\n" +
				
				codeIndent + "else // not mysql\r\n" +
				codeIndent + "{\r\n" +
				
				codeIndent + "	using (OdbcDataReader dri = cmd.ExecuteReader())\r\n" +
				codeIndent + "	{\r\n" +
				codeIndent + "		dri.Read();\r\n" +
				codeIndent + "		rv = (dri.IsDBNull(0) ? 0 : (typeof(long).Equals(dri.GetFieldType(0)) ? (" + EDataTypeToCSharp(EDataType.dtID, false) + ")dri.GetInt64(0) : (" + EDataTypeToCSharp(EDataType.dtID, false) + ")dri.GetInt32(0)));\r\n" +
				codeIndent + "	}\r\n" +
				codeIndent + "}\r\n" +
				
				codeIndent + "if (rv == 0) throw new Exception(\"Insert operation failed!\");\r\n";

			return ret;
		}
		
		/// <summary>
		/// Emits a select of the out-arg columns filtered by the unique in-arg's column. The
		/// sequence backslash-quote appears as an escaped quote inside the generated string
		/// literal, so the SQL itself has double-quoted identifiers. WriteReadRow reads ordinal i
		/// for OutArgs[i], so the select list is built in OutArgs order.
		/// </summary>
		protected string WriteGetMethodCode(CIFMethod method)
		{
			string ret = string.Empty;
			ret +=
				codeIndent + "cmd.CommandText = \"select ";
			
			string columns = string.Empty;
			foreach(CIFParameter arg in method.OutArgs)
			{
				if(arg.Column!=null)
				{
					columns += (columns==string.Empty ? "\\\"" : ",\\\"") + arg.Column.MakeName() + "\\\"";
				}
			}
			ret += columns;
			
			ret +=
				" from \\\"" + method.Table.MakeName() + "\\\" where \\\"" + WriteUniqueParameterColumn(method) + "\\\"= ?\";\r\n";
			ret += WriteUniqueParameter(method, codeIndent);
			ret +=
				codeIndent + "cmd.Connection = _dbConnection;\r\n";

			ret +=
				codeIndent + "using (OdbcDataReader dr = cmd.ExecuteReader())\r\n";
			ret +=
				codeIndent + "{\r\n";

			// drctr counts rows while each row overwrites rv; any count other than exactly one
			// throws.
			ret +=
				codeIndent + "	int drctr = 0;\r\n";
			ret +=
				codeIndent + "	while (dr.Read())\r\n";
			ret +=
				codeIndent + "	{\r\n";

			ret +=
				codeIndent + "		drctr++;\r\n";
			ret += WriteReadRow(method, "rv", codeIndent+"\t\t");
			
			ret +=
				codeIndent + "	}\r\n";
			
			ret +=
				codeIndent + "	if (drctr != 1) throw new Exception(\"Operation selected no rows!\");\r\n";
			
			ret +=
				codeIndent + "}\r\n";
			
			return ret;
		}
		
		/// <summary>
		/// Deletes by the table's ID column, bound by WriteIDParameter, and throws unless exactly
		/// one row was affected; rv keeps that count.
		/// </summary>
		protected string WriteDeleteMethodCode(CIFMethod method)
		{
			string ret = string.Empty;
			
			ret +=
				codeIndent + "cmd.CommandText = \"delete from \\\"" + method.Table.MakeName() + "\\\" where \\\"" + method.Table.GetID().MakeName() + "\\\" = ?\";\r\n";
			ret += WriteIDParameter(method, codeIndent);
			ret +=
				codeIndent + "cmd.Connection = _dbConnection;\r\n";

			ret +=
				codeIndent + "rv = cmd.ExecuteNonQuery();\r\n";
			
			ret +=
				codeIndent + "if (rv != 1) throw new Exception(\"Delete resulted in \" + rv.ToString() + \" objects being deleted!\");\r\n";
			
			return ret;
		}
		
		/// <summary>
		/// Emits an UPDATE setting every non-ID in-arg column and filtering on the ID column.
		/// Non-ID parameters are added in the SET order and the ID last to match the final mark.
		/// Example: args id, name, age give SET "name"=?,"age"=? WHERE "id" = ?, bound as name,
		/// age, c_id. Anything but one affected row throws.
		/// </summary>
		protected string WriteSetMethodCode(CIFMethod method)
		{
			string ret = string.Empty;
			ret +=
				codeIndent + "cmd.CommandText = \"update \\\"" + method.Table.MakeName() + "\\\" set ";
			
			string columns = string.Empty;
			foreach(CIFParameter arg in method.InArgs)
			{
				if(!arg.IsID)
				{
					if(arg.Column!=null)
					{
						columns += (columns==string.Empty ? "" : ",") + "\\\"" + arg.Column.MakeName() + "\\\"=?";
					}
				}
			}
			ret += columns;
			
			ret +=
				" where \\\"" + method.Table.GetID().MakeName() + "\\\" = ?\";\r\n";
			
			foreach(CIFParameter arg in method.InArgs)
			{
				if(!arg.IsID)
				{
					ret += WriteParameter(arg, codeIndent);
				}
			}
			
			ret += WriteIDParameter(method, codeIndent);
			ret +=
				codeIndent + "cmd.Connection = _dbConnection;\r\n";
			
			ret +=
				codeIndent + "rv = cmd.ExecuteNonQuery();\r\n";
			
			ret +=
				codeIndent + "if (rv != 1) throw new Exception(\"Update resulted in \" + rv.ToString() + \" objects being updated!\");\r\n";
			
			return ret;
		}
		
		/// <summary>
		/// Emits a row-set select over a table or view with optional static filter and order,
		/// run-time criteria and sort order, and a row limit, then reads every row into an array of
		/// the return struct.
		/// </summary>
		protected string WriteListMethodCode(CIFMethod method)
		{
			string ret = string.Empty;
			// The generated code lower-cases the caller's criteria and sort text, then replaces
			// each quoted lower-case column name (or "id" for a column with no name) by the quoted
			// MakeName form. Example: criteria \"Age\" > ? becomes \"age\" > ? and then the quoted
			// generated column name.
			if(method.ExtendedQuery)
			{
				string replaceExpr = string.Empty;
				if(method.Table!=null)
				{
					foreach(CSQLColumn col in method.Table.Columns)
					{
						replaceExpr += ".Replace(\"\\\"" + (string.IsNullOrEmpty(col.Name) ? "id" : col.Name.ToLower()) + "\\\"\", \"\\\"" + col.MakeName() + "\\\"\")";
					}
				}
				ret +=
					codeIndent + "string runTimeCriteria = (extendedCriteria != null ? extendedCriteria.ToLower() : string.Empty)" + replaceExpr + ";\r\n" +
					codeIndent + "string runTimeSortOrder = (extendedSortOrder != null ? extendedSortOrder.ToLower() : string.Empty)" + replaceExpr + ";\r\n";
			}
			
			// base query
			
			string columns = string.Empty;
			foreach(CIFParameter arg in method.OutArgs)
			{
				if(arg.Column!=null)
				{
					columns += (columns==string.Empty ? " " : ", ") + "\"" + arg.Column.MakeName() + "\"";
				}
				else if(arg.ViewColumn!=null)
				{
					columns += (columns==string.Empty ? " " : ", ") + "\"" + arg.ViewColumn.Name + "\"";
				}
			}
			
			// The select list starts with a space, so "SELECT" + from reads correctly; a method
			// with neither table nor view falls back to a placeholder table name.
			string from = columns + " FROM \"" + (method.Table!=null ? method.Table.MakeName() : method.View!=null ? method.View.MakeName() : "NO_SUCH_TABLE")+"\"";
			if(!string.IsNullOrEmpty(method.FilterBy)) {
				from += " WHERE "+method.GetReplacedValue(method.FilterBy, false);
			}
			
			// conditions to add
			
			string runTimeCriteria = string.Empty;
			string runTimeSortOrder = string.Empty;
			string orderBy = string.Empty;
			
			if(method.ExtendedQuery)
			{
				// This local holds C# expression text appended to the generated literal; at run
				// time it adds nothing for empty criteria, otherwise " where (...)" or " and
				// (...)" depending on whether a static filter already opened the WHERE clause.
				runTimeCriteria = " + (string.IsNullOrEmpty(runTimeCriteria) ? \"\" : \"" + (string.IsNullOrEmpty(method.FilterBy)?" where ":" and ") + "(\" + runTimeCriteria + \")\")";
			}
			if(!string.IsNullOrEmpty(method.OrderBy)) {
				orderBy = " + " + StringLiteralise(" ORDER BY "+method.GetReplacedValue(method.OrderBy, true));
			}
			if(method.ExtendedQuery)
			{
				// Run-time sort text starts its own ORDER BY only when no static OrderBy exists;
				// otherwise it is appended after a comma.
				runTimeSortOrder = " + (string.IsNullOrEmpty(runTimeSortOrder) ? \"\" : \"" + (string.IsNullOrEmpty(method.OrderBy) ? " order by " : ", ") + "\" + runTimeSortOrder)";
			}

			// select with limit clause
			
			ret +=
				codeIndent + "if (maxRowsToReturn.HasValue && maxRowsToReturn.Value > 0)\r\n" +
				codeIndent + "{\r\n" +

				codeIndent + "	if (IsSqlServer)\r\n" +
				codeIndent + "		cmd.CommandText = \"SELECT TOP \" + maxRowsToReturn.Value + " + StringLiteralise(from) + runTimeCriteria + orderBy + runTimeSortOrder + ";\r\n" +
				
				codeIndent + "	else\r\n" +
				codeIndent + "		cmd.CommandText = " + StringLiteralise("SELECT" + from) + runTimeCriteria + orderBy + runTimeSortOrder + " + \" LIMIT \" + maxRowsToReturn.Value;\r\n" +
				
				codeIndent + "}\r\n";
			
			// unlimited select
			
			ret +=
				codeIndent + "else // no limit\r\n" +
				
				codeIndent + "	cmd.CommandText = " + StringLiteralise("SELECT" + from) + runTimeCriteria + orderBy + runTimeSortOrder + ";\r\n";
			
			// Bind values are numbered from 1 and added before the extended parameters because the
			// static filter's marks come before the run-time criteria's marks in the SQL.
			for(int idx=0; idx<method.Bind.Count; idx++)
			{
				ret += WriteExpressionParameter(idx+1, method.Bind[idx], codeIndent);
			}
			if(method.ExtendedQuery)
			{
				// Every extended parameter is bound as NVarChar in array order, matching the marks
				// in extendedCriteria.
				ret +=
					codeIndent + "for(int i=0; i<extendedParameters.Length; i++)\r\n"+
					codeIndent + "{\r\n"+
					codeIndent + "	cmd.Parameters.Add(\"@ExtendedParam_\"+i.ToString(),OdbcType.NVarChar);\r\n"+
					codeIndent + "	cmd.Parameters[\"@ExtendedParam_\"+i.ToString()].Value = (object)extendedParameters[i];\r\n"+
					codeIndent + "}\r\n";
			}
			
			ret +=
				codeIndent + "using (OdbcDataReader dr = cmd.ExecuteReader())\r\n";
			ret +=
				codeIndent + "{\r\n";
			
			// An empty result leaves rv as an empty array, not null.
			ret +=
				codeIndent + "	List<" + method.ReturnValueTypeName() + "> rvl = new List<" + method.ReturnValueTypeName() + ">();\r\n";
			ret +=
				codeIndent + "	while (dr.Read())\r\n";
			ret +=
				codeIndent + "	{\r\n";
			
			ret +=
				codeIndent + "		" + method.ReturnValueTypeName() + " cr = new " + method.ReturnValueTypeName() + "();\r\n";
			
			ret += WriteReadRow(method, "cr", codeIndent+"\t\t");

			ret +=
				codeIndent + "		rvl.Add(cr);\r\n";
			ret +=
				codeIndent + "	}\r\n";
			
			ret +=
				codeIndent + "	rv = rvl.ToArray();\r\n";
			
			ret +=
				codeIndent + "}\r\n";
			
			return ret;
		}
		
		/// <summary>
		/// Emits a chunked upload through a temp file in TempDir named by the transaction id. An
		/// empty id starts a new GUID file; a non-empty id must name an existing file and is
		/// reduced to its file-name part. Each call appends its chunk and reports the file length;
		/// with endOfTransaction the whole file is written to the large column and the file
		/// deleted. Example: chunks of 100, 100 and 50 bytes report 100, 200 and 250.
		/// </summary>
		protected string WriteUploadMethodCode(CIFMethod method)
		{
			string ret = string.Empty;
			CIFParameter largeParameter = GetLargeParameter(method, method.InArgs);
			
			ret +=
				codeIndent + "if(transactionId==null || transactionId==string.Empty)\r\n";
			ret +=
				codeIndent + "{\r\n";
			ret +=
				codeIndent + "	rv.transactionId = Guid.NewGuid().ToString();\r\n";
			ret +=
				codeIndent + "}\r\n";
			
			ret +=
				codeIndent + "else if(!File.Exists(TempDir+\"/\"+Path.GetFileName(transactionId)))\r\n";
			ret +=
				codeIndent + "{\r\n";
			ret +=
				codeIndent + "	throw new FileNotFoundException(\"Transaction \" + transactionId.ToString() + \" not running!\");\r\n";
			ret +=
				codeIndent + "}\r\n";
			
			ret +=
				codeIndent + "else\r\n";
			ret +=
				codeIndent + "{\r\n";
			ret +=
				codeIndent + "	rv.transactionId = Path.GetFileName(transactionId);\r\n";
			ret +=
				codeIndent + "}\r\n";
			
			// FileMode.Append creates the file on the first call; a null chunk appends nothing but
			// still reports the current length, cast to int.
			ret +=
				codeIndent + "using (FileStream writeFS = File.Open(TempDir+\"/\"+rv.transactionId, FileMode.Append, FileAccess.Write))\r\n" +
				codeIndent + "{\r\n" +
				codeIndent + "	if (" + largeParameter.SafeName + "!=null)\r\n" +
				codeIndent + "	{\r\n" +
				codeIndent + "		writeFS.Write(" + largeParameter.SafeName + ", 0, " + largeParameter.SafeName + ".Length);\r\n" +
				codeIndent + "	}\r\n" +
				codeIndent + "	rv.totalBytesUploaded = (int)writeFS.Length;\r\n" +
				codeIndent + "}\r\n";
			
			ret +=
				codeIndent + "if(endOfTransaction==true)\r\n";
			ret +=
				codeIndent + "{\r\n";
			ret +=
				codeIndent + "	using (FileStream readFS = File.Open(TempDir+\"/\"+rv.transactionId, FileMode.Open, FileAccess.Read))\r\n";
			ret +=
				codeIndent + "	{\r\n";
			// The whole file is read into one buffer; an empty file stores DBNull instead of an
			// empty array, and the update must affect exactly one row or it throws.
			ret +=
				codeIndent + "		byte[] buf = new byte[readFS.Length];\r\n";
			ret +=
				codeIndent + "		if (readFS.Read(buf, 0, buf.Length) != buf.Length) throw new Exception(\"Upload transaction failed!\");\r\n";
			ret +=
				codeIndent + "		cmd.CommandText = \"update \\\"" + method.Table.MakeName() + "\\\" set \\\"" + largeParameter.Column.MakeName() + "\\\"=? where \\\"" + method.Table.GetID().MakeName() + "\\\" = ?\";\r\n";
			ret +=
				codeIndent + "		cmd.Parameters.Add(\"" + largeParameter.Column.MakeName() + "\"," + EDataTypeToODBC(largeParameter.DataType) + ");\r\n";
			ret +=
				codeIndent + "		cmd.Parameters[\"" + largeParameter.Column.MakeName() + "\"].Value = (buf.Length > 0 ? (object)buf : DBNull.Value);\r\n";
			ret += WriteIDParameter(method, codeIndent+"\t\t");
			ret +=
				codeIndent + "		cmd.Connection = _dbConnection;\r\n";
			ret +=
				codeIndent + "		int rowsAffected = cmd.ExecuteNonQuery();\r\n";
			ret +=
				codeIndent + "		if (rowsAffected != 1) throw new Exception(\"Upload resulted in \" + rowsAffected.ToString() + \" objects being updated!\");\r\n";
			ret +=
				codeIndent + "	}\r\n";
			// The delete follows the update, so an exception from the update leaves the temp file
			// in place.
			ret +=
				codeIndent + "	File.Delete(TempDir+\"/\"+rv.transactionId);\r\n";
			ret +=
				codeIndent + "}\r\n";
			
			return ret;
		}
		
		/// <summary>
		/// Emits a chunked download through a temp file. The first call (empty id) creates a GUID
		/// file holding the large column of the row with the given ID, left empty when no row
		/// matches or the value is NULL. Every call then returns up to maxBytesToRead bytes from
		/// startReadingAt, and the file is deleted once a read comes back short.
		/// </summary>
		protected string WriteDownloadMethodCode(CIFMethod method)
		{
			string ret = string.Empty;
			CIFParameter largeParameter = GetLargeParameter(method, method.OutArgs);
			
			ret +=
				codeIndent + "if(transactionId==null || transactionId==string.Empty)\r\n";
			ret +=
				codeIndent + "{\r\n";
			ret +=
				codeIndent + "	rv.transactionId = Guid.NewGuid().ToString();\r\n";
			
			ret +=
				codeIndent + "	using (FileStream writeFS = File.Open(TempDir+\"/\"+rv.transactionId, FileMode.OpenOrCreate, FileAccess.Write))\r\n" +
				codeIndent + "	{\r\n";
			ret +=
				codeIndent + "		cmd.CommandText = \"select \\\"" + largeParameter.Column.MakeName() + "\\\" from \\\"" + method.Table.MakeName() + "\\\" where \\\"" + method.Table.GetID().MakeName() + "\\\" = ?\";\r\n";
			
			ret += WriteIDParameter(method, codeIndent+"\t\t");
			ret +=
				codeIndent + "		cmd.Connection = _dbConnection;\r\n";
			
			ret +=
				codeIndent + "		using (OdbcDataReader dr = cmd.ExecuteReader())\r\n";
			ret +=
				codeIndent + "		{\r\n";
			ret +=
				codeIndent + "			if(dr.Read())\r\n";
			ret +=
				codeIndent + "			{\r\n";
			ret +=
				codeIndent + "				if(!dr.IsDBNull(0))\r\n";
			ret +=
				codeIndent + "				{\r\n";
			ret +=
				codeIndent + "					byte[] writeBuf = (byte[])dr.GetValue(0);\r\n";
			ret +=
				codeIndent + "					writeFS.Write(writeBuf, 0, writeBuf.Length);\r\n";
			ret +=
				codeIndent + "				}\r\n";
			ret +=
				codeIndent + "			}\r\n";
			ret +=
				codeIndent + "		}\r\n";
			ret +=
				codeIndent + "	}\r\n";
			ret +=
				codeIndent + "}\r\n";

			ret +=
				codeIndent + "else\r\n";
			ret +=
				codeIndent + "{\r\n";
			ret +=
				codeIndent + "	rv.transactionId = Path.GetFileName(transactionId);\r\n";
			ret +=
				codeIndent + "}\r\n";
			
			ret +=
				codeIndent + "using (FileStream readFS = File.Open(TempDir+\"/\"+rv.transactionId, FileMode.Open, FileAccess.Read))\r\n" +
				codeIndent + "{\r\n";
			// The start offset is clamped to the range 0 to file length, and the buffer holds at
			// least one byte. Example: a 250-byte file read 100 at a time returns 100, 100, then
			// 50 with endOfTransaction set. A 200-byte file needs a third call at offset 200 that
			// returns 0 bytes and ends the transaction.
			ret +=
				codeIndent + "	long cursor = ((long)startReadingAt > 0 ? ((long)startReadingAt < readFS.Length ? (long)startReadingAt : readFS.Length) : 0);\r\n";
			ret +=
				codeIndent + "	if (cursor > 0) readFS.Seek(cursor, SeekOrigin.Begin);\r\n";
			ret +=
				codeIndent + "	byte[] readBuf = new byte[(maxBytesToRead>0 ? maxBytesToRead : 1)];\r\n";
			ret +=
				codeIndent + "	int bytesRead = readFS.Read(readBuf, 0, readBuf.Length);\r\n";
			ret +=
				codeIndent + "	if (bytesRead < readBuf.Length) rv.endOfTransaction = true;\r\n";
			
			ret +=
				codeIndent + "	rv." + largeParameter.SafeName + " = new byte[bytesRead];\r\n";
			
			ret +=
				codeIndent + "	if (bytesRead > 0) Array.ConstrainedCopy(readBuf, 0, rv." + largeParameter.SafeName + ", 0, bytesRead);\r\n";
			ret +=
				codeIndent + "}\r\n";
			
			ret +=
				codeIndent + "if (rv.endOfTransaction == true)\r\n";
			ret +=
				codeIndent + "{\r\n";
			ret +=
				codeIndent + "	File.Delete(TempDir+\"/\"+rv.transactionId);\r\n";
			ret +=
				codeIndent + "}\r\n";
			
			
			return ret;
		}
		
		/// <summary>
		/// Emits a call to the class named by Include and Class, passing cmd to its constructor
		/// when the method needs a connection, after null checks on arguments that are not nullable
		/// but may hold null. The call uses the same method name and the pass-through argument
		/// list, with the result stored in rv. Without both names the generated method throws at
		/// run time. Indentation depends on whether WriteBeginMethod opened its try and using
		/// blocks.
		/// </summary>
		protected string WriteCustomCode(CIFMethod method)
		{
			string indent = method.RequiresConnection() ? codeIndent : "\t\t\t";
			string ret = string.Empty;
			if(!string.IsNullOrEmpty(method.Class)&&!string.IsNullOrEmpty(method.Include))
			{
				if(method.RequiresConnection())
				{
					ret +=
						indent + method.Include + "." + method.Class + " customObject = new " + method.Include + "." + method.Class + "(cmd);\r\n";
				}
				else
				{
					ret +=
						indent + method.Include + "." + method.Class + " customObject = new " + method.Include + "." + method.Class + "();\r\n";
				}
				
				foreach(CIFParameter arg in method.InArgs)
				{
					if(!arg.IsNullable && ArgumentCanBeNullAtRunTime(arg))
					{
						ret +=
							indent + "if (" + arg.SafeName + " == null) throw new Exception(\""+arg.SafeName+" must not be null!\");\r\n";
					}
				}
				
				ret +=
					indent + "rv = customObject." + method.SafeName + "(" + WritePassArgumentList(method) + ");\r\n";
			}
			else
			{
				ret +=
					indent + "throw new Exception(\"Custom method '" + method.SafeName + "' has no implementation!\");\r\n";
			}
			return ret;
		}
		
		/// <summary>
		/// Emits a sequence of calls whose results feed later calls and the return value. rvl
		/// collects finished rows, crv is the row being filled, and crvUsed tells whether any of
		/// its fields was set. When run as a transaction the calls sit in a try that commits at the
		/// end, or rolls back on any exception and rethrows, ignoring a failing rollback.
		/// </summary>
		protected string WriteComposedCode(CIFMethod method)
		{
			string ret = string.Empty;
			string indent = composedIndent;
			
			ret +=
				indent + "List<" + method.ReturnValueTypeName() + "> rvl = new List<" + method.ReturnValueTypeName() + ">();\r\n";
			
			ret +=
				indent + method.ReturnValueTypeName() + " crv = new " + method.ReturnValueTypeName() + "();\r\n";
			
			ret +=
				indent + "bool crvUsed = false;\r\n";
			
			if(method.RunAsTransaction)
			{
				ret +=
					indent + "try\r\n" +
					indent + "{\r\n";
				indent += "\t";
			}
			
			// One object per other interface is created, keyed by its full class name, so several
			// calls into the same interface share a single <SafeName>Obj variable.
			List<string> objectContexts = new List<string>();
			foreach(CIFCall call in method.Calls)
			{
				if(method.Parent.Name.CompareTo(call.Method.Parent.Name)!=0)
				{
					string objectContext = call.Method.Model.ModelInfo.Prefix + ".DB." + call.Method.Parent.SafeName + "." + call.Method.Parent.SafeName;
					if(!objectContexts.Contains(objectContext))
					{
						objectContexts.Add(objectContext);
						ret +=
							indent + objectContext+" " + call.Method.Parent.SafeName + "Obj = new " + call.Method.Model.ModelInfo.Prefix + ".DB." + call.Method.Parent.SafeName + "." + call.Method.Parent.SafeName + "(DbConnection, DbTransaction, DbTimeout);\r\n";
					}
				}
			}
			
			foreach(CIFParameter param in method.InArgs)
			{
				// Arguments that are not nullable but can hold null at run time (strings and
				// blobs) are checked before any call is made.
				if(!param.IsNullable && ArgumentCanBeNullAtRunTime(param))
				{
					ret +=
						indent + "if (" + param.SafeName + " == null) throw new Exception(\""+param.SafeName+" must not be null!\");\r\n";
				}
			}
				
			if(method.Calls.Count>0)
			{
				ret += WriteComposedCallCode(method, indent, 0);
			}
			
			if(method.RunAsTransaction)
			{
				ret +=
					indent + "DbTransaction.Commit();\r\n";
				indent = composedIndent;
				ret +=
					indent + "}\r\n" +
					indent + "catch (Exception)\r\n" +
					indent + "{\r\n";
				indent += "\t";
				ret +=
					indent + "try { DbTransaction.Rollback(); } catch (Exception) { }\r\n" +
					indent + "throw;\r\n";
				indent = composedIndent;
				ret += indent + "}\r\n";
			}
			
			// The last row is still pending after the calls, so it is added here; an array method
			// returns every row, and any other method returns the first row or a new empty struct
			// when nothing was set.
			ret +=
				indent + "if(crvUsed) rvl.Add(crv);\r\n";
			
			ret +=
				indent + "rv = " + (method.ReturnsArray() ? "rvl.ToArray()" : "(rvl.Count>0 ? rvl[0] : new " + method.ReturnValueTypeName() + "())") + ";\r\n";
			
			return ret;
		}

		/// <summary>
		/// Recursively emits the calls from callIndex on, each nested inside the previous one's
		/// guard or loop. Each result lands in prv&lt;call&gt;. An array result that the call
		/// iterates opens a for loop, and all later calls go inside it. Example: list call A then
		/// call B puts B in A's loop, so B runs once per A row. The guard from WriteComposedBegin
		/// is closed last, so it encloses all later calls too.
		/// </summary>
		protected string WriteComposedCallCode(CIFMethod method, string indent, int callIndex)
		{
			string ret = string.Empty;
			if(method.Calls.Count > callIndex)
			{
				ret += WriteComposedBegin(method, ref indent, callIndex);
				
				CIFCall call = method.Calls[callIndex];
				// Interfaces are matched by Name: calls into the same interface go through this,
				// others through the object created in WriteComposedCode.
				string obj = method.Parent.Name.CompareTo(call.Method.Parent.Name)==0 ? "this" : call.Method.Parent.SafeName+"Obj";
				ret += indent;

				if(method.Parent.Name.CompareTo(call.Method.Parent.Name)!=0)
				{
					// Get, list, composed and custom callees return structs declared in their own
					// interface's namespace, so the type is qualified; the other operations return
					// a plain number.
					if(call.Method.Operation==EOperation.opGet || call.Method.Operation==EOperation.opList || call.Method.Type==EIFMethodType.Composed || call.Method.Type == EIFMethodType.Custom)
					{
						ret += call.Method.Model.ModelInfo.Prefix + ".DB." + call.Method.Parent.SafeName + ".";
					}
				}
				ret +=
					WriteReturnValue(call.Method) + " prv" + call.SafeName + " = " + obj + "." + call.Method.SafeName + "(" + WritePassComposedArgumentList(call) + ");\r\n";
				
				if(call.Method.ReturnsArray())
				{
					if(call.ReturnsArray())
					{
						ret +=
							indent + "for(int idx" + call.SafeName + " = 0; idx" + call.SafeName + " < prv" + call.SafeName + ".Length; idx" + call.SafeName + "++)\r\n" +
							indent + "{\r\n";
						ret += WriteComposedOutputCode(method, indent+"\t", call);
						ret += WriteComposedCallCode(method, indent+"\t", callIndex+1);
						ret +=
							indent + "}\r\n";
					}
					else
					{
						// For a scalar use of an array result, MUST_BE_ONE requires exactly one
						// row and sets the index to 0 so later prv<call>[idx<call>] references
						// work; otherwise a boolean named after the first out arg records whether
						// any row came back.
						if(call.Call.PostProcess == ECallPostProcess.MUST_BE_ONE)
						{
							ret +=
								indent + "if (prv" + call.SafeName + ".Length != 1) throw new Exception(\"Scalar operation did not return one row!\");\r\n";
							ret +=
								indent + "int idx" + call.SafeName + " = 0;\r\n";
						}
						else
						{
							ret +=
								indent + "bool prv" + call.SafeName + call.OutArgs[0].SafeName + " = prv" + call.SafeName + ".Length > 0;\r\n";
						}
						ret += WriteComposedOutputCode(method, indent, call);
						ret += WriteComposedCallCode(method, indent, callIndex+1);
					}
				}
				else
				{
					ret += WriteComposedOutputCode(method, indent, call);
					ret += WriteComposedCallCode(method, indent, callIndex+1);
				}
				
				ret += WriteComposedEnd(method, ref indent, callIndex);
			}
			return ret;
		}
		
		/// <param name="rvar">assumed that there exists a class member variable (or propery) holding the parameter; name passed</param>
		protected string WriteReadRow(CIFMethod method, string rvar, string indent)
		{
			string ret = string.Empty;
			for(int idx=0; idx<method.OutArgs.Count; idx++)
			{
				if(method.OutArgs[idx].Column!=null || method.OutArgs[idx].ViewColumn!=null)
				{
					ret +=
						indent + "if (dr.IsDBNull("+idx.ToString()+"))\r\n";
					if(method.OutArgs[idx].IsNullable)
					{
						ret +=
							indent + "\t" + rvar + "." + method.OutArgs[idx].SafeName + " = null;\r\n";
					}
					else
					{
						ret +=
							indent + "\tthrow new Exception(\"Value 'null' is not allowed for '" + method.OutArgs[idx].SafeName + "'\");\r\n";
					}
					ret +=
						indent + "else\r\n" +
						indent + "\t" + rvar + "." + method.OutArgs[idx].SafeName + " = " + ReadRowColumnValue(method, idx) + ";\r\n";
				}
			}
			return ret;
		}
		
		/// <returns>assumed that there exists an OdbcDataReader called "dr"</returns>
		protected string ReadRowColumnValue(CIFMethod method, int paramNumber)
		{
			string ret = string.Empty;
			if(method.OutArgs[paramNumber].DataType == EDataType.dtID || method.OutArgs[paramNumber].DataType == EDataType.dtInt)
			{
				string intType = Interface.Model.ModelInfo.IntegerSize == 64 ? "long" : "int";
				ret += "typeof(long).Equals(dr.GetFieldType("+paramNumber+"))? ("+intType+")dr.GetInt64("+paramNumber+") : ("+intType+")dr.GetInt32("+paramNumber+")";
			}
			else if(method.OutArgs[paramNumber].DataType == EDataType.dtFloat)
			{
				ret +=
					"typeof(float).Equals(dr.GetFieldType("+paramNumber+"))? (double)dr.GetFloat("+paramNumber+"): dr.GetDouble("+paramNumber+")";
			}
			else if(method.OutArgs[paramNumber].DataType == EDataType.dtBool)
			{
				ret += // MS SQL Server doesn't have a boolean datatype. They use a SmallInt instead, and sometimes text (MS Access) too.
					"typeof(short).IsAssignableFrom(dr.GetFieldType("+paramNumber+"))? (dr.GetInt16("+paramNumber+") != 0): dr.GetFieldType("+paramNumber+")==typeof(string) ? (dr.GetString("+paramNumber+") == \"1\") : dr.GetBoolean("+paramNumber+")";
			}
			else if(method.OutArgs[paramNumber].DataType == EDataType.dtBlob)
			{
				ret +=
					"(byte[])dr."+EDataTypeToODBCGet(method.OutArgs[paramNumber].DataType)+"("+paramNumber+")";
			}
			else
			{
				ret +=
					"dr."+EDataTypeToODBCGet(method.OutArgs[paramNumber].DataType)+"("+paramNumber+")";
			}
			return ret;
		}
		
		/// <param name="paramNumber">counter that hopefully resulted in a unique name for the bind variable; though this is not guarranteed</param>
		protected string WriteExpressionParameter(int paramNumber, CIFParameter param, string indent)
		{
			string ret = string.Empty;
			ret += indent + "cmd.Parameters.Add(\"" + paramNumber.ToString() + "_" + param.SafeName + "\", " + EDataTypeToODBC(param.DataType) + ");\r\n";
			ret += indent + "cmd.Parameters[\"" + paramNumber.ToString() + "_" + param.SafeName + "\"].Value = ";
			if(ArgumentCanBeNullAtRunTime(param))
			{
				ret += "(" + param.SafeName + " != null ? (object)" + param.SafeName + " : DBNull.Value);\r\n";
			}
			else
			{
				ret += "(object)" + param.SafeName + ";\r\n";
			}
			if(param.DataType!=null)
			{
				if(param.DataType.Value==EDataType.dtDateTime)
				{
					ret += indent + "cmd.Parameters[\"" + paramNumber.ToString() + "_" + param.SafeName + "\"].Scale = " + DATETIME_SCALE + ";\r\n";
				}
			}
			return ret;
		}
		
		protected string WriteParameter(CIFParameter param, string indent)
		{
			// Only args tied to a column produce output. A null value for a non-nullable column
			// throws before binding; the column's DataSize, when set, is passed as the parameter
			// size.
			string ret = string.Empty;
			if(param.Column!=null)
			{
				if(!param.Column.Nullable && ArgumentCanBeNullAtRunTime(param))
				{
					ret +=
						indent + "if (" + param.SafeName + " == null) throw new Exception(\""+param.SafeName+" must not be null!\");\r\n";
				}
				
				ret +=
					indent + "cmd.Parameters.Add(\"" + param.Column.MakeName()+"\", " + EDataTypeToODBC(param.DataType) + (param.Column.DataSize!=null ? ", "+param.Column.DataSize.ToString() : string.Empty) + ");\r\n";
				ret +=
					indent + "cmd.Parameters[\"" + param.Column.MakeName() + "\"].Value = ";
				if(ArgumentCanBeNullAtRunTime(param))
				{
					ret += "(" + param.SafeName + " != null ? (object)" + param.SafeName + " : DBNull.Value);\r\n";
				}
				else
				{
					ret += "(object)" + param.SafeName + ";\r\n";
				}
				if(param.DataType!=null)
				{
					if(param.DataType.Value==EDataType.dtDateTime)
					{
						ret += indent + "cmd.Parameters[\"" + param.Column.MakeName() + "\"].Scale = " + DATETIME_SCALE + ";\r\n";
					}
				}
			}
			return ret;
		}
		
		/// <summary>
		/// Uses the first in-arg marked IsID and fails at generation time if there is none. The
		/// value is bound as "c_id" with the ID type and sent without a null check.
		/// </summary>
		protected string WriteIDParameter(CIFMethod method, string indent)
		{
			string ret = string.Empty;
			CIFParameter idParam = method.InArgs.Find(
				delegate(CIFParameter p) { return p.IsID; }
			);
			if(idParam==null)
			{
				throw new Exception("ID parameter not found in argument list of method '" + method.Name + "'!");
			}
			
			ret +=
				indent + "cmd.Parameters.Add(\"c_id\", " + EDataTypeToODBC(EDataType.dtID) + ");\r\n";
			ret +=
				indent + "cmd.Parameters[\"c_id\"].Value = (object)" + idParam.SafeName + ";\r\n";

			return ret;
		}
		
		/// <summary>
		/// Uses the first in-arg marked IsUnique, failing at generation time without one, and binds
		/// it under its column name with the arg's own type.
		/// </summary>
		protected string WriteUniqueParameter(CIFMethod method, string indent)
		{
			string ret = string.Empty;
			CIFParameter uniqueParam = method.InArgs.Find(
				delegate(CIFParameter p) { return p.IsUnique; }
			);
			if(uniqueParam==null)
			{
				throw new Exception("Unique parameter not found in argument list of method '" + method.Name + "'!");
			}
			
			ret +=
				indent + "cmd.Parameters.Add(\"" + uniqueParam.Column.MakeName() + "\", " + EDataTypeToODBC(uniqueParam.DataType) + ");\r\n";
			ret +=
				indent + "cmd.Parameters[\"" + uniqueParam.Column.MakeName() + "\"].Value = (object)" + uniqueParam.SafeName + ";\r\n";
			
			if(uniqueParam.DataType!=null)
			{
				if(uniqueParam.DataType.Value==EDataType.dtDateTime)
				{
					ret += indent + "cmd.Parameters[\"" + uniqueParam.Column.MakeName() + "\"].Scale = " + DATETIME_SCALE + ";\r\n";
				}
			}

			
			
			return ret;
		}
		
		/// <summary>
		/// Runs the same search as WriteUniqueParameter, so the WHERE column and the bound value
		/// always refer to the same arg.
		/// </summary>
		protected string WriteUniqueParameterColumn(CIFMethod method)
		{
			string ret = string.Empty;
			CIFParameter uniqueParam = method.InArgs.Find(
				delegate(CIFParameter p) { return p.IsUnique; }
			);
			if(uniqueParam==null)
			{
				throw new Exception("Unique parameter not found in argument list of method '" + method.Name + "'!");
			}
			
			ret += uniqueParam.Column.MakeName();
			
			return ret;
		}
		
		protected bool ArgumentCanBeNullAtRunTime(CIFParameter param)
		{
			// Strings and blobs count as possibly null even when not marked nullable, so the
			// generated code null-checks them or substitutes DBNull.
			return param.IsNullable || param.DataType == EDataType.dtBlob || param.DataType == EDataType.dtString;
		}
		
		/// <summary>
		/// Maps a data type to the OdbcDataReader getter name; IDs and integers follow IntegerSize,
		/// and an unmapped or null type yields "Unknown" verbatim in the output.
		/// </summary>
		protected string EDataTypeToODBCGet(EDataType? dt) {

			string ret = string.Empty;
			switch(dt)
			{
				case EDataType.dtBlob:
					ret = "GetValue";
					break;
				case EDataType.dtBool:
					ret = "GetBoolean";
					break;
				case EDataType.dtDateTime:
					ret = "GetDateTime";
					break;
				case EDataType.dtDecimal:
					ret = "GetDecimal";
					break;
				case EDataType.dtFloat:
					ret = "GetDouble";
					break;
				case EDataType.dtID:
				case EDataType.dtInt:
					ret = Interface.Model.ModelInfo.IntegerSize == 64 ? "GetInt64" : "GetInt32";
					break;
				case EDataType.dtText:
					ret = "GetString";
					break;
				case EDataType.dtString:
					ret = "GetString";
					break;
				default:
					ret = "Unknown";
					break;
			}
			return ret;
		}
		
		/// <summary>
		/// Maps a data type to the OdbcType member text. Only dtID follows IntegerSize (BigInt for
		/// 64); dtInt is always Int, and an unmapped type yields "Unknown".
		/// </summary>
		protected string EDataTypeToODBC(EDataType? dt)
		{
			string ret = string.Empty;
			switch(dt)
			{
				case EDataType.dtBlob:
					ret = "OdbcType.Image";
					break;
				case EDataType.dtBool:
					ret = "OdbcType.Bit";
					break;
				case EDataType.dtDateTime:
					ret = "OdbcType.DateTime";
					break;
				case EDataType.dtFloat:
					ret = "OdbcType.Double";
					break;
				case EDataType.dtDecimal:
					ret = "OdbcType.Decimal";
					break;
				case EDataType.dtID:
					ret = Interface.Model.ModelInfo.IntegerSize == 64 ? "OdbcType.BigInt" : "OdbcType.Int";
					break;
				case EDataType.dtInt:
					ret = "OdbcType.Int";
					break;
				case EDataType.dtString:
					ret = "OdbcType.NVarChar";
					break;
				case EDataType.dtText:
					ret = "OdbcType.NText";
					break;
				default:
					ret = "Unknown";
					break;
			}
			return ret;
		}
		
		/// <summary>
		/// Generate the list of arguments to be passed to the called method of a composed operation.
		/// </summary>
		protected string WritePassComposedArgumentList(CIFCall call)
		{
			string ret = string.Empty;
			if(call.Method.ReturnsArray())
			{
				ret += (ret==string.Empty ? "" : ", ") + (call.ReturnsArray() ? call.Parent.ReturnsArray() ? "maxRowsToReturn" : "null" : call.Call.PostProcess == ECallPostProcess.MUST_BE_ONE ? "2" : "1");
				
				if(call.Method.ExtendedQuery)
				{
					throw new CIFException("Composed method invokes an extended query method.");
				}
			}
			else {
				if(call.Method.Operation==EOperation.opUpload)
				{
					throw new CIFException("Composed method invokes an upload method.");
				}
				if(call.Method.Operation==EOperation.opDownload)
				{
					throw new CIFException("Composed method invokes a download method.");
				}
			}
			// Each in-arg is taken from its mapped source: a parameter of this method, the
			// HAS_RESULTS boolean or current row of an array call, a struct field of a get,
			// composed or custom call, or the bare result of another call.
			foreach(CIFParameter p in call.Method.InArgs)
			{
				CIFSource source = call.Map[p.Name];
				if(source.Call==null)
				{
					ret += (ret==string.Empty ? "" : ", ") + source.Parameter.SafeName;
				}
				else if(source.Call.Method.ReturnsArray())
				{
					if(source.Call.Call.PostProcess == ECallPostProcess.HAS_RESULTS)
					{
						ret += (ret==string.Empty ? "prv" : ", prv") + source.Call.SafeName + source.Parameter.SafeName;
					}
					else
					{
						ret += (ret==string.Empty ? "prv" : ", prv") + source.Call.SafeName + "[idx" + source.Call.SafeName + "]." + source.Parameter.SafeName;
					}
				}
				else if(source.Call.Method.Operation==EOperation.opGet || source.Call.Method.Type == EIFMethodType.Composed || source.Call.Method.Type == EIFMethodType.Custom)
				{
					ret += (ret==string.Empty ? "prv" : ", prv") + source.Call.SafeName + "." + source.Parameter.SafeName;
				}
				else
				{
					ret += (ret==string.Empty ? "prv" : ", prv") + source.Call.SafeName;
				}
				// A nullable source feeding a non-nullable argument is unwrapped with .Value,
				// except for strings; WriteComposedBegin has already wrapped the call in a null
				// check on that source.
				if(source.Parameter.IsNullable && !p.IsNullable && EDataTypeToCSharp(source.Parameter.DataType, source.Parameter.IsNullable) != "string")
				{
					ret += ".Value";
				}
			}
			return ret;
		}
		
		/// <summary>
		/// Return an empty string if the call doesn't match the result type of the method.
		/// </summary>
		protected string WriteComposedOutputCode(CIFMethod method, string indent, CIFCall call)
		{
			string ret = string.Empty;

			if(call.ReturnsArray() && method.ReturnsArray())
			{
				ret +=
					indent + "if (idx" + call.SafeName + " > 0)\r\n" +
					indent + "{\r\n";
				ret +=
					indent + "\tif(crvUsed)\r\n" +
					indent + "\t{\r\n";
				ret +=
					indent + "\t\trvl.Add(crv);\r\n";
				ret +=
					indent + "\t\tcrvUsed = false;\r\n";
				ret +=
					indent + "\t\tcrv = new " + method.ReturnValueTypeName() + "();\r\n";
				
				foreach(CIFParameter arg in method.OutArgs)
				{
					bool found = false;
					// The search stops at the current call, so only earlier calls' out args count
					// as carried over.
					for(int i=0; i<method.Calls.Count && !found; i++)
					{
						if(method.Calls[i]==call)break;
						foreach(CIFParameter t_arg in method.Calls[i].OutArgs)
						{
							if(arg.SubParameter == t_arg)
							{
								found = true;
								break;
							}
						}
					}
					if(found)
					{
						ret +=
							indent + "\t\tcrv." + arg.SafeName + " = rvl[rvl.Count-1]." + arg.SafeName + ";\r\n";
					}
				}
				
				ret +=
					indent + "\t}\r\n";
				ret +=
					indent + "}\r\n";
			}
			bool found_p = false;
			foreach(CIFParameter p in call.OutArgs)
			{
				foreach(CIFParameter arg in method.OutArgs)
				{
					if(arg.SubParameter == p)
					{
						if(call.Method.ReturnsArray())
						{
							found_p = true;
							if(call.Call.PostProcess == ECallPostProcess.HAS_RESULTS)
							{
								ret +=
									indent + "crv." + arg.SafeName + " = prv" + call.SafeName + call.OutArgs[0].SafeName + ";\r\n";
								break;
							}
							else
							{
								ret +=
									indent + "crv." + arg.SafeName + " = prv" + call.SafeName + "[idx" + call.SafeName + "]." + p.SafeName + ";\r\n";
								break;
							}
						}
						else if(call.Method.Operation==EOperation.opGet || call.Method.Type == EIFMethodType.Composed || call.Method.Type == EIFMethodType.Custom)
						{
							found_p = true;
							ret +=
								indent + "crv." + arg.SafeName + " = prv" + call.SafeName + "." + p.SafeName + ";\r\n";
							break;
						}
						else
						{
							found_p = true;
							ret +=
								indent + "crv." + arg.SafeName + " = prv" + call.SafeName + ";\r\n";
							break;
						}
					}
				}
			}
			if(found_p)
			{
				ret +=
					indent + "crvUsed = true;\r\n";
			}
			return ret;
		}
		
		/// <summary>
		/// Opens an if-guard when a nullable source feeds a non-nullable argument or the call has a
		/// condition: null checks joined with &amp;&amp;, then the condition test. Through ref,
		/// indent gains one tab, so the caller writes the call and all later nested calls inside
		/// the guard.
		/// </summary>
		protected string WriteComposedBegin(CIFMethod method, ref string indent, int callIndex)
		{
			string ret = string.Empty;
			List<CIFParameter> nullMismatch = FindComposedMismatch(method, callIndex);
			if(nullMismatch.Count>0 || method.Calls[callIndex].Condition != null)
			{
				ret +=
					indent + "if (";
				for(int i=0; i<nullMismatch.Count; i++)
				{
					CIFSource source = method.Calls[callIndex].Map[nullMismatch[i].Name];
					if(source.Call==null)
					{
						ret += (i==0 ? "" : " && ") + source.Parameter.SafeName + " != null";
					}
					else if(source.Call.Method.ReturnsArray())
					{
						ret += (i==0 ? "prv" : " && prv") + source.Call.SafeName + "[idx" + source.Call.SafeName + "]." + source.Parameter.SafeName + " != null";
					}
					else
					{
						ret += (i==0 ? "prv" : " && prv") + source.Call.SafeName + "." + source.Parameter.SafeName + " != null";
					}
				}
				
				if(method.Calls[callIndex].Condition != null)
				{
					CIFSource source = method.Calls[callIndex].Condition;
					if(source.Call==null)
					{
						ret += (nullMismatch.Count==0 ? "" : " && ") + WriteComposedConditionComparision(source.Parameter.SafeName, method.Calls[callIndex].Call.FlowControl.Type == EFlowControl.IfNot, source);
					}
					else if(source.Call.Method.ReturnsArray())
					{
						if(source.Call.Call.PostProcess == ECallPostProcess.HAS_RESULTS)
						{
							ret += (nullMismatch.Count==0 ? "" : " && ") + WriteComposedConditionComparision("prv" + source.Call.SafeName + source.Parameter.SafeName, method.Calls[callIndex].Call.FlowControl.Type == EFlowControl.IfNot, source);
						}
						else
						{
							ret += (nullMismatch.Count==0 ? "" : " && ") + WriteComposedConditionComparision("prv" + source.Call.SafeName + "[idx" + source.Call.SafeName + "]." + source.Parameter.SafeName, method.Calls[callIndex].Call.FlowControl.Type == EFlowControl.IfNot, source);
						}
					}
					else
					{
						ret += (nullMismatch.Count==0 ? "" : " && ") + WriteComposedConditionComparision("prv" + source.Call.SafeName + "." + source.Parameter.SafeName, method.Calls[callIndex].Call.FlowControl.Type == EFlowControl.IfNot, source);
					}
				}
				
				ret +=
					")\r\n" + indent + "{\r\n";
				indent = indent+"\t";
			}
			return ret;
		}
		
		/// <summary>
		/// A nullable source tests != null, or == null when negated; a bool source tests == true,
		/// or != true. Any other source yields "true", so the call always runs.
		/// </summary>
		protected string WriteComposedConditionComparision(string variableName, bool negate, CIFSource source)
		{
			if(source.Parameter.IsNullable)
			{
				return variableName + (negate ? " == null" : " != null");
			}
			else if(source.Parameter.DataType!=null && source.Parameter.DataType.Value==EDataType.dtBool)
			{
				return variableName + (negate ? " != true" : " == true");
			}
			else
			{
				return "true";
			}
		}
		
		/// <summary>
		/// Repeats the same test as WriteComposedBegin, so a closing brace is written exactly when
		/// an opening one was, and one tab is removed from indent.
		/// </summary>
		protected string WriteComposedEnd(CIFMethod method, ref string indent, int callIndex)
		{
			string ret = string.Empty;
			if(FindComposedMismatch(method, callIndex).Count>0 || method.Calls[callIndex].Condition != null)
			{
				indent = indent.Substring(0, indent.Length-1);
				ret += indent + "}\r\n";
			}
			return ret;
		}
		
		/// <summary>
		/// Lists the callee's in-args whose mapped source parameter is nullable while the arg
		/// itself is not; sources without a parameter are skipped.
		/// </summary>
		protected List<CIFParameter> FindComposedMismatch(CIFMethod method, int callIndex)
		{
			List<CIFParameter> ret = new List<CIFParameter>();
			
			foreach(CIFParameter arg in method.Calls[callIndex].Method.InArgs)
			{
				CIFSource source = method.Calls[callIndex].Map[arg.Name];
				if(source.Parameter!=null && source.Parameter.IsNullable && !arg.IsNullable)
				{
					ret.Add(arg);
				}
			}
			
			return ret;
		}
	}
}
