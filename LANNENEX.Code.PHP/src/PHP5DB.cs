/*
 * Generates PHP source for each published interface of a model: one database class per interface
 * and, when web services are enabled and the interface is not private, a SOAP server file, a SOAP
 * client proxy file, a WSDL document and one shared config file. Output is collected in the Files
 * map under each file name, either as a list of statement trees or as a finished string, and
 * GeneratedCode turns that map into file properties with code fragments. Start must run before
 * End, because Start creates Files. End walks the interfaces and fills each method body by
 * operation type; subclasses supply the SQL writers for new, delete, get, set and list, and this
 * class writes upload, download, custom and composed code. It then wraps each public method for
 * the web service and the proxy. Composed methods are emitted by recursion over their call list;
 * each call stores its result in a prv-prefixed PHP variable that later calls and the output code
 * read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using LANNENEX.Engine;
using LANNENEX.Code.PHP.lang;
using LANNENEX.Code.PHP.lang.expressions;
using LANNENEX.Code.PHP.lang.expressions.literals;
using LANNENEX.Code.PHP.lang.statements;
using LANNENEX.Code.PHP.lang.statements.control;
using LANNENEX.Interface;
using LANNENEX.SQL;

namespace LANNENEX.Code.PHP
{
	public abstract class PHP5DB : PHP5
	{
		/// <summary>
		/// All four flags below read and write through _GeneratorProperties cast with as to
		/// PHPProperties; if the list is unset or of another type, the cast yields null and the
		/// access throws a NullReferenceException.
		/// </summary>
		public bool GenerateWebService
		{
			get { return (_GeneratorProperties as Generators.PHPProperties).generateWS; }
			set { (_GeneratorProperties as Generators.PHPProperties).generateWS = value; }
		}

		public bool supportJSON
		{
			get { return (_GeneratorProperties as Generators.PHPProperties).supportJSON; }
			set { (_GeneratorProperties as Generators.PHPProperties).supportJSON = value; }
		}

		public bool supportTicket
		{
			get { return (_GeneratorProperties as Generators.PHPProperties).supportTicket; }
			set { (_GeneratorProperties as Generators.PHPProperties).supportTicket = value; }
		}

		public bool userLogin
		{
			get { return (_GeneratorProperties as Generators.PHPProperties).userLogin; }
			set { (_GeneratorProperties as Generators.PHPProperties).userLogin = value; }
		}

		/// <summary>
		/// These names serve as attribute names on the incoming SOAP request object, as keys in the
		/// proxy's request array and as extra WSDL parameter names, so all three places must agree.
		/// </summary>
		public const string ticket = "ticket";
		public const string userid = "userid";
		public const string password = "password";

		/// <summary>
		/// Appended after the interface's safe name and before the extension in GetFileName, so it
		/// changes every DB, WS, Proxy and WSDL file name.
		/// </summary>
		public string FileSuffix = string.Empty;
		protected readonly string ConnectionResourceName = "ConnectionResource";
		/// <summary>
		/// These PHP variable expressions are built once in the constructor and reused in every
		/// generated function, so all functions share the same names, for example $rv for the
		/// result and $ConnectionResource for the connection.
		/// </summary>
		protected readonly VariableExpression ConnectionResource;
		protected readonly VariableExpression ReturnVar;
		protected readonly StringLiteral LANNENEXBlobs;
		protected readonly VariableExpression sql_stmt;
		protected readonly VariableExpression transactionId;
		protected readonly VariableExpression fileHandle;

		internal PHP5DB()
			: base()
		{
			sql_stmt = Var("sql_stmt");
			ReturnVar = Var("rv");
			ConnectionResource = Var(ConnectionResourceName);
			// Used as a prefix, followed by an md5 of a unique id, when naming temporary files for
			// upload and download transactions.
			LANNENEXBlobs = _(".RISEBLOB");
			transactionId = Var("transactionId");
			fileHandle = Var("fileHandle");
		}

		internal new string GetFileName(CIFInterface inter, string type)
		{
			return GetFileName(inter, type, FileExtension);
		}

		/// <summary>
		/// Example: prefix App, type WSDL, safe name Orders, empty FileSuffix and extension .xml
		/// give App.WSDL.Orders.xml. A null extension gives App.WSDL.Orders, which End uses to
		/// derive class names before it adds the extension.
		/// </summary>
		internal new string GetFileName(CIFInterface inter, string type, string extension)
		{
			return inter.Model.ModelInfo.Prefix + "." + type + "." + inter.SafeName + FileSuffix + (extension ?? string.Empty);
		}

		public virtual string Description { get { return "PHP Code Generator"; } }
		public ETypeOfCodeGenerator Type { get { return ETypeOfCodeGenerator.APPLICATION; } }

		#region Generator Settings

		protected CPropertyList _GeneratorProperties;
		public CPropertyList GeneratorProperties { get { return _GeneratorProperties; } set { _GeneratorProperties = value; } }

		#endregion Generator Settings

		#region Use Dictionary For Generated Code

		/// <summary>
		/// Each Files entry becomes one file. A statement list is turned into a PHP opening-tag
		/// fragment followed by one fragment per statement, and any other value is turned into one
		/// fragment from its ToString. Fragment keys are fresh GUIDs, so they carry no order, and
		/// the text order depends on the dictionary's enumeration order when CodePageAsString joins
		/// the values.
		/// </summary>
		public CGeneratedCode GeneratedCode
		{
			get
			{
				CGeneratedCode generatedCode = new CGeneratedCode();
				Dictionary<string, string> codeFragements;
				ETypeOfCode type;
				EOverwriteBehavior overwriteBehavior;
				foreach (KeyValuePair<string, object> fileNameCode in Files)
				{
					codeFragements = new Dictionary<string, string>();
					// This is an exact type check, so only a plain List<Statement> gets the PHP
					// tag; string entries such as the WSDL are written exactly as stored.
					if (typeof(List<Statement>).Equals(fileNameCode.Value.GetType()))
					{
						codeFragements.Add(Guid.NewGuid().ToString(), StartPHPTag + NewLine);
						foreach (Statement statement in (List<Statement>)fileNameCode.Value)
						{
							codeFragements.Add(Guid.NewGuid().ToString(), statement.ToString());
						}
					}
					else
					{
						codeFragements.Add(Guid.NewGuid().ToString(), fileNameCode.Value.ToString());
					}
					// The .config.php test must come before the .php test, or config files would
					// be classed as source. Example: App.config.php gives CONFIGURATION,
					// App.DB.Orders.php gives APPLICATIONSOURCE, App.WSDL.Orders.xml gives
					// CONFIGURATION, and any other name gives CUSTOM. All of these tests run on
					// the lowercased name.
					type = fileNameCode.Key.ToLower().EndsWith(".config.php") ? ETypeOfCode.CONFIGURATION :
						fileNameCode.Key.ToLower().EndsWith(".php") ? ETypeOfCode.APPLICATIONSOURCE :
						fileNameCode.Key.ToLower().EndsWith(".xml") ? ETypeOfCode.CONFIGURATION :
						ETypeOfCode.CUSTOM;
					overwriteBehavior = fileNameCode.Key.ToLower().EndsWith(".config.php") ?
						EOverwriteBehavior.LEAVE :
						EOverwriteBehavior.OVERWRITE;
					generatedCode.Add(
						new CFileProperties(fileNameCode.Key) { BOM = !fileNameCode.Key.EndsWith(FileExtension), Type = type, OverwriteBehavior = overwriteBehavior },
						codeFragements
					);
				}

				return generatedCode;
			}
		}

		/// <summary>
		/// The file argument is not used. The result is every fragment value concatenated with no
		/// separator, in the dictionary's enumeration order.
		/// </summary>
		public string CodePageAsString(CFileProperties file, Dictionary<string, string> dictionary)
		{
			string[] parts = new string[dictionary.Count];
			dictionary.Values.CopyTo(parts, 0);
			return string.Join(string.Empty, parts);
		}

		#endregion Use Dictionary For Generated Code

		#region Generator Control

		/// <summary>
		/// End and GetFile both rely on Files, so Start has to be called first; calling it again
		/// discards everything collected so far.
		/// </summary>
		public void Start(CModel modelBeforeSnapshot)
		{
			Files = new SortedDictionary<string, object>();
		}

		/// <summary>
		/// Empty, so individual model changes add nothing; all output is built from the final model
		/// snapshot in End.
		/// </summary>
		public void Generate(CModel modelBeforeChange, CEvolution change)
		{
		}

		/// <summary>
		/// Creates an empty statement list the first time a name is requested. An entry that
		/// already holds a string, such as a WSDL document, makes the cast throw an
		/// InvalidCastException.
		/// </summary>
		public List<Statement> GetFile(string name)
		{
			if (!Files.ContainsKey(name)) { Files[name] = new List<Statement>(); }
			return (List<Statement>)Files[name];
		}

		#region End

		/// <summary>
		/// Keyed by file name and kept sorted by key. Values are List&lt;Statement&gt; for PHP
		/// files and string for finished text.
		/// </summary>
		protected SortedDictionary<string, object> Files;

		/// <summary>
		/// Runs once per generation over all published interfaces. Each interface gets a class
		/// filled method by method, while the server, proxy and WSDL objects are extended in step
		/// inside the same method loop.
		/// </summary>
		public void End(CModel modelAfterSnapshot)
		{
			// Only the first interface that generates a web service writes the config file, and it
			// writes it from that interface's data.
			bool configWritten = false;

			foreach (CInterface interf in modelAfterSnapshot.Publish.Interfaces)
			{
				// The global flag is combined with the interface's privacy, so a private interface
				// gets only its DB file.
				bool generateWebService = GenerateWebService && !interf.IsPrivate;
				CIFInterface inter = new CIFInterface(modelAfterSnapshot, interf);
				string filenameDB = GetFileName(inter, "DB", null);
				string filenameWS = GetFileName(inter, "WS", null);
				string filenameProxy = GetFileName(inter, "Proxy", null);
				// Example: App.DB.Orders becomes the PHP class name AppDBOrders. Server and proxy
				// class names are derived from the WS and Proxy file names in the same way.
				string className = filenameDB.Replace(".", string.Empty);
				ClassStatement cls = Cls(className);
				// ws, proxy and wsdl stay null when no web service is generated; every later use
				// of them sits inside a generateWebService check.
				Extensions.SoapServer ws = generateWebService ? new Extensions.SoapServer(this, filenameWS.Replace(".", string.Empty), className, inter) : null;
				Extensions.SoapClient proxy = generateWebService ? new Extensions.SoapClient(this, filenameProxy.Replace(".", string.Empty), inter, supportTicket, userLogin) : null;

				// The extension is added only after className has been taken from the bare name,
				// so class names never contain it.
				filenameDB = filenameDB + FileExtension;
				WSDLWriter wsdl = generateWebService ? new WSDLWriter(inter) : null;
				List<Expression> wsMethodNames = new List<Expression>();

				List<Statement> currentList = GetFile(filenameDB);
				// Each DB file include_once's the DB files of all other interfaces, located
				// relative to the including file's directory, so that composed methods can
				// construct objects of other interfaces' classes.
				foreach (CInterface checkInterf in modelAfterSnapshot.Publish.Interfaces)
				{
					if (checkInterf != interf)
					{
						currentList.Add(IncOnce(Concat(Id("dirname").Call(Id("__FILE__")), _("/" + GetFileName(new CIFInterface(modelAfterSnapshot, checkInterf), "DB")))));
					}
				}
				// The class is stored in the file now, while its functions are added later in the
				// method loop; because the list holds the same object, the later additions still
				// appear when the statements are turned into text.
				currentList.Add(GenerateClassForInterface(cls, inter));

				if (generateWebService)
				{
					filenameWS = filenameWS + FileExtension;
					filenameProxy = filenameProxy + FileExtension;
					string filenameConfig = "config";
					// The name is the model prefix plus .config plus FileExtension; when that
					// extension is .php, GeneratedCode classifies it as configuration with LEAVE
					// behavior.
					filenameConfig = inter.Model.ModelInfo.Prefix + "." + filenameConfig + FileExtension;

					VariableExpression serverObj;

					#region File Config

					if (!configWritten)
					{
						GetFile(filenameConfig).AddRange(GenerateWebServiceConfig(inter, new List<Statement>()));
						configWritten = true;
					}

					#endregion File Config

					#region File WS

					// Order inside the WS file: include the config file, include the DB file,
					// declare the SOAP server class, then the request dispatch block below.
					currentList = GetFile(filenameWS);
					currentList.Add(IncOnce(Concat(Id("dirname").Call(Id("__FILE__")), _("/" + filenameConfig))));
					currentList.Add(IncOnce(Concat(Id("dirname").Call(Id("__FILE__")), _("/" + filenameDB))));
					currentList.Add(ws);

					serverObj = Var(className + "Server");

					Statement jsonHandling;
					// Without JSON support, a JSON POST reaches a generated throw instead of a
					// method call.
					if (supportJSON)
					{
						jsonHandling = Stmt(serverObj.InstAttr("json").Call());
					}
					else
					{
						jsonHandling = Throw(_("This web service doesn't support JSON!"));
					}

					#region Exception Handling

					// Generated dispatch: a POST runs PrefixInit::Start when that method exists,
					// creates the server and sends the request to json or to the SOAP handle
					// depending on CONTENT_TYPE. A GET with query XSL prints a stylesheet that
					// lists operations. Any other GET loads the WSDL file, points every address at
					// the current scheme, host and script, and, unless the query is WSDL, adds a
					// stylesheet instruction pointing to ?XSL. strpos is compared with !== false
					// because a match at position 0 returns 0. Any exception sends a 500 status
					// and is rethrown.
					currentList.Add(
						Try(
							If(BinOp(Var("_SERVER")["REQUEST_METHOD"], "==", _("POST")),
								If(Call("method_exists", _(inter.Model.ModelInfo.Prefix + "Init"), _("Start")),
									Stmt(Call("call_user_func", array(_(inter.Model.ModelInfo.Prefix + "Init"), _("Start"))))),
								Stmt(Assign(serverObj, New(ws.Name.ToString()))),
								If(BinOp(BinOp(Call("array_key_exists", _("CONTENT_TYPE"), Var("_SERVER")), "===", True), "&&", BinOp(Call("strpos", Idx(Var("_SERVER"), _("CONTENT_TYPE")), _("application/json")), "!==", False)),
									jsonHandling
								).AddElse(
									Stmt(serverObj.InstAttr("handle").Call())
								)
							).AddElseIf(BinOp(strtoupper(Var("_SERVER")["QUERY_STRING"]), "==", _("XSL")),
								Stmt(Id("header").Call(_("Content-Type: text/xml"))),
								Stmt(Id("echo").Call(_("<?xml version=\"1.0\" encoding=\"utf-8\"?><xsl:stylesheet version=\"1.0\" xmlns:xsl=\"http://www.w3.org/1999/XSL/Transform\" xmlns:wsdl=\"http://schemas.xmlsoap.org/wsdl/\" xmlns:s=\"http://www.w3.org/2001/XMLSchema\">"))),
								Stmt(Id("echo").Call(_("<xsl:output method=\"html\" indent=\"yes\"/>"))),
								Stmt(Id("echo").Call(_("<xsl:template match=\"/\"><html><body><a href=\"?WSDL\">WSDL</a><br /><xsl:apply-templates select=\"/wsdl:definitions/wsdl:portType/wsdl:operation\"/></body></html></xsl:template>"))),
								Stmt(Id("echo").Call(_("<xsl:template match=\"wsdl:operation\"><xsl:value-of select=\"@name\"/>(<xsl:apply-templates select=\"/wsdl:definitions/wsdl:types/s:schema/s:element[@name=current()/@name]/s:complexType/s:sequence/s:element\"/>)<br/></xsl:template>"))),
								Stmt(Id("echo").Call(_("<xsl:template match=\"s:element[1]\">$<xsl:value-of select=\"@name\"/></xsl:template>"))),
								Stmt(Id("echo").Call(_("<xsl:template match=\"s:element\">, $<xsl:value-of select=\"@name\"/></xsl:template>"))),
								Stmt(Id("echo").Call(_("</xsl:stylesheet>")))
							).AddElse(
								Stmt(Assign(Var("doc"), New("DOMDocument", _("1.0"), _("utf-8")))),
								Stmt(Var("doc").InstAttr("load").Call(Concat(Id("dirname").Call(Id("__FILE__")), _("/" + GetFileName(inter, "WSDL", ".xml"))))),
								Foreach(Var("doc").InstAttr("getElementsByTagName").Call(_("address")), Pair((Expression)null, Var("address")),
									new Statement[]
									{
										Stmt(Var("address").InstAttr("setAttribute").Call(_("location"), Concat(IfElse(BinOp(Call("array_key_exists", _("HTTPS"), Var("_SERVER")), "&&", BinOp(Var("_SERVER")["HTTPS"], "==", _("on"))), _("https"), _("http")), _("://"), Var("_SERVER")["HTTP_HOST"], Var("_SERVER")["PHP_SELF"])))
									}
								),
								Stmt(Id("header").Call(_("Content-Type: text/xml"))),
								If(BinOp(strtoupper(Var("_SERVER")["QUERY_STRING"]), "!=", _("WSDL")),
									new Statement[]
									{
										Stmt(Assign(Var("root"), Var("doc").InstAttr("getElementsByTagName").Call(_("definitions")))),
										Stmt(Assign(Var("root"), Var("root").InstAttr("item").Call(_(0)))),
										Stmt(Var("doc").InstAttr("insertBefore").Call(Var("doc").InstAttr("createProcessingInstruction").Call(_("xml-stylesheet"), _("type=\"text/xsl\" href=\"?XSL\"")), Var("root")))
									}
								),
								Stmt(Id("echo").Call(Var("doc").InstAttr("saveXML").Call()))
							)
						).AddCatch(Catch(Exception, Var("e"),
							Stmt(Call("header", Concat(Var("_SERVER")["SERVER_PROTOCOL"], _(" 500")))),
							Throw(Var("e"))
						))
					);

					#endregion Exception Handling

					#endregion File WS

					#region File Proxy

					// The proxy class is stored now and its functions are appended in the method
					// loop below.
					GetFile(filenameProxy).Add(proxy);

					#endregion File Proxy
				}

				#region Interface Code Generation

				// Each interface method yields a function in the DB class and, when public and web
				// services are on, a server wrapper, a proxy method and a WSDL entry.
				foreach (CIFMethod method in inter.Methods)
				{
					MethodInfo methodInfo = new MethodInfo(method);
					// The boolean passed to GenerateFunction distinguishes this DB-class version
					// from the proxy version built later with false.
					FunctionStatement func = methodInfo.GenerateFunction(this, true);

					cls.Functions.Add(func);
					currentList = func.CodeBlock.Statements;

					// Each branch must leave the result in $rv, because a return of $rv is
					// appended after the switch. Get starts $rv as null and list starts it as an
					// empty array before the writer runs. A method that matches no operation and
					// is neither custom nor composed gets no body besides that return.
					switch (method.Operation)
					{
						case EOperation.opNew:
							WriteNewMethodReturnInt(methodInfo, func, ReturnVar);
							break;
						case EOperation.opDelete:
							WriteDeleteMethodReturnInt(methodInfo, func, ReturnVar);
							// The check uses strict !== against 1, so at runtime 0 or 2 deleted
							// rows both throw, for example with the message Operation resulted in
							// 0 row(s) being deleted.
							func.CodeBlock.Add(If(BinOp(ReturnVar, "!==", _(1)), ThrowException(Concat(_("Operation resulted in "), ReturnVar, _(" row(s) being deleted")))));
							break;
						case EOperation.opGet:
							// The null set here is what the following check tests, so a get that
							// finds no row throws Operation selected no rows.
							func.CodeBlock.Add(Stmt(Assign(ReturnVar, Null)));
							WriteGetMethodReturnObject(methodInfo, func, ReturnVar);
							func.CodeBlock.Add(If(is_null(ReturnVar), ThrowException("Operation selected no rows")));
							break;
						case EOperation.opSet:
							WriteSetMethodReturnInt(methodInfo, func, ReturnVar);
							func.CodeBlock.Add(If(BinOp(ReturnVar, "!==", _(1)), ThrowException(Concat(_("Operation resulted in "), ReturnVar, _(" row(s) being updated")))));
							break;
						case EOperation.opList:
							func.CodeBlock.Add(Stmt(Assign(ReturnVar, array())));
							WriteListMethodReturnArray(methodInfo, func, ReturnVar);
							break;
						case EOperation.opUpload:
							WriteUploadMethodCode(methodInfo, func, ReturnVar);
							break;
						case EOperation.opDownload:
							WriteDownloadMethodCode(methodInfo, func, ReturnVar, new List<Statement>());
							break;
						default:
							if (method.Type == EIFMethodType.Custom)
							{
								WriteCustomCode(methodInfo, func, ReturnVar);
							}
							else if (method.Type == EIFMethodType.Composed)
							{
								WriteComposedCode(methodInfo, func, ReturnVar);
							}
							break;
					}

					// Appended after the operation-specific code, so every DB function ends by
					// returning $rv.
					func.CodeBlock.Add(Return(ReturnVar));
					// The server wrapper takes one request object named after the method, while
					// the proxy method keeps the real parameter list and packs it into a request.
					if (generateWebService && !method.IsPrivate)
					{
						bool requiresConnection = method.RequiresConnectionEx();
						// func now refers to the server-side function; the DB function has already
						// been added to cls.
						func = Func(Mod(Visibility.PUBLIC), methodInfo.Name);
						ws.Functions.Add(func);
						wsMethodNames.Add(_(methodInfo.Name));

						FunctionStatement wsfunc = methodInfo.GenerateFunction(this, false);
						proxy.Functions.Add(wsfunc);


						// SOAP delivers the whole request as one object, so the wrapper declares a
						// single parameter named after the method, with no default.
						func.Parameters.Add(Var(method.SafeName), null);
						if (requiresConnection)
						{
							// Connection setup comes from the subclass and is emitted before the
							// credential checks, because those checks pass $ConnectionResource to
							// Verify.
							func.CodeBlock.AddStatement(ToolboxGenerateWebServiceCreateConnection(inter).ToArray());
						}

						if (supportTicket)
						{
							// Verify that ticket is present AND that it is valid.
							func.CodeBlock.Add(
								If(
									Not(
											Id(inter.Model.ModelInfo.Prefix + "Ticket").ClassAttr("Verify").Call(ConnectionResource, Attr(Var(method.SafeName), true, ticket))
									),
									ThrowException("Login failed, invalid ticket!")
								)
							);
						}

						if (userLogin)
						{
							// Verify that userid AND password are present AND that they are valid.
							func.CodeBlock.Add(
								If(
									Not(
											Id(inter.Model.ModelInfo.Prefix + "Login").ClassAttr("Verify").Call(ConnectionResource, Attr(Var(method.SafeName), true, userid), Attr(Var(method.SafeName), true, password))
									),
									ThrowException("Login failed, invalid userid or password!")
								)
							);
						}

						foreach (KeyValuePair<string, CIFMethod2.VariableInfo> parameter in methodInfo.Parameters)
						{
							// DateTime parameters on the request are parsed with UTC as the
							// default zone and rewritten in the Y-m-d\TH:i:s pattern; null values
							// are left as they are.
							if (typeof(DateTime).Equals(parameter.Value.Type))
							{
								// Normalize the date string received from the web service
								func.CodeBlock.Add(
									If(Not(is_null(Var(methodInfo.Name).InstAttr(parameter.Key))),
										Stmt(Assign(Var(methodInfo.Name).InstAttr(parameter.Key), Id("date_format").Call(New(Id("DateTime"), Var(methodInfo.Name).InstAttr(parameter.Key), New(Id("DateTimeZone"), _("UTC"))), _("Y-m-d\\TH:i:s"))))
									)
								);
							}
						}

						#region Call Bobbed method as this object

						if (requiresConnection)
						{
							// The wrapper builds a DB-class object for this interface, handing it
							// the connection only when the method needs one.
							func.CodeBlock.AddStatement(Stmt(Assign("obj", New(inter.Model.ModelInfo.Prefix + "DB" + inter.SafeName, ConnectionResource))));
						}
						else
						{
							func.CodeBlock.AddStatement(Stmt(Assign("obj", New(inter.Model.ModelInfo.Prefix + "DB" + inter.SafeName))));
						}
						// The call starts with no arguments; they are added further down, after
						// the statement is already in the block, which works because the block
						// holds this same expression object.
						FunctionCallExpression objCall = Var("obj").InstAttr(method.SafeName).Call();
						func.CodeBlock.AddStatement(Stmt(Assign(ReturnVar, objCall)));

						#region 0 Rows Returned

						// Applies only when ResultFields exists and is empty: each returned
						// object, or each object in a returned array, gets methodReturnsNothing
						// set to 1.
						if (methodInfo.ResultFields != null && methodInfo.ResultFields.Count == 0)
						{
							if (methodInfo.ReturnsArray)
							{
								func.CodeBlock.AddStatement(If(Call("is_array", ReturnVar), Foreach(ReturnVar, Pair((Expression)null, Var("rv_element")), If(Call("is_object", Var("rv_element")), Stmt(Assign(Var("rv_element").InstAttr("methodReturnsNothing"), _(1)))))));
							}
							else
							{
								func.CodeBlock.AddStatement(If(Call("is_object", ReturnVar), Stmt(Assign(ReturnVar.InstAttr("methodReturnsNothing"), _(1)))));
							}
						}

						#endregion 0 Rows Returned

						// The wrapper returns an object with one property named after the method
						// plus Result, for example GetOrderResult, which is the property the proxy
						// unwraps after its SOAP call.
						func.CodeBlock.AddStatement(Return(CastObj(array(Pair(method.SafeName + "Result", ReturnVar)))));

						#endregion Call Bobbed method as this object

						// The arguments are the request attributes, taken in the proxy function's
						// parameter order, so the DB method receives them in the same order it
						// declares.
						foreach (KeyValuePair<VariableExpression, Expression> param in wsfunc.Parameters)
						{
							objCall.Parameters.Add(Var(method.SafeName).InstAttr(param.Key.Name.ToString()));
						}

						// In the proxy, parameters that are neither string nor byte[] are put into
						// the request array unconditionally. Strings and byte arrays are added
						// further down only when they are not null, so null ones are left out of
						// the request.
						ArrayExpression castToAnytype = array();
						foreach (KeyValuePair<string, CIFMethod2.VariableInfo> parameter in methodInfo.Parameters)
						{
							if (
								!(
									typeof(string).Equals(parameter.Value.Type) || typeof(byte[]).Equals(parameter.Value.Type)
								)
							)
							{
								castToAnytype.OrderedMap.Add(Pair(parameter.Key, Var(parameter.Key)));
							}
						}

						wsfunc.CodeBlock.Add(
							Stmt(Assign(ReturnVar, castToAnytype))
						);

						if (supportTicket)
						{
							wsfunc.CodeBlock.Add(Stmt(Assign(ReturnVar[ticket], ThisAttr(ticket))));
						}

						if (userLogin)
						{
							wsfunc.CodeBlock.Add(Stmt(Assign(ReturnVar[userid], ThisAttr(userid))));
							wsfunc.CodeBlock.Add(Stmt(Assign(ReturnVar[password], ThisAttr(password))));
						}

						// Credentials were already placed into $rv from the proxy object's own
						// properties before these optional values are added.
						foreach (KeyValuePair<string, CIFMethod2.VariableInfo> parameter in methodInfo.Parameters)
						{
							if (typeof(string).Equals(parameter.Value.Type) || typeof(byte[]).Equals(parameter.Value.Type))
							{
								wsfunc.CodeBlock.Add(
									If(
										Not(is_null(Var(parameter.Key))),
										Stmt(
											Assign(ReturnVar[parameter.Key], Var(parameter.Key))
										)
									)
								);
							}
						}

						// The request array is cast to an object and wrapped under the method
						// name, matching the single request parameter of the server wrapper.
						wsfunc.CodeBlock.Add(Stmt(Assign(ReturnVar, ThisAttr("__soapCall").Call(_(method.SafeName), array(Pair(method.SafeName, CastObj(ReturnVar)))))));

						// A null response becomes an empty stdClass; otherwise the
						// MethodNameResult property is unwrapped.
						wsfunc.CodeBlock.AddStatement(Stmt(Assign(ReturnVar, IfElse(is_null(ReturnVar), New("stdClass"), ReturnVar.InstAttr(method.SafeName + "Result")))));

						// For list, custom and composed methods that return arrays, the proxy
						// first unwraps the inner property named by MethodReturnValue. If the
						// value is still not an array, it becomes a one-element array when it is a
						// single row (for lists, an object with an ID property; otherwise any
						// object with properties), and an empty array otherwise.
						switch (method.Operation)
						{
							case EOperation.opList:
								wsfunc.CodeBlock.AddStatement(If(Call("property_exists", ReturnVar, _(method.Model.Naming.MethodNaming.MethodReturnValue(method.SafeName))), Stmt(Assign(ReturnVar, ReturnVar.InstAttr(method.Model.Naming.MethodNaming.MethodReturnValue(method.SafeName))))));
								wsfunc.CodeBlock.AddStatement(If(Not(Call("is_array", ReturnVar)), Stmt(Assign(ReturnVar, IfElse(Call("property_exists", ReturnVar, _("ID")), array(ReturnVar), array())))));
								break;
							case EOperation.opNew:
							case EOperation.opDelete:
							case EOperation.opGet:
							case EOperation.opSet:
							case EOperation.opUpload:
							case EOperation.opDownload:
								break;
							default:
								if (method.Type == EIFMethodType.Composed || method.Type == EIFMethodType.Custom)
								{
									if (method.ReturnsArray())
									{
										wsfunc.CodeBlock.AddStatement(If(Call("property_exists", ReturnVar, _(method.Model.Naming.MethodNaming.MethodReturnValue(method.SafeName))), Stmt(Assign(ReturnVar, ReturnVar.InstAttr(method.Model.Naming.MethodNaming.MethodReturnValue(method.SafeName))))));
										wsfunc.CodeBlock.AddStatement(If(Not(Call("is_array", ReturnVar)), Stmt(Assign(ReturnVar, IfElse(Call("count", Call("get_object_vars", ReturnVar)), array(ReturnVar), array())))));
									}
								}
								break;
						}

						wsfunc.CodeBlock.AddStatement(Return(ReturnVar));

						// The request declares the credentials too, or SoapClient leaves them out.
						if (supportTicket)
							methodInfo.Parameters.Add(ticket, new CIFMethod2.VariableInfo { Name = ticket, Type = typeof(string) });
						// These parameters are added only after the server and proxy bodies have
						// been built, so they reach the WSDL but not the PHP parameter loops
						// above.
						if (userLogin)
						{
							methodInfo.Parameters.Add(userid, new CIFMethod2.VariableInfo { Name = userid, Type = typeof(string) });
							methodInfo.Parameters.Add(password, new CIFMethod2.VariableInfo { Name = password, Type = typeof(string) });
						}
						// The WSDL gets the method with the credential parameters included, so
						// SOAP clients declare and send them.
						wsdl.AddMethod(methodInfo);
					}
				}

				#endregion Interface Code Generation

				if (generateWebService)
				{
					// Stored as a plain string, so GeneratedCode writes it without a PHP tag, and
					// its .xml name classifies it as configuration.
					Files[GetFileName(inter, "WSDL", ".xml")] = wsdl.ToString() + NewLine;

					if (supportJSON)
					{
						//
						// Add JSON WebService
						//
						FunctionStatement json = Func(Mod(Visibility.PUBLIC), "json");
						ws.Functions.Add(json);

						json.CodeBlock.Add(Stmt(Call("header", _("Cache-Control: no-cache"))));
						json.CodeBlock.Add(Stmt(Call("header", _("Expires: -1"))));
						json.CodeBlock.Add(Stmt(Call("header", _("Content-type: application/json"))));
						// Generated JSON endpoint: the method name is the PATH_INFO after its
						// leading slash. For example, a POST to the WS script with /GetOrder
						// appended calls $this->GetOrder with the JSON-decoded body and echoes the
						// JSON of $rv->GetOrderResult.
						json.CodeBlock.Add(Stmt(Assign(Var("function"), Call("ltrim", Idx(Var("_SERVER"), _("PATH_INFO")), _("/")))));
						// The strict in_array restricts calls to the public web service method
						// names collected in wsMethodNames; any other name throws Unknown method
						// followed by the name.
						json.CodeBlock.Add(If(Not(Call("in_array", Var("function"), array(wsMethodNames.ToArray()), True)), ThrowException(Concat(_("Unknown method "), Var("function")))));
						json.CodeBlock.Add(Stmt(Assign(Var("retval"), Concat(Var("function"), _("Result")))));
						// The trimmed raw request body is decoded with json_decode and passed as
						// the single request object, the same shape the SOAP wrappers expect.
						json.CodeBlock.Add(Stmt(Assign(Var("rv"), Call("call_user_func", array(This, Var("function")), Call("json_decode", Call("trim", Call("file_get_contents", _("php://input"))))))));
						json.CodeBlock.Add(Echo(Call("json_encode", Attr(Var("rv"), true, Id(Var("retval"))))));
					}
				}
			}
		}

		#endregion End

		/// <summary>
		/// The base version adds nothing, so without an override the config file contains only the
		/// PHP opening tag.
		/// </summary>
		protected virtual List<Statement> GenerateWebServiceConfig(CIFInterface inter, List<Statement> statements)
		{
			return statements;
		}

		protected virtual void GenerateWebServiceClass(string filenameWS, string filenameProxy,
			string className, string classNameWS, string classNameProxy, CIFInterface inter)
		{ }

		/// <summary>
		/// Returns the class unchanged; End then adds one function per interface method to it.
		/// </summary>
		protected virtual ClassStatement GenerateClassForInterface(ClassStatement cls, CIFInterface inter)
		{
			return cls;
		}

		#endregion Generator Control

		#region Each Method Type

		// WriteCustomCode is very similar to ComposedMethodCall, when changing one consider changing the other.
		protected virtual void WriteCustomCode(MethodInfo meth, FunctionStatement func, VariableExpression ReturnVar)
		{
			// Generated code include_once's the custom include file, constructs the custom class,
			// passing $this->ConnectionResource when the method needs a connection, and calls the
			// same-named method. When the class or include is empty, the generated function throws
			// at runtime instead.
			CIFMethod method = meth.Method;
			List<Statement> statements = new List<Statement>();

			statements.Add(IncOnce(_(method.Include + FileExtension)));
			if (!string.IsNullOrEmpty(method.Class) && !string.IsNullOrEmpty(method.Include))
			{
				if (method.RequiresConnection())
				{
					statements.Add(Stmt(Assign("customObject", New(method.Class, ThisAttr(ConnectionResourceName)))));
				}
				else
				{
					statements.Add(Stmt(Assign("customObject", New(method.Class))));
				}
				// The generated function's own parameter variables are passed through in
				// declaration order.
				statements.Add(Stmt(Assign(ReturnVar, Var("customObject").InstAttr(method.SafeName).Call(new List<VariableExpression>(func.Parameters.Keys).ToArray()))));
			}
			else
			{
				statements.Add(ThrowException("Custom method '" + method.SafeName + "' has no implementation!"));
			}

			func.CodeBlock.Statements.AddRange(statements);
		}

		// WriteComposedCode is very similar to ComposedMethodCall, when changing one consider changing the other.
		protected virtual void WriteComposedCode(MethodInfo meth, FunctionStatement func, VariableExpression ReturnVar)
		{
			// Generated state: $rvl is the list of finished result rows, $crv is the row being
			// filled, starting from ToolboxInitReturnValue defaults, and $crvUsed records whether
			// $crv holds output not yet pushed onto $rvl.
			CIFMethod method = meth.Method;
			List<Statement> statements = new List<Statement>();

			VariableExpression rvl = Var("rvl");
			VariableExpression crv = Var("crv");
			VariableExpression crvUsed = Var("crvUsed");

			// These three assignments must come before the call code, which reads and updates all
			// three variables.
			statements.Add(Stmt(Assign(rvl, array())));
			statements.Add(Stmt(Assign(crv, ToolboxInitReturnValue(method))));
			statements.Add(Stmt(Assign(crvUsed, _(false))));

			List<string> composedExpressionNames = new List<string>();
			string definedVarName;
			// One object is created per distinct other interface, named after that interface's
			// SafeName plus Obj and sharing this connection. Example: two calls into a Customers
			// interface create $CustomersObj once. Calls into the same interface use $this.
			foreach (CIFCall call in method.Calls)
			{
				if (call.Method.Parent.Name.CompareTo(method.Parent.Name) != 0)
				{
					definedVarName = call.Method.Model.ModelInfo.Prefix + "DB" + call.Method.Parent.SafeName;
					if (!composedExpressionNames.Contains(definedVarName))
					{
						composedExpressionNames.Add(definedVarName);
						statements.Add(Stmt(Assign(call.Method.Parent.SafeName + "Obj", New(call.Method.Model.ModelInfo.Prefix + "DB" + call.Method.Parent.SafeName, ThisAttr(ConnectionResourceName)))));
					}
				}
			}

			// The recursion starts at call 0 and nests each later call inside the code of the one
			// before it.
			if (method.Calls.Count > 0)
			{
				statements.AddRange(ComposedMethodCall(method, 0, crvUsed, rvl, crv));
			}
			// The last row filled is still pending after the calls finish, so it is pushed here
			// when anything was assigned to it.
			statements.Add(If(crvUsed, Stmt(rvl.AddArrayElement(crv))));
			if (method.ReturnsArray())
			{
				statements.Add(Stmt(Assign(ReturnVar, rvl)));
			}
			else
			{
				// A non-array method returns the first collected row, or a fresh default object
				// when $rvl is empty.
				statements.Add(If(count(rvl), Stmt(Assign(ReturnVar, rvl[0]))).AddElse(Stmt(Assign(ReturnVar, ToolboxInitReturnValue(method)))));
			}

			func.CodeBlock.Statements.AddRange(statements);
		}

		// ComposedMethodCall is very similar to WriteComposedCode, when changing one consider changing the other.
		protected List<Statement> ComposedMethodCall(CIFMethod method, int callIndex, VariableExpression crvUsed, VariableExpression rvl, VariableExpression crv)
		{
			// Emits the code for call callIndex and, nested inside it, the code for all following
			// calls; past the last call it returns an empty list, which ends the recursion. The
			// callee's result is stored in $prv plus the call's SafeName.
			List<Statement> statements;
			string composedSigPart = string.Empty;

			if (method.Calls.Count > callIndex)
			{
				IfStatement mismatchIfStatement = ComposedMethodBegin(method, callIndex);
				// When a guard is needed, statements aliases the guard's own block, so everything
				// below lands inside the if.
				statements = mismatchIfStatement == null ? new List<Statement>() : mismatchIfStatement.CodeBlock.Statements;
				CIFCall call = method.Calls[callIndex];
				// The object name must match the variables created in WriteComposedCode: this for
				// the same interface, otherwise SafeName plus Obj.
				string callingObjName = (method.Parent.Name.CompareTo(call.Method.Parent.Name) == 0) ? "this" : call.Method.Parent.SafeName + "Obj";

				if (method.Parent.Name.CompareTo(call.Method.Parent.Name) != 0)
				{
					if (
						call.Method.Operation == EOperation.opGet ||
						call.Method.Operation == EOperation.opList ||
						call.Method.Type == EIFMethodType.Composed ||
						call.Method.Type == EIFMethodType.Custom
						)
					{
						composedSigPart += call.Method.Model.ModelInfo.Prefix + ".DB." + call.Method.Parent.SafeName + ".";
					}
				}

				statements.Add(
					Stmt(
						Assign(
							"prv" + call.SafeName,
							Var(callingObjName).InstAttr(call.Method.SafeName)
								.Call(ComposedMethodPassArgumentList(call).ToArray())
						)
					)
				);

				// When both the callee and this call return arrays, a for loop over $idx plus the
				// call name runs the output code and then all later calls once per row, so chained
				// list calls become nested loops.
				if (call.Method.ReturnsArray())
				{
					if (call.ReturnsArray())
					{
						ForStatement forIdxloop = For(
											Assign("idx" + call.SafeName, _(0)),
											BinOp(Var("idx" + call.SafeName), "<", count(Var("prv" + call.SafeName))),
											BinOp(Var("idx" + call.SafeName), "++", null));
						forIdxloop.CodeBlock.AddStatement(ComposedMethodOutput(method, call, crvUsed, rvl, crv).ToArray());
						forIdxloop.CodeBlock.AddStatement(ComposedMethodCall(method, callIndex + 1, crvUsed, rvl, crv).ToArray());
						statements.Add(forIdxloop);
					}
					else // call returns array image boolean
					{
						// MUST_BE_ONE requires exactly one row at runtime and fixes the index at
						// 0; otherwise only the row count is kept, for example $prvc1Count for a
						// call c1 whose first output argument is Count.
						if (call.Call.PostProcess == ECallPostProcess.MUST_BE_ONE)
						{
							statements.Add(If(BinOp(count(Var("prv" + call.SafeName)), "!=", _(1)),
								Throw("Exception", "Scalar operation did not return one row!")));
							statements.Add(Stmt(Assign("idx" + call.SafeName, _(0))));
						}
						else
						{
							statements.Add(Stmt(Assign("prv" + call.SafeName + call.OutArgs[0].SafeName, count(Var("prv" + call.SafeName)))));
						}
						statements.AddRange(ComposedMethodOutput(method, call, crvUsed, rvl, crv));
						statements.AddRange(ComposedMethodCall(method, callIndex + 1, crvUsed, rvl, crv));
					}
				}
				else
				{
					statements.AddRange(ComposedMethodOutput(method, call, crvUsed, rvl, crv));
					statements.AddRange(ComposedMethodCall(method, callIndex + 1, crvUsed, rvl, crv));
				}

				// With a guard, the caller receives only the if statement, since the generated
				// code already sits inside it.
				if (mismatchIfStatement != null)
				{
					statements = new List<Statement>();
					statements.Add(mismatchIfStatement);
				}
			}
			else
			{
				statements = new List<Statement>();
			}

			return statements;
		}

		// ComposedMethodCall is very similar to WriteComposedCode, when changing one consider changing the other.
		protected List<Statement> ComposedMethodOutput(CIFMethod method, CIFCall call, VariableExpression crvUsed, VariableExpression rvl, VariableExpression crv)
		{
			// Emits the statements that copy this call's outputs into $crv and sets $crvUsed to
			// true when at least one was copied.
			List<Statement> statements = new List<Statement>();
			if (call.ReturnsArray() && method.ReturnsArray())
			{
				// On every loop pass after the first, the pending row is pushed and a fresh one
				// started; outputs that came from earlier calls are then copied back from the last
				// pushed row, so each new row keeps the values set by the outer loops.
				IfStatement iftrue = If(BinOp(Var("idx" + call.SafeName), ">", _(0)));
				IfStatement ifmethod = If(crvUsed, Stmt(rvl.AddArrayElement(crv)), Stmt(Assign(crvUsed, _(false))), Stmt(Assign(crv, ToolboxInitReturnValue(method))));
				iftrue.CodeBlock.AddStatement(ifmethod);
				bool found;
				int callIdx;
				foreach (CIFParameter outArg in method.OutArgs)
				{
					found = false;
					// Searches only the calls before the current one, stopping at it, for one that
					// produces the method's output argument.
					for (callIdx = 0; callIdx < method.Calls.Count && !found && method.Calls[callIdx] != call; callIdx++)
					{
						foreach (CIFParameter callOutArg in method.Calls[callIdx].OutArgs)
						{
							if (outArg.SubParameter == callOutArg)
							{
								found = true;
								break;
							}
						}
					}
					if (found)
					{
						ifmethod.CodeBlock.AddStatement(
							Stmt(
								Assign(
									crv.InstAttr(outArg.SafeName),
									rvl[BinOp(count(rvl), "-", _(1))].InstAttr(outArg.SafeName)
								)
							)
						);
					}
				}
				statements.Add(iftrue);
			}

			// The source chosen depends on the callee: a count variable for HAS_RESULTS arrays,
			// the current row for other arrays, a property for get, composed and custom results,
			// and the scalar result itself for other operations.
			bool assigned = false;
			foreach (CIFParameter callOutArg in call.OutArgs)
			{
				foreach (CIFParameter outArg in method.OutArgs)
				{
					if (outArg.SubParameter == callOutArg)
					{
						if (call.Method.ReturnsArray())
						{
							if (call.Call.PostProcess == ECallPostProcess.HAS_RESULTS)
							{
								statements.Add(
									Stmt(
										Assign(
											crv.InstAttr(outArg.SafeName),
											Var("prv" + call.SafeName + call.OutArgs[0].SafeName)
										)
									)
								);
							}
							else
							{
								statements.Add(
									Stmt(
										Assign(
											crv.InstAttr(outArg.SafeName),
											Var("prv" + call.SafeName)[Var("idx" + call.SafeName)].InstAttr(callOutArg.SafeName)
										)
									)
								);
							}
						}
						else
						{
							if (call.Method.Operation == EOperation.opGet ||
								call.Method.Type == EIFMethodType.Composed ||
								call.Method.Type == EIFMethodType.Custom)
							{
								statements.Add(
									Stmt(
										Assign(
											crv.InstAttr(outArg.SafeName),
											Var("prv" + call.SafeName).InstAttr(callOutArg.SafeName)
										)
									)
								);
							}
							else
							{
								statements.Add(
									Stmt(
										Assign(
											crv.InstAttr(outArg.SafeName),
											Var("prv" + call.SafeName)
										)
									)
								);
							}
						}
						assigned = true;
						// Only the first method output argument mapped to this call output
						// argument is assigned.
						break;
					}
				}
			}
			if (assigned)
			{
				statements.Add(Stmt(Assign(crvUsed, _(true))));
			}

			return statements;
		}

		// ComposedMethodCall is very similar to WriteComposedCode, when changing one consider changing the other.
		protected List<Expression> ComposedMethodPassArgumentList(CIFCall call)
		{
			// Builds the argument list for one composed call, resolving each callee input through
			// the call's Map either to a parameter of the composed method or to an earlier call's
			// stored result.
			List<Expression> passArguments = new List<Expression>();

			if (call.Method.ReturnsArray())
			{
				// Array callees take a leading row limit. A non-iterated call passes 1, or 2 under
				// MUST_BE_ONE so that the later count check can see a second row. An iterated call
				// passes $maxRowsToReturn when the composed method returns an array, and null
				// otherwise.
				passArguments.Add(
					!call.ReturnsArray() ?
					(call.Call.PostProcess != ECallPostProcess.MUST_BE_ONE ? _(1) : _(2)) :
						!call.Parent.ReturnsArray() ?
						Null :
						Var("maxRowsToReturn")
				);
				// Extended-query callees, and upload or download callees among non-array methods,
				// stop generation with a CIFException.
				if (call.Method.ExtendedQuery)
				{
					throw new CIFException("Composed method invokes an extended query method.");
				}
			}
			else
			{
				if (call.Method.Operation == EOperation.opUpload)
				{
					throw new CIFException("Composed method invokes an upload method.");
				}
				if (call.Method.Operation == EOperation.opDownload)
				{
					throw new CIFException("Composed method invokes a download method.");
				}
			}

			CIFSource source;
			foreach (CIFParameter parameter in call.Method.InArgs)
			{
				// The Map lookup is keyed by the callee's parameter name, so every callee input
				// must have a mapping.
				source = call.Map[parameter.Name];
				if (source.Call == null)
				{
					passArguments.Add(Var(source.Parameter.SafeName));
				}
				else if (source.Call.Method.ReturnsArray())
				{
					if (source.Call.Call.PostProcess == ECallPostProcess.HAS_RESULTS)
					{
						passArguments.Add(
							Var("prv" + source.Call.SafeName + source.Parameter.SafeName)
						);
					}
					else
					{
						passArguments.Add(
							Var("prv" + source.Call.SafeName)[Var("idx" + source.Call.SafeName)]
								.InstAttr(source.Parameter.SafeName)
						);
					}
				}
				else
				{
					if (source.Call.Method.Operation == EOperation.opGet ||
					source.Call.Method.Type == EIFMethodType.Composed ||
					source.Call.Method.Type == EIFMethodType.Custom)
					{
						passArguments.Add(Var("prv" + source.Call.SafeName).InstAttr(source.Parameter.SafeName));
					}
					else
					{
						passArguments.Add(Var("prv" + source.Call.SafeName));
					}
				}
			}

			return passArguments;
		}

		// ComposedMethodCall is very similar to WriteComposedCode, when changing one consider changing the other.
		protected IfStatement ComposedMethodBegin(CIFMethod method, int callIndex)
		{
			// Builds the guard for one call: a not-null test for every nullable source that feeds
			// a non-nullable input, plus the call's condition, all joined with &&. Returns null
			// when neither applies. Example: one mismatched parameter p and a bool condition flag
			// under IfNot give if (!is_null($p) && !$flag).
			List<CIFParameter> parameterMismatches = ComposedMethodFindMismatch(method, callIndex);
			if (parameterMismatches.Count > 0 || method.Calls[callIndex].Condition != null)
			{
				List<Expression> checkingExpressions = new List<Expression>();
				for (int parameterMismatchesLcv = 0; parameterMismatchesLcv < parameterMismatches.Count; parameterMismatchesLcv++)
				{
					CIFSource source = method.Calls[callIndex].Map[parameterMismatches[parameterMismatchesLcv].Name];
					if (source.Call == null)
					{
						checkingExpressions.Add(
							Not(is_null(Var(source.Parameter.SafeName)))
						);
					}
					else if (source.Call.Method.ReturnsArray())
					{
						checkingExpressions.Add(
							Not(
								is_null(
									Var("prv" + source.Call.SafeName)[Var("idx" + source.Call.SafeName)]
										.InstAttr(source.Parameter.SafeName)
								)
							)
						);
					}
					else
					{
						checkingExpressions.Add(
							Not(
								is_null(
									Var("prv" + source.Call.SafeName).InstAttr(source.Parameter.SafeName)
								)
							)
						);
					}
				}
				if (method.Calls[callIndex].Condition != null)
				{
					CIFSource source = method.Calls[callIndex].Condition;
					Expression sourceValue = null;
					if (source.Call == null)
					{
						sourceValue = Var(source.Parameter.SafeName);
					}
					else if (source.Call.Method.ReturnsArray())
					{
						if (source.Call.Call.PostProcess == ECallPostProcess.HAS_RESULTS)
						{
							sourceValue = Var("prv" + source.Call.SafeName + source.Parameter.SafeName);
						}
						else
						{
							sourceValue = Var("prv" + source.Call.SafeName)[Var("idx" + source.Call.SafeName)]
								.InstAttr(source.Parameter.SafeName);
						}
					}
					else
					{
						sourceValue = Var("prv" + source.Call.SafeName).InstAttr(source.Parameter.SafeName);
					}
					// IfNot inverts the test: a nullable condition then requires null, and a bool
					// condition requires false.
					bool negate = (method.Calls[callIndex].Call.FlowControl.Type == EFlowControl.IfNot);
					Expression testExpression = null;
					if (source.Parameter.IsNullable)
					{
						testExpression = negate ? is_null(sourceValue) : Not(is_null(sourceValue));
					}
					else if (source.Parameter.DataType != null && source.Parameter.DataType == EDataType.dtBool)
					{
						testExpression = negate? Not(sourceValue) : sourceValue;
					}
					else
					{
						// Condition types that are neither nullable nor bool produce a test that
						// always passes.
						testExpression = BinOp(True, "===", True);
					}
					checkingExpressions.Add(testExpression);
				}

				return If(BinOpMulti("&&", checkingExpressions.ToArray())); // create a blank if statement
			}
			return null;
		}

		// ComposedMethodCall is very similar to WriteComposedCode, when changing one consider changing the other.
		protected List<CIFParameter> ComposedMethodFindMismatch(CIFMethod method, int callIndex)
		{
			// Lists the callee inputs whose mapped source parameter is nullable while the input
			// itself is not; sources with no parameter are skipped.
			List<CIFParameter> parameterMismatches = new List<CIFParameter>();

			CIFSource source;
			foreach (CIFParameter parameter in method.Calls[callIndex].Method.InArgs)
			{
				source = method.Calls[callIndex].Map[parameter.Name];
				// Non-nullable sources and nullable inputs need no runtime guard.
				if (source.Parameter != null && source.Parameter.IsNullable && !parameter.IsNullable)
				{
					parameterMismatches.Add(parameter);
				}
			}

			return parameterMismatches;
		}
		#endregion Each Method Type

		#region Method Type: NEW, DELETE, GET, SET, LIST

		/// <summary>
		/// Implemented by subclasses for a specific database; each must leave its result in the
		/// given variable, since End checks $rv afterwards for delete, get and set.
		/// </summary>
		protected abstract void WriteNewMethodReturnInt(MethodInfo meth, FunctionStatement func, VariableExpression ReturnVar);
		protected abstract void WriteDeleteMethodReturnInt(MethodInfo meth, FunctionStatement func, VariableExpression ReturnVar);
		protected abstract void WriteGetMethodReturnObject(MethodInfo meth, FunctionStatement func, VariableExpression ReturnVar);
		protected abstract void WriteSetMethodReturnInt(MethodInfo meth, FunctionStatement func, VariableExpression ReturnVar);
		protected abstract void WriteListMethodReturnArray(MethodInfo meth, FunctionStatement func, VariableExpression ReturnVar);

		#region Generator Toolbox

		/// <summary>
		/// Supplies the statements that set up $ConnectionResource inside each web service wrapper
		/// that needs a connection.
		/// </summary>
		protected abstract List<Statement> ToolboxGenerateWebServiceCreateConnection(CIFInterface inter);

		/// <summary>
		/// For each result column, an if on is_null of the row field is built with a type
		/// conversion: bool cast, UTC date formatting, float cast or int cast; other types get
		/// none. Example: a non-nullable int field Qty becomes: if null, throw Value 'null' is not
		/// allowed for 'Qty'; else cast to int.
		/// </summary>
		protected virtual List<Statement> ToolboxGenerateReadRow(MethodInfo method, VariableExpression result, VariableExpression rowArrayVar, List<Statement> statements)
		{
			IfStatement ifStatement;
			foreach (CIFMethod2.VariableInfo field in method.ResultColumns.Values)
			{
				ifStatement = If(is_null(rowArrayVar.InstAttr(field.Name)));
				if (typeof(bool).Equals(field.Type))
				{
					ifStatement.CodeBlock.Add(
						Stmt(
							Assign(
								rowArrayVar.InstAttr(field.Name),
								CastBool(rowArrayVar.InstAttr(field.Name))
							)
						)
					);
				}
				else if (typeof(DateTime).Equals(field.Type))
				{
					ifStatement.CodeBlock.Add(
						Stmt(
							Assign(
								rowArrayVar.InstAttr(field.Name),
								Id("date_format").Call(New(Id("DateTime"), rowArrayVar.InstAttr(field.Name), New(Id("DateTimeZone"), _("UTC"))), _("Y-m-d\\TH:i:s"))
							)
						)
					);
				}
				else if (typeof(double).Equals(field.Type))
				{
					ifStatement.CodeBlock.Add(
						Stmt(
							Assign(
								rowArrayVar.InstAttr(field.Name),
								CastFloat(rowArrayVar.InstAttr(field.Name))
							)
						)
					);
				}
				else if (typeof(int).Equals(field.Type))
				{
					ifStatement.CodeBlock.Add(
						Stmt(
							Assign(
								rowArrayVar.InstAttr(field.Name),
								CastInt(rowArrayVar.InstAttr(field.Name))
							)
						)
					);
				}
				// Nullable fields have their condition negated so the conversion runs only on
				// non-null values, and they are dropped when they have no conversion.
				if (field.Nullable)
				{
					if (ifStatement.CodeBlock.Count > 0)
					{
						ifStatement.Condition = Not(ifStatement.Condition);
						statements.Add(ifStatement);
					}
				}
				else
				{
					// The conversion block moves into the else branch and the then branch gets the
					// throw, so a non-nullable field is checked even when it has no conversion.
					ifStatement.Else = ifStatement.CodeBlock;
					ifStatement.CodeBlock = Block();
					ifStatement.AddStatement(ThrowException("Value 'null' is not allowed for '" + field.Name + "'"));
					statements.Add(ifStatement);
				}
			}

			return statements;
		}

		/// <summary>
		/// The default inserter puts a positional ? in the SQL for each parameter.
		/// </summary>
		protected virtual List<Statement> ToolboxListMethodGenerateSQLStatementCode(CIFMethod method, VariableExpression varName)
		{
			return ToolboxListMethodGenerateSQLStatementCode(method, varName,
				new ParmeterInserter(
					delegate()
					{
						return "?";
					}
				));
		}

		/// <summary>
		/// Builds the query text into varName from the column list onward; the text contains no
		/// SELECT keyword. Example: output columns A and B on table T with a filter give "A", "B"
		/// FROM "T" WHERE and the filter, then the extended criteria, ORDER BY and the extended
		/// sort order.
		/// </summary>
		protected virtual List<Statement> ToolboxListMethodGenerateSQLStatementCode(CIFMethod method, VariableExpression varName, ParmeterInserter parameterInsertCallback)
		{
			List<Statement> statements = new List<Statement>();
			VariableExpression extendedCriteria = Var("extendedCriteria");
			VariableExpression extendedSortOrder = Var("extendedSortOrder");
			Expression extendedCriteriaFinal = extendedCriteria;
			Expression extendedSortOrderFinal = extendedSortOrder;

			// For extended queries on a table, the runtime criteria and sort strings are
			// lowercased and each quoted lowercase column name is replaced with the quoted
			// MakeName form; a column with an empty name matches "id".
			if (method.ExtendedQuery && method.Table != null)
			{
				extendedCriteriaFinal = strtolower(extendedCriteriaFinal);
				extendedSortOrderFinal = strtolower(extendedSortOrderFinal);
				foreach (CSQLColumn column in method.Table.Columns)
				{
					extendedCriteriaFinal = str_replace(
							"\"" + (string.IsNullOrEmpty(column.Name) ? "id" : column.Name.ToLower()) + "\"",
							"\"" + column.MakeName() + "\"",
							extendedCriteriaFinal
						);
					extendedSortOrderFinal = str_replace(
							"\"" + (string.IsNullOrEmpty(column.Name) ? "id" : column.Name.ToLower()) + "\"",
							"\"" + column.MakeName() + "\"",
							extendedSortOrderFinal
						);
				}
			}

			string selectStatement = string.Empty;
			string selectRownum = string.Empty;
			foreach (CIFParameter outArg in method.OutArgs)
			{
				if (outArg.Column != null)
				{
					// Column names are joined with commas behind one leading space.
					selectRownum = selectRownum + (selectRownum == string.Empty ? " " : ", ") + "\"" + outArg.Column.MakeName() + "\"";
				}
				else if (outArg.ViewColumn != null) // Not fully supported optimizer might remove too many parameters, if too many parameters are required try using the column.
				{
					selectRownum = selectRownum + (selectRownum == string.Empty ? " " : ", ") + "\"" + outArg.ViewColumn.Name + "\"";
				}
			}
			// With neither a table nor a view, the query text names NO_SUCH_TABLE.
			selectStatement += selectRownum + " FROM \"" + (method.Table != null ? method.Table.MakeName() :
				method.View != null ? method.View.MakeName() : "NO_SUCH_TABLE") + "\"";

			if (!string.IsNullOrEmpty(method.FilterBy))
			{
				selectStatement += " WHERE " + method.GetReplacedValue(method.FilterBy, false, parameterInsertCallback);
			}
			statements.Add(Stmt(Assign(varName, _(selectStatement))));
			// The generated test trims the criteria inside strlen, so blank criteria add nothing.
			// The criteria are joined with WHERE, or with AND when a filter already exists, and
			// wrapped in parentheses.
			if (method.ExtendedQuery)
			{
				statements.Add(
					If(BinOp(Not(is_null(extendedCriteria)), "&&", strlen(Assign(extendedCriteria, trim(extendedCriteria)))),
						Stmt(
							BinOp(
								varName,
								".=",
								Concat(
									_((string.IsNullOrEmpty(method.FilterBy) ? " WHERE " : " AND ") + "("),
									extendedCriteriaFinal,
									_(")")
								)
							)
						)
					)
				);
			}
			if (!string.IsNullOrEmpty(method.OrderBy))
			{
				// The static order comes first; extended sort terms follow after ORDER BY or a
				// comma.
				statements.Add(Stmt(BinOp(varName, ".=", _(" ORDER BY " + method.GetReplacedValue(method.OrderBy, true)))));
			}
			if (method.ExtendedQuery)
			{
				statements.Add(If(BinOp(Not(is_null(extendedSortOrder)), "&&", strlen(Assign(extendedSortOrder, trim(extendedSortOrder)))),
					Stmt(
						BinOp(
							varName,
							".=",
							Concat(
								_(string.IsNullOrEmpty(method.OrderBy) ? " ORDER BY " : ", "),
								extendedSortOrderFinal
							)
						)
					)
				));
			}

			return statements;
		}

		/// <summary>
		/// Returns the first parameter that is not an ID, is bound to a column and has blob type;
		/// if there is none, generation stops with an exception.
		/// </summary>
		protected CIFParameter ToolboxUploadDownloadMethodGetBlobField(CIFMethod method, List<CIFParameter> paramList)
		{
			foreach (CIFParameter check in paramList)
			{
				if (!check.IsID && check.Column != null && check.DataType == EDataType.dtBlob)
				{
					return check;
				}
			}
			throw (new Exception("GetLargeParameter: No blob parameter in method " + method.Parent.Name + "." + method.Name + "!"));
		}

		/// <summary>
		/// Builds an object literal of default values per output argument: nullable gives null,
		/// bool false, date time the Unix epoch formatted as Y-m-d\TH:i:s, numbers and strings 0,
		/// and other types null.
		/// </summary>
		protected Expression ToolboxInitReturnValue(CIFMethod method)
		{
			List<PairExpression> pairs = new List<PairExpression>();
			foreach (CIFParameter parameter in method.OutArgs)
			{
				// Output arguments with no DataType get no property at all.
				if (parameter.DataType != null)
				{
					if (parameter.IsNullable)
					{
						pairs.Add(Pair(parameter.SafeName, Null));
					}
					else
					{
						switch (parameter.DataType.Value)
						{
							case EDataType.dtBool:
								pairs.Add(Pair(parameter.SafeName, _(false)));
								break;
							case EDataType.dtDateTime:
								pairs.Add(Pair(parameter.SafeName, Call("date_format", New(Id("DateTime"), _("@0"), New(Id("DateTimeZone"), _("UTC"))), _("Y-m-d\\TH:i:s"))));
								break;
							case EDataType.dtInt:
							case EDataType.dtDecimal:
							case EDataType.dtFloat:
							case EDataType.dtString:
								pairs.Add(Pair(parameter.SafeName, _(0)));
								break;
							case EDataType.dtBlob:
							case EDataType.dtID:
							case EDataType.dtUnknown:
							default:
								// unsupported type value is null
								pairs.Add(Pair(parameter.SafeName, Null));
								break;
						}
					}
				}
			}

			return CastObj(array(pairs.ToArray()));
		}
		#endregion Generator Toolbox

		#endregion Method Type: NEW, DELETE, GET, SET, LIST

		#region Method Type: UPLOAD

		// WriteUploadMethodCode and WriteDownloadMethodCode are very similar, when changing one consider changing the other.
		protected virtual void WriteUploadMethodCode(MethodInfo meth, FunctionStatement func, VariableExpression ReturnVar)
		{
			// Generated flow: a non-empty transaction id has slashes and backslashes replaced with
			// underscores and must name an existing file in the temp directory. Otherwise the
			// directory is created if missing, a new temp file is made and its base name becomes
			// the id. Example: a first call with 100 bytes returns a new id and 100; a second call
			// with that id and 50 bytes appends and returns 150.
			CIFMethod method = meth.Method;
			List<Statement> statements = func.CodeBlock.Statements;

			// sys_get_temp_dir is used because it is expected to be a writable, predictable, manageable folder.
			statements.Add(Stmt(Assign(fileHandle, Id("sys_get_temp_dir").Call())));

			// Handle the incoming transaction ID
			// if its NULL or empty, build/clean/normalize a new temporary file.
			// otherwise verify it and use the existing one.
			statements.Add(
				If(BinOp(Not(is_null(transactionId)), "&&", strlen(Assign(transactionId, trim(transactionId)))),
					If(Not(Id("is_file").Call(Assign(fileHandle, Concat(fileHandle, _("/"), Assign(transactionId, str_replace("\\", "_", str_replace("/", "_", transactionId))))))),
						ThrowException(Concat(_("Transaction "), transactionId, _(" not running!"))))
				).AddElse(
					If(BinOp(Not(Id("is_dir").Call(fileHandle)), "&&", Not(Id("mkdir").Call(fileHandle, _(511)))),
						ThrowException(Concat(_("Unable to mkdir "), fileHandle))),
					Stmt(Assign(fileHandle, Id("tempnam").Call(fileHandle, Concat(LANNENEXBlobs, Id("md5").Call(Id("uniqid").Call(Id("rand").Call(), _(true))))))),
					If(Not(fileHandle), ThrowException(_("Unable to create temporary file"))),
					Stmt(Assign(transactionId, Id("basename").Call(fileHandle))))
			);

			// A null blob is written as an empty string without FILE_APPEND, which empties the
			// file; any other value is appended. LOCK_EX applies in both cases.
			CIFParameter parameter = ToolboxUploadDownloadMethodGetBlobField(method, method.InArgs);
			statements.Add(
				Stmt(Assign(ReturnVar,
					CastObj(array(
						Pair("transactionId", transactionId),
						Pair(
							"totalBytesUploaded",
							Id("file_put_contents")
								.Call(
										fileHandle,
										IfElse(is_null(Var(parameter.SafeName)), _(""), Var(parameter.SafeName)),
										BinOpMulti("|",
													IfElse(is_null(Var(parameter.SafeName)), _(0), Id("FILE_APPEND")),
													Id("LOCK_EX")
										)
								)
						)
					))
				)
			));
			// file_put_contents returns false on failure, so a strict test is used; on success the
			// reported total is replaced by the file's full size, not the bytes written in this
			// call.
			statements.Add(
				If(BinOp(ReturnVar.InstAttr("totalBytesUploaded"), "===", _(false)),
						ThrowException(Concat(_("Write to "), fileHandle, _(" failed!")))
				).AddElse(
					Stmt(Assign(ReturnVar.InstAttr("totalBytesUploaded"), Id("filesize").Call(fileHandle)))
				)
			);
		}

		#endregion Method Type: UPLOAD

		#region Method Type: DOWNLOAD

		// WriteUploadMethodCode and WriteDownloadMethodCode are very similar, when changing one consider changing the other.
		protected virtual void WriteDownloadMethodCode(MethodInfo meth, FunctionStatement func, VariableExpression ReturnVar, List<Statement> prepareCode)
		{
			// Uses the same transaction-id handling as upload, then returns one chunk of the file
			// starting at startReadingAt and at most maxBytesToRead long, together with the
			// transaction id.
			CIFMethod method = meth.Method;
			List<Statement> statements = func.CodeBlock.Statements;

			statements.Add(Stmt(Assign(ReturnVar, array())));

			VariableExpression transactionId = Var("transactionId");
			VariableExpression fileHandle = Var("fileHandle");
			VariableExpression startReadingAt = Var("startReadingAt");
			VariableExpression maxBytesToRead = Var("maxBytesToRead");
			VariableExpression fileSize = Var("fileSize");
			string returnParameter = ToolboxUploadDownloadMethodGetBlobField(method, method.OutArgs).SafeName;

			// fileHandle will now contain the full path and filename.  Anyone in the know can request any files they want.
			//   The calling function will be required to invent a transactionID that is passed in each request.  If the
			//   the fileHandle (the true filename) is invented well enough, then this program will even populate the
			//   name with the requested data.
			//   When doing this, the client's requested transactionID and true filename should go into a database instead
			//   of being used directly in handling files.
			statements.Add(Stmt(Assign(fileHandle, Id("sys_get_temp_dir").Call())));
			IfStatement ifNewTempFile;
			statements.Add(
				ifNewTempFile = If(BinOp(Not(is_null(transactionId)), "&&", strlen(Assign(transactionId, trim(transactionId)))),
					If(Not(Id("is_file").Call(Assign(fileHandle, Concat(fileHandle, _("/"), Assign(transactionId, str_replace("\\", "_", str_replace("/", "_", transactionId))))))),
						ThrowException(Concat(_("Transaction "), transactionId, _(" not running!")))
					)
				).AddElse(
					If(BinOp(Not(Id("is_dir").Call(fileHandle)), "&&", Not(Id("mkdir").Call(fileHandle, _(511)))),
						ThrowException(Concat(_("Unable to mkdir "), fileHandle))
					)
				)
			);
			// Statements from prepareCode run in the new-transaction branch before the temp file
			// is created; End passes an empty list.
			ifNewTempFile.Else.Statements.AddRange(prepareCode);
			// The new file receives $transactionId, or an empty string when it is null; a failed
			// write removes the file and throws, and the id then becomes the file's base name.
			ifNewTempFile.Else.AddStatement(
				Stmt(Assign(fileHandle, Id("tempnam").Call(fileHandle, Concat(LANNENEXBlobs, Id("md5").Call(Id("uniqid").Call(Id("rand").Call(), _(true))))))),
				If(BinOp(fileHandle, "===", _(false)), ThrowException(_("Unable to create temporary file"))),
				Stmt(Assign(transactionId, Id("file_put_contents").Call(fileHandle, IfElse(is_null(transactionId), _(string.Empty), transactionId)))),
				If(BinOp(transactionId, "===", _(false)),
					Stmt(Id("unlink").Call(fileHandle)),
					ThrowException(Concat(_("Write to "), fileHandle, _(" failed!")))
				),
				Stmt(Assign(transactionId, Id("basename").Call(fileHandle)))
			);

			// A start offset past the file size throws before anything is read.
			statements.Add(Stmt(Assign(fileSize, Id("filesize").Call(fileHandle))));
			statements.Add(If(BinOp(fileSize, "<", startReadingAt), ThrowException("Cannot seek beyond end of file!")));
			statements.Add(Stmt(Assign(ReturnVar["transactionId"], transactionId)));
			statements.Add(Stmt(Assign(ReturnVar["endOfTransaction"], BinOp(fileSize, "-", startReadingAt))));
			statements.Add(
				If(BinOp(ReturnVar["endOfTransaction"], "<=", maxBytesToRead),
					Stmt(Assign(maxBytesToRead, ReturnVar["endOfTransaction"])),
					Stmt(Assign(ReturnVar["endOfTransaction"], _(true))))
			);
			// FILE_BINARY is used only when the running PHP defines it, otherwise 0 is passed; a
			// false result throws a read error.
			statements.Add(Stmt(Assign(ReturnVar[returnParameter], Id("file_get_contents").Call(fileHandle,
						IfElse(Call("defined", _("FILE_BINARY")), Id("FILE_BINARY"), _(0)),
						Null,
						startReadingAt,
						maxBytesToRead
					)))
				);
			statements.Add(If(BinOp(ReturnVar[returnParameter], "===", _(false)), ThrowException(Concat(_("Read from "), fileHandle, _(" failed!")))));
			statements.Add(If(BinOp(ReturnVar["endOfTransaction"], "===", _(true)), Stmt(Id("unlink").Call(fileHandle))));
			// The array built above is cast to an object, the shape returned to callers.
			statements.Add(Stmt(Assign(ReturnVar, CastObj(ReturnVar))));
		}

		#endregion Method Type: DOWNLOAD
	}
}
