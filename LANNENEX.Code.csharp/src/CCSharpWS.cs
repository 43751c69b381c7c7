/*
 * Generates the source of an ASP.NET .asmx web service that publishes one interface's public
 * methods. WriteBeginInterface writes the using lines and then the base header. WriteBeginClass
 * opens a class with web service attributes and helpers for the connection string, query timeout
 * and temp folder. WriteMethod then writes each public method: a doc comment, a [WebMethod]
 * attribute, a signature with optional login parameters, and a body that opens an ODBC connection,
 * checks the login, builds the database object and returns its result unchanged. The flags are
 * read while text is written, so set them first; WriteMethodComment is public and the WCF
 * generator uses it too.
 */
namespace LANNENEX.Code.csharp
{
	using System;
	using System.ComponentModel;
	using System.Drawing.Design;
	using System.Linq;

	using LANNENEX.Engine;
	using LANNENEX.Interface;

	/// <summary>
	/// Writes a classic .asmx web service whose methods call the generated database class directly
	/// and return its types unchanged.
	/// </summary>
	public class CCSharpWS:CCSharp
	{
		/// <summary>
		/// Header text written before the namespace opens; Web.Services supplies the attributes,
		/// Odbc the connection and IO the folder calls used in the generated body.
		/// </summary>
		private static string _using = @"using System;
using System.Data;
using System.Web;
using System.Collections;
using System.Collections.Generic;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.ComponentModel;
using System.Data.Odbc;
using System.IO;
";
		/// <summary>
		/// Built from the same interface and generator; used here only for the namespace and class
		/// path of the database class the service calls.
		/// </summary>
		private CCSharpDB _csharpDB;
		private bool _userSuppliedLogin;
		private bool _ticketLogin;
		/// <summary>
		/// Starts true, so the ScriptService attribute is active unless turned off.
		/// </summary>
		private bool _supportJSON = true;


		/// <summary>
		/// When set, each method takes userid and password first and checks them with the prefix's
		/// Login.Verify.
		/// </summary>
		public bool UserSuppliedLogin
		{
			get { return _userSuppliedLogin; }
			set { _userSuppliedLogin = value; }
		}

		/// <summary>
		/// When set, each method takes a ticket and checks it with the prefix's Ticket.Verify.
		/// </summary>
		public bool TicketLogin
		{
			get { return _ticketLogin; }
			set { _ticketLogin = value; }
		}

		public bool SupportJSON
		{
			get { return _supportJSON; }
			set { _supportJSON = value; }
		}


		public CCSharpWS(CIFInterface interf, CCSharpCodeGenerator gen):base(interf, gen)
		{
			_csharpDB = new CCSharpDB(interf, gen);
		}


		/// <summary>
		/// Prefix "App" and interface "Orders" give "App.WS.Orders" and the file
		/// "App.WS.Orders.asmx.cs".
		/// </summary>
		public override string GetNamespace()
		{
			return Interface.Model.ModelInfo.Prefix + ".WS." + Interface.SafeName;
		}

		public override string GetFileName()
		{
			return GetNamespace() + ".asmx.cs";
		}

		public string GetAsmxFileName()
		{
			return GetNamespace() + ".asmx";
		}

		/// <summary>
		/// The directive's CodeBehind and Class must match GetFileName and GetClassPath, or the
		/// .asmx cannot find its class.
		/// </summary>
		public string GenerateAsmxCode()
		{
			string code = string.Empty;
			code += "<%@ WebService Language=\"C#\" CodeBehind=\"" + GetFileName() + "\" Class=\"" + GetClassPath() + "\" %>";

			return code;
		}


		protected override string WriteBeginInterface()
		{
			string code = string.Empty;

			code += _using;
			// Written before base.WriteBeginInterface, so it lands among the other using lines
			// ahead of the namespace.
			code += "using " + _csharpDB.GetNamespace() + ";\r\n";
			code += base.WriteBeginInterface();

			return code;
		}

