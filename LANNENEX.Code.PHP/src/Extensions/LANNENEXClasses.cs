/*
 * Builds the PHP class declarations for generated web services, one extending PHP's SoapClient and
 * one extending SoapServer, on a shared base that keeps a handle to the generated constructor.
 * Each subclass constructor assembles the whole PHP class when it runs. It creates a public
 * __construct through the builder helpers inherited from PHPElement, adds it to Functions and
 * fills its body. The shared base makes sure that constructor is part of the output when the class
 * is turned into text.
 */
using System;
using LANNENEX.Code.PHP.lang.statements;
using LANNENEX.Code.PHP.lang;
using LANNENEX.Code.PHP.lang.expressions;
using LANNENEX.Interface;
using LANNENEX.Code.PHP.lang.expressions.literals;
using LANNENEX.Code.PHP.lang.statements.control;

namespace LANNENEX.Code.PHP.Extensions
{
    abstract class LANNENEXClass : ClassStatement
    {
        /// <summary>
        /// Holds the generated PHP constructor; subclasses assign it and may also add it to
        /// Functions themselves.
        /// </summary>
        public LANNENEX.Code.PHP.lang.statements.FunctionStatement __construct;
        /// <summary>
        /// The cast succeeds because the constructor accepts only a PHP5DB and passes it down the
        /// base chain to PHPElement, which stores that same object in d.
        /// </summary>
        protected PHP5DB PHP { get { return (PHP5DB)d; } }

        public LANNENEXClass(PHP5DB php, Visibility? visibility, bool isAbstract, IdentifierExpression name)
            : base(php, visibility, isAbstract, name)
        { }

        public override string ToString(string indentation)
        {
            // Appends the constructor at render time when a subclass set it without listing it;
            // the Contains check skips it when it is already listed, and because the addition
            // stays in Functions, later ToString calls find it there and do not add it again.
            if (__construct != null && !Functions.Contains(__construct))
                Functions.Add(__construct);

            return base.ToString(indentation);
        }
    }

    class SoapClient : LANNENEXClass
    {
        /// <summary>
        /// Each name is used both as a public property and as a constructor parameter, so
        /// $this-&gt;ticket is assigned from $ticket, and likewise for userid and password.
        /// </summary>
        public const string ticket = "ticket";
        public const string userid = "userid";
        public const string password = "password";
        public SoapClient(PHP5DB php, string className, CIFInterface inter, bool useTicket, bool usePassword)
            : base(php, null, false, php.Id(className))
        {
            Extends = Id("SoapClient");

            this.Functions.Add(__construct =
                    Func(Mod(Visibility.PUBLIC), "__construct"));
                // The url parameter always comes first; ticket follows when useTicket is set, then
                // userid and password when usePassword is set. With both flags set the signature
                // is __construct($url, $ticket, $userid, $password).
                __construct.Parameters.Add(Var("url"), null);
                // Calls parent::__construct with the url plus "?WSDL" as the WSDL location, and an
                // options array whose location is the bare url and whose uri is built from the
                // interface's WS file name.
                __construct.CodeBlock.AddStatement(
                    Stmt(
                        parent.ClassAttr("__construct").Call(
                            Concat(Var("url"), php._("?WSDL")),
                            array(
                                Pair("location", Var("url")),
                                Pair("uri", php._("http://" + php.GetFileName(inter, "WS", null) + "/"))
                            )
                        )
                    )
                );

                if (useTicket)
                {
                    Variables.Add(ClsVar(Visibility.PUBLIC, ticket));
                    __construct.Parameters.Add(Var(ticket), null);
                    __construct.CodeBlock.Add(Stmt(
                        Assign(This.InstAttr(ticket), Var(ticket))
                        ));
                }

                if (usePassword)
                {
                    Variables.Add(ClsVar(Visibility.PUBLIC, userid));
                    __construct.Parameters.Add(Var(userid), null);
                    __construct.CodeBlock.Add(Stmt(
                        Assign(This.InstAttr(userid), Var(userid))
                        ));

                    Variables.Add(ClsVar(Visibility.PUBLIC, password));
                    __construct.Parameters.Add(Var(password), null);
                    __construct.CodeBlock.Add(Stmt(
                        Assign(This.InstAttr(password), Var(password))
                        ));
                }
        }
    }
    class SoapServer : LANNENEXClass
    {
        public SoapServer(PHP5DB php, string className, string dbClassName, CIFInterface inter)
            : base(php, null, false, php.Id(className))
        {
            Extends = Id("SoapServer");

            this.Functions.Add(
                __construct = Func(Mod(Visibility.PUBLIC), "__construct")
            );

            // Passes the WSDL file that sits next to the generated PHP file, with WSDL caching
            // turned off, then calls setClass(__CLASS__) so the generated class itself handles the
            // SOAP requests; setClass comes after the parent constructor because it acts on the
            // constructed server.
            __construct.CodeBlock.AddStatement(
                Stmt(
                    parent.ClassAttr("__construct").Call(
                        Concat(Id("dirname").Call(Id("__FILE__")), @_("/" + php.GetFileName(inter, "WSDL", ".xml"))),
                        array(
                            Pair("cache_wsdl", Id("WSDL_CACHE_NONE"))
                            )
                        )
                    ),
                    Stmt(ThisAttr("setClass").Call(Id("__CLASS__")))
                );
        }
    }
}
