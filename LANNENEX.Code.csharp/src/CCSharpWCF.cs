/*
 * Generates a WCF service for one model interface: a .svc host file and a .svc.cs code-behind. The
 * overridden hooks emit the pieces of the code-behind. They write the usings, then a
 * service-contract interface and data-contract wrapper classes, then a service class with
 * configuration helpers, then one wrapper per public method. Each wrapper opens an ODBC connection
 * and optionally checks a ticket or a login. It then calls the same-named method on the database
 * class that CCSharpDB describes. UserSuppliedLogin and TicketLogin must be set before the methods
 * are written.
 */
namespace LANNENEX.Code.csharp
{
	using System;
	using System.Collections.Generic;
	using System.Linq;

	using LANNENEX.Engine;
	using LANNENEX.Interface;
	using LANNENEX.SQL;

	public class CCSharpWCF:CCSharp
	{
		/// <summary>
		/// Emitted first in the generated code-behind. It precedes the using for the database
		/// namespace.
		/// </summary>
		private static string _using = @"using System;
using System.Data;
using System.Web;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Data.Odbc;
using System.IO;
";
		/// <summary>
		/// Built for the same interface and generator. Only its namespace and class path are used,
		/// so that the generated service can refer to the database class.
		/// </summary>
		private CCSharpDB _csharpDB;
		private bool _userSuppliedLogin;
		private bool _ticketLogin;

		public bool UserSuppliedLogin
		{
			get { return _userSuppliedLogin; }
			set { _userSuppliedLogin = value; }
		}

		public bool TicketLogin
		{
			get { return _ticketLogin; }
			set { _ticketLogin = value; }
		}

		/// <summary>
		/// For example, prefix Inv and SafeName Orders give Inv.WS.Orders. The code-behind is then
		/// Inv.WS.Orders.svc.cs and the host file is Inv.WS.Orders.svc.
		/// </summary>
		public override string GetNamespace()
		{
			return Interface.Model.ModelInfo.Prefix + ".WS." + Interface.SafeName;
		}

		public override string GetFileName()
		{
			return GetNamespace() + ".svc.cs";
		}

		public string GetSvcFileName()
		{
			return GetNamespace() + ".svc";
		}

		/// <summary>
		/// Produces a single ServiceHost directive. Its CodeBehind value is GetFileName, so the
		/// host file always names the code-behind file this generator writes.
		/// </summary>
		public string GenerateSvcCode()
		{
			string code = string.Empty;
			code += "<%@ ServiceHost Language=\"C#\" Debug=\"true\" Service=\"" + GetClassPath() + "\" CodeBehind=\"" +
			        GetFileName() + "\" %>";

			return code;
		}

		public CCSharpWCF(CIFInterface interf, CCSharpCodeGenerator gen):base(interf, gen)
		{
			_csharpDB = new CCSharpDB(interf, gen);
		}

		/// <summary>
		/// Trims trailing brackets, so an array return type ReturnOrders[] gives the class name
		/// ReturnOrders.
		/// </summary>
		public string GetDataContractName(CIFMethod method)
		{
			return WriteDataContractReturn(method).TrimEnd('[', ']');
		}

		public string WriteDataContractReturn(CIFMethod method)
		{
			string rt = WriteReturnValue(method);

			// Replaces only the leading "return" with "Return": returnOrders[] becomes
			// ReturnOrders[]. Any other value passes through unchanged.
			if (rt.StartsWith("return"))
				return "Return" + rt.Substring(6);
			return rt;
		}

		protected override string WriteBeginInterface()
		{
			string code = string.Empty;

			code += _using;
			// Lets the generated code name the database types without qualification.
			code += "using " + _csharpDB.GetNamespace() + ";\r\n";
			code += base.WriteBeginInterface();

			return code;
		}