		protected override string WriteBeginClass()
		{
			string code = string.Empty;

			code += "\t/// <summary>\r\n";
			code += "\t/// Web service for publishing " + _csharpDB.GetClassPath() + "\r\n";
			code += "\t/// </summary>\r\n";
			code += "\t[WebService(Namespace = \"http://" + GetNamespace() + "/\")]\r\n";
			code += "\t[WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]\r\n";
			code += "\t[ToolboxItem(false)]\r\n";
			// With JSON off, the ScriptService attribute is still written but commented out in the
			// output.
			code += "\t" + (SupportJSON ? "" : "//") + "[System.Web.Script.Services.ScriptService]\r\n";
			code += "\tpublic class " + Interface.SafeName + " : System.Web.Services.WebService\r\n\t{\r\n";

			// Generated helper: the app setting named by the model prefix holds the ODBC
			// connection string.
			code += "\t\tprotected string GetConnectionString(string systemid)\r\n\t\t{\r\n";
			code += "\t\t\treturn System.Configuration.ConfigurationManager.AppSettings[systemid];\r\n";
			code += "\t\t}\r\n";
			// Reads "<prefix>.timeout"; a missing or empty value gives null, and text that is not
			// a number makes int.Parse throw.
			code += "\t\tprotected int? GetQueryTimeout(string systemid)\r\n\t\t{\r\n";
			code +=
				"\t\t\tstring timeout = System.Configuration.ConfigurationManager.AppSettings[systemid+\".timeout\"];\r\n";
			code += "\t\t\treturn !string.IsNullOrEmpty(timeout) ? (int?)int.Parse(timeout) : null;\r\n";
			code += "\t\t}\r\n";
			// Called by the generated code only for upload and download methods; sets TempDir to
			// an App_Data folder, creating it first if needed.
			code += "\t\tprotected void AssignTemporaryDirectory(" + _csharpDB.GetClassPath() + " obj)\r\n\t\t{\r\n";
			// Unlike the WCF version, this needs HttpContext.Current, so it only works inside an
			// ASP.NET request.
			code += "\t\t\tstring wsAppData = HttpContext.Current.Server.MapPath(\".\") + \"\\\\App_Data\";\r\n";
			code += "\t\t\tif (!Directory.Exists(wsAppData))\r\n";
			code += "\t\t\t\tDirectory.CreateDirectory(wsAppData);\r\n";
			code += "\t\t\tobj.TempDir = wsAppData;\r\n";
			code += "\t\t}\r\n";

			return code;
		}

		protected override string WriteMethod(CIFMethod method)
		{
			string code = string.Empty;

			if (!method.IsPrivate)
			{
				code += WriteMethodComment(method);
				// An empty description gives a bare [WebMethod]; a null one goes on to the else
				// branch and its Replace throws.
				if (method.Description == string.Empty)
				{
					code += "\t\t[WebMethod]\r\n";
				}
				else
				{
					// Line breaks are removed and quotes escaped so the text stays a valid
					// one-line string literal in the attribute.
					code += "\t\t[WebMethod(Description=\"" + method.Description.Replace("\r", "").Replace("\n", "").Replace("\"", "\\\"")
							+ "\")]\r\n";
				}

				// The base argument list; login parameters are added in front of it below.
				string argumentList = WriteArgumentList(method);

				if (TicketLogin)
				{
					// Adding to the front in this order gives userid, password, ticket; callers
					// must pass arguments in that order.
					argumentList = "string ticket" + (argumentList == string.Empty ? "" : ", " + argumentList);
				}
				if (UserSuppliedLogin)
				{
					argumentList = "string userid, string password" + (argumentList == string.Empty ? "" : ", " + argumentList);
				}

				// Returns the database method's own type; the WCF generator wraps it in a data
				// contract instead.
				code += "\t\tpublic " + WriteReturnValue(method) + " " + method.SafeName + "(" + argumentList + ")\r\n\t\t{\r\n";

				// Each call builds a new connection from the setting keyed by the model prefix.
				code += "\t\t\tOdbcConnection dbconn = new OdbcConnection(GetConnectionString(\"" + Interface.Model.ModelInfo.Prefix +
						"\"));\r\n";

				// Ticket check is written before the login check; either failure throws before the
				// database object exists.
				if (TicketLogin)
				{
					code += "\t\t\tif(!" + Interface.Model.ModelInfo.Prefix + ".Ticket.Verify(dbconn,ticket)) { throw new Exception(\"Login failed, invalid ticket!\"); }\r\n";
				}
				if (UserSuppliedLogin)
				{
					code += "\t\t\tif(!" + Interface.Model.ModelInfo.Prefix + ".Login.Verify(dbconn,userid,password)) { throw new Exception(\"Login failed, invalid userid or password!\"); }\r\n";
				}
				// The database object gets the connection and the configured timeout, which may be
				// null.
				code += "\t\t\t" + _csharpDB.GetClassPath() + " obj = new " + _csharpDB.GetClassPath() +
						"(dbconn, GetQueryTimeout(\"" + Interface.Model.ModelInfo.Prefix + "\"));\r\n";
				if (method.Operation == EOperation.opDownload || method.Operation == EOperation.opUpload)
				{
					code += "\t\t\tAssignTemporaryDirectory(obj);\r\n";
				}
				// The call uses WritePassArgumentList, so the login parameters are not passed on
				// to the database method.
				code += "\t\t\treturn obj." + method.SafeName + "(" + WritePassArgumentList(method) + ");\r\n";

				code += "\t\t}\r\n";
			}

			return code;
		}

		public override string WriteEndClass()
		{
			string code = string.Empty;

			code += base.WriteEndClass();

			return code;
		}

		public override string WriteEndInterface()
		{
			string code = string.Empty;

			code += base.WriteEndInterface();

			return code;
		}