		protected override string WriteBeginClass()
		{
			string code = string.Empty;

			// The contract interface and data contracts are written ahead of the class that uses
			// them.
			code += WriteInterface();
			code += WriteDataContracts();

			code += "\t/// <summary>\r\n";
			code += "\t/// Implementation of service for publishing " + _csharpDB.GetClassPath() + "\r\n";
			code += "\t/// </summary>\r\n";
			code += "\tpublic class " + Interface.SafeName + " : " + Interface.SafeName + "Def\r\n\t{\r\n";

			// The system id is the key of an appSettings entry holding the connection string.
			// WriteMethod passes the model prefix as that id.
			code += "\t\tprotected string GetConnectionString(string systemid)\r\n\t\t{\r\n";
			code += "\t\t\treturn System.Configuration.ConfigurationManager.AppSettings[systemid];\r\n";
			code += "\t\t}\r\n";
			code += "\t\tprotected int? GetQueryTimeout(string systemid)\r\n\t\t{\r\n";
			// Reads the key systemid + ".timeout". A missing or empty entry gives null, and a
			// non-numeric value makes int.Parse throw.
			code +=
				"\t\t\tstring timeout = System.Configuration.ConfigurationManager.AppSettings[systemid+\".timeout\"];\r\n";
			code += "\t\t\treturn !string.IsNullOrEmpty(timeout) ? (int?)int.Parse(timeout) : null;\r\n";
			code += "\t\t}\r\n";
			code += "\t\tprotected void AssignTemporaryDirectory(" + _csharpDB.GetClassPath() + " obj)\r\n\t\t{\r\n";
			code += "\t\t\tif (System.Web.Hosting.HostingEnvironment.IsHosted)\r\n\t\t\t{\r\n";
			// HttpContext.Current is null outside a request, so the App_Data path then comes from
			// the application root instead of the current request directory.
			code += "\t\t\t\tstring wsAppData = HttpContext.Current != null ? HttpContext.Current.Server.MapPath(\".\") + \"\\\\App_Data\" : Path.Combine(System.Web.Hosting.HostingEnvironment.MapPath(\"~\"), \"App_Data\");\r\n";
			code += "\t\t\t\tif (!Directory.Exists(wsAppData))\r\n";
			code += "\t\t\t\t\tDirectory.CreateDirectory(wsAppData);\r\n";
			code += "\t\t\t\tobj.TempDir = wsAppData;\r\n";
			code += "\t\t\t}\r\n\t\t\telse\r\n\t\t\t{\r\n";
			// Outside IIS hosting there is no App_Data folder, so the system temporary directory
			// is used.
			code += "\t\t\t\tobj.TempDir = Path.GetTempPath();\r\n";
			code += "\t\t\t}\r\n";
			code += "\t\t}\r\n";

			return code;
		}

		protected string WriteInterface()
		{
			string code = string.Empty;

			code += "\t[ServiceContract]\r\n";
			code += "\tinterface " + Interface.SafeName + "Def\r\n";
			code += "\t{\r\n";
			// The contract lists the methods that WriteMethod implements: the public ones.
			Interface.Methods.FindAll(method => !method.IsPrivate).ForEach(method =>
			                          	{
			                          		code += "\t\t[OperationContract]\r\n";
			                          		code += "\t\t" + WriteDataContractReturn(method) + " " + method.SafeName + "(" +
			                          				WriteArgumentList(method) + ");\r\n";
			                          	});
			code += "\t}\r\n";

			return code;
		}

		protected string WriteDataContracts()
		{
			string code = string.Empty;

			// Runs over every method, private ones included. New, delete and set operations get no
			// wrapper, and WriteMethod returns their database result directly.
			Interface.Methods.ForEach(method =>
			                          	{
			                          		if (method.Operation != EOperation.opNew &&
			                          		    method.Operation != EOperation.opDelete &&
			                          		    method.Operation != EOperation.opSet)
			                          		{
			                          			// The element type without brackets. It is used for
			                          			// the wrapped _rv field and for the loop variable
			                          			// over array results.
			                          			string dataType = WriteReturnValue(method).TrimEnd('[', ']');
			                          			code += "\t[DataContract]\r\n";
			                          			code += "\tpublic class " + GetDataContractName(method) + "\r\n";
			                          			code += "\t{\r\n";
			                          			// The database return type must have a parameterless
			                          			// constructor, since _rv is created eagerly.
			                          			code += "\t\tprivate " + dataType + " _rv = new " + dataType + "();\r\n";

			                          			if (method.Operation == EOperation.opDownload)
			                          			{
			                          				code += WriteDataContractMember("\t\t", "string", "transactionId");
			                          				code += WriteDataContractMember("\t\t", "bool", "endOfTransaction");
			                          			}
			                          			else if (method.Operation == EOperation.opUpload)
			                          			{
			                          				code += WriteDataContractMember("\t\t", "string", "transactionId");
			                          				code += WriteDataContractMember("\t\t", "int", "totalBytesUploaded");
			                          			}
			                          			else if (method.OutArgs.Count == 0)
			                          			{
			                          				// A method with no out arguments still gets one
			                          				// member, so its data contract is never empty.
			                          				code += WriteDataContractMember("\t\t", "int", "methodReturnsNothing");
			                          			}

			                          			foreach (var parameter in method.OutArgs)
			                          			{
			                          				code += WriteDataContractMember("\t\t",
			                          				                                EDataTypeToCSharp(parameter.DataType,
			                          				                                                  parameter.IsNullable),
			                          				                                parameter.SafeName);
			                          			}

			                          			code += "\t\tpublic static " + WriteDataContractReturn(method) + " CopyDBReturn(" +
			                          			        WriteReturnValue(method) + " rv)\r\n";
			                          			code += "\t\t{\r\n";

			                          			// Array results are converted element by element
			                          			// into an array of wrappers. Single results are
			                          			// wrapped directly.
			                          			if (method.ReturnsArray())
			                          			{
			                          				code += "\t\t\tList<" + GetDataContractName(method) + "> ol = new List<" +
			                          				        GetDataContractName(method) + ">();\r\n";
			                          				code += "\t\t\tforeach(" + dataType + " rvi in rv)\r\n";
			                          				code += "\t\t\t\tol.Add(new " + GetDataContractName(method) + "(){ _rv=rvi });\r\n";
			                          				code += "\t\t\treturn ol.ToArray();\r\n";
			                          			}
			                          			else
			                          			{
			                          				code += "\t\t\treturn new " + GetDataContractName(method) + "() { _rv=rv };\r\n";
			                          			}

			                          			code += "\t\t}\r\n";
			                          			code += "\t}\r\n";
			                          		}
			                          	});

			return code;
		}