		/// <summary>
		/// Builds the XML doc comment: summary from the description plus a sentence naming the
		/// database call, then param tags, then returns.
		/// </summary>
		public string WriteMethodComment(CIFMethod method)
		{
			string code = string.Empty;

			code += "\t\t/// <summary>\r\n";
			if (!String.IsNullOrEmpty(method.Description))
			{
				// Each line of a multi-line description becomes its own "///" line at method
				// indentation.
				code += "\t\t/// " + method.Description.Replace("\r", "").Replace("\n", "\r\n\t\t/// ") + "\r\n";
			}
			// This sentence is finished by the table, view, composition or custom branch below.
			code += "\t\t/// Uses " + _csharpDB.GetClassPath() + "." + method.SafeName + " to ";

			// Table, view and composition are checked in that order; a table operation not listed
			// in the switch leaves the sentence with no verb.
			if (method.Table != null)
			{
				switch (method.Operation)
				{
					case EOperation.opNew:
						code += "insert a row in table " + method.Table.MakeName();
						break;
					case EOperation.opDelete:
						code += "delete a row from table " + method.Table.MakeName();
						break;
					case EOperation.opGet:
						code += "select a row from table " + method.Table.MakeName();
						break;
					case EOperation.opSet:
						code += "update a row in table " + method.Table.MakeName();
						break;
					case EOperation.opList:
						code += "select a set of rows from table " + method.Table.MakeName();
						break;
					case EOperation.opUpload:
						code += "update a large column of a row in table " + method.Table.MakeName();
						break;
					case EOperation.opDownload:
						code += "select a large column of a row in table " + method.Table.MakeName();
						break;
				}
			}
			else if (method.View != null)
			{
				// Any view method is described as selecting a set of rows, whatever its operation.
				code += "select a set of rows from view " + method.View.MakeName();
			}
			else if (method.Composition != null)
			{
				code += "runs a sequence of connected methods: ";
				// Call names are joined with ", ", e.g. "A, B, C".
				for (int i = 0; i < method.Composition.Calls.Count; ++i)
				{
					code += (i == 0 ? "" : ", ") + method.Composition.Calls[i].MethodName;
				}
			}
			else
			{
				// Used when the method has no table, view or composition.
				code += "perform custom defined operations";
			}

			code += ".\r\n";
			code += "\t\t/// </summary>\r\n";

			// Ticket is documented before userid and password, though the signature puts userid
			// and password first.
			if (TicketLogin)
			{
				code += "\t\t/// <param name=\"ticket\">Ticket used to determine user user access.</param>\r\n";
			}
			// Reads the field directly; it holds the same value as UserSuppliedLogin.
			if (_userSuppliedLogin)
			{
				code += "\t\t/// <param name=\"userid\">User account ID.</param>\r\n";
				code += "\t\t/// <param name=\"password\">Password for the specified <code>userid</code>.</param>\r\n";
			}

			// List methods document maxRowsToReturn, and the extended query params only when
			// ExtendedQuery is set.
			if (method.Operation == EOperation.opList)
			{
				code +=
					"\t\t/// <param name=\"maxRowsToReturn\">Max number of rows to return. If null or 0 all rows are returned.</param>\r\n";

				if (method.ExtendedQuery)
				{
					code += "\t\t/// <param name=\"extendedCriteria\">Statement appended to the end of the WHERE-clause</param>\r\n";
					code += "\t\t/// <param name=\"extentedParameters\">Values bound to the query (?) marks in <code>extendedCriteria</code></param>\r\n";
					code += "\t\t/// <param name=\"extendedSortOrder\">Statement appended to the end of the ORDER BY-clause</param>\r\n";
				}
			}
			else if (method.Operation == EOperation.opUpload)
			{
				// Upload and download params are named with no description text.
				code += "\t\t/// <param name=\"transactionId\"></param>\r\n";
				code += "\t\t/// <param name=\"endOfTransaction\"></param>\r\n";
			}
			else if (method.Operation == EOperation.opDownload)
			{
				code += "\t\t/// <param name=\"transactionId\"></param>\r\n";
				code += "\t\t/// <param name=\"startReadingAt\"></param>\r\n";
				code += "\t\t/// <param name=\"maxBytesToRead\"></param>\r\n";
			}
			else if (method.Type == EIFMethodType.Custom || method.Type == EIFMethodType.Composed)
			{
				// Custom and composed methods document maxRowsToReturn only when they return an
				// array.
				if (method.ReturnsArray())
				{
					code += "\t\t/// <param name=\"maxRowsToReturn\">Max number of rows to return. If null or 0 all rows are returned.</param>\r\n";
				}
			}

			// One empty param tag per in argument, after the fixed ones above.
			foreach (var arg in method.InArgs)
			{
				code += "\t\t/// <param name=\"" + arg.SafeName + "\"></param>\r\n";
			}

			code += "\t\t/// <returns>";
			// Insert documents an integer ID and delete/update a row count; anything else prints
			// the return type name as the text.
			if (method.Operation == EOperation.opNew)
			{
				code += "The integer ID of the new object.";
			}
			else if (method.Operation == EOperation.opDelete || method.Operation == EOperation.opSet)
			{
				code += "Number of affected rows.";
			}
			else
			{
				// The type name itself, e.g. "Foo[]", becomes the returns text.
				code += WriteReturnValue(method);
			}
			code += "</returns>\r\n";

			return code;
		}
	}
}