		/// <summary>
		/// Emits a public property that proxies a field of _rv. Only the first letter is
		/// upper-cased: transactionId becomes TransactionId, which reads _rv.transactionId. An
		/// empty memberName makes Substring throw.
		/// </summary>
		protected string WriteDataContractMember(string indent, string dataType, string memberName)
		{
			string code = string.Empty;

			code += indent + "[DataMember]\r\n";
			code += indent + "public " + dataType + " " + memberName.Substring(0, 1).ToUpper() + memberName.Substring(1) +
			        "\r\n";
			code += indent + "{\r\n";
			code += indent + "\tget { return _rv." + memberName + "; }\r\n";
			code += indent + "\tset { _rv." + memberName + " = value; }\r\n";
			code += indent + "}\r\n";

			return code;
		}

		protected override string WriteMethod(CIFMethod method)
		{
			string code = string.Empty;

			// Private methods produce no code, which matches the contract written by
			// WriteInterface.
			if (!method.IsPrivate)
			{
				code += new CCSharpWS(Interface, _generator).WriteMethodComment(method);

				string argumentList = WriteArgumentList(method);

				// The prefixes are prepended in this order, so with both flags set and arguments
				// int id the list becomes string userid, string password, string ticket, int id.
				if (TicketLogin)
				{
					argumentList = "string ticket" + (argumentList == string.Empty ? "" : ", " + argumentList);
				}
				if (UserSuppliedLogin)
				{
					argumentList = "string userid, string password" + (argumentList == string.Empty ? "" : ", " + argumentList);
				}

				code += "\t\tpublic " + WriteDataContractReturn(method) + " " + method.SafeName + "(" + argumentList + ")\r\n\t\t{\r\n";
				// The connection string is looked up under the model prefix through the generated
				// GetConnectionString helper.
				code += "\t\t\tOdbcConnection dbconn = new OdbcConnection(GetConnectionString(\"" + Interface.Model.ModelInfo.Prefix +
						"\"));\r\n";

				// Verification uses the connection that was just opened. It runs before the
				// database object is created, and a failure ends the call with an exception.
				if (TicketLogin)
				{
					code += "\t\t\tif(!" + Interface.Model.ModelInfo.Prefix + ".Ticket.Verify(dbconn,ticket)) { throw new Exception(\"Login failed, invalid ticket!\"); }\r\n";
				}
				if (UserSuppliedLogin)
				{
					code += "\t\t\tif(!" + Interface.Model.ModelInfo.Prefix + ".Login.Verify(dbconn,userid,password)) { throw new Exception(\"Login failed, invalid userid or password!\"); }\r\n";
				}
				code += "\t\t\t" + _csharpDB.GetClassPath() + " obj = new " + _csharpDB.GetClassPath() +
						"(dbconn, GetQueryTimeout(\"" + Interface.Model.ModelInfo.Prefix + "\"));\r\n";
				// Only downloads and uploads need the temporary directory set on the database
				// object.
				if(method.Operation == EOperation.opDownload || method.Operation == EOperation.opUpload)
				{
					code += "\t\t\tAssignTemporaryDirectory(obj);\r\n";
				}

				// These operations have a data contract from WriteDataContracts, so their result
				// is wrapped through CopyDBReturn.
				if (method.Operation != EOperation.opNew && method.Operation != EOperation.opSet &&
					method.Operation != EOperation.opDelete)
				{
					code += "\t\t\treturn " +
							GetDataContractName(method) + ".CopyDBReturn(obj." + method.SafeName + "(" + WritePassArgumentList(method) + "));\r\n";
				}
				else
				{
					code += "\t\t\treturn obj." + method.SafeName + "(" + WritePassArgumentList(method) + ");\r\n";
				}

				code += "\t\t}\r\n";
			}

			return code;
		}


		/// <summary>
		/// Adds nothing of its own to the base class output.
		/// </summary>
		public override string WriteEndClass()
		{
			string code = string.Empty;

			code += base.WriteEndClass();

			return code;
		}

		/// <summary>
		/// Adds nothing of its own to the base class output.
		/// </summary>
		public override string WriteEndInterface()
		{
			string code = string.Empty;

			code += base.WriteEndInterface();

			return code;
		}
	}
}
