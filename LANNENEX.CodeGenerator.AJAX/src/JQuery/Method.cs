/*
 * Emits the JavaScript for a single service method as a member of the interface's object literal.
 * Instantiate chooses a subclass from the method's operation, and every subclass shares the base
 * Generate. That method writes a function that posts the arguments as JSON through jQuery's $.ajax
 * to wsuri plus the method name, then routes the response to optional success, error and
 * completion callbacks. The helper methods build the pieces that go into this text: the request
 * body, placeholder sample data, type labels and result-reading examples. Subclasses override
 * GenerateHelp to prepend a commented usage sample; the base version adds nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LANNENEX.Engine;

namespace LANNENEX.CodeGenerator.AJAX.JQuery
{
    public class Method
    {
        /* -------------------------------------------------------------
         * Method class
         * ------------------------------------------------------------- */
        private CModel _lannenexModel;
        /// <summary>
        /// The model, interface and method are fixed at construction and read by subclasses through
        /// the protected properties below. The model is needed to resolve parameter types.
        /// </summary>
        private CInterface _lannenexInterface;
        private CMethod _lannenexMethod;
        protected CModel LANNENEXModel { get { return this._lannenexModel; } }
        protected CMethod LANNENEXMethod { get { return this._lannenexMethod; } }
        protected CInterface LANNENEXInterface { get { return this._lannenexInterface; } }

        public Method(CModel model, CInterface iface, CMethod method)
        {
            this._lannenexModel = model;
            this._lannenexInterface = iface;
            this._lannenexMethod = method;
        }

        /// <summary>
        /// Picks the emitter for a method by what it does: entity and relation methods by their
        /// operation, views as lists, custom and composed methods by whether they return an array.
        /// Uploads and downloads move files in chunks, which a JSON call can't, so they get none.
        /// </summary>
        public static Method Instantiate(CModel model, CInterface iface, CMethod method)
        {
            // A method whose operation matches no case in the switch below yields null, which
            // callers treat as producing no output.
            EOperation operation;
            if (method is CEntityMethod)
                operation = ((CEntityMethod)method).Operation;
            else if (method is CRelationMethod)
                operation = ((CRelationMethod)method).Operation;
            else if (method is CViewMethod)
                operation = EOperation.opList;
            else
                operation = method.ReturnsArray(model) ? EOperation.opList : EOperation.opGet;
            switch (operation)
            {
                case EOperation.opNew: return new MethodNew(model, iface, method);
                case EOperation.opGet: return new MethodGet(model, iface, method);
                case EOperation.opSet: return new MethodSet(model, iface, method);
                case EOperation.opDelete: return new MethodDelete(model, iface, method);
                case EOperation.opList: return new MethodList(model, iface, method);
                default: return null;
            }
        }

        /// <summary>
        /// Builds the type label used in help text: the converter's name for the source data type,
        /// with every "id" substring replaced by "int". It appends "_or_null" when SourceMustExist
        /// is known to be false. An unresolved data type gives an empty label, so the placeholder
        /// becomes just "your_".
        /// </summary>
        protected virtual string StringEDataType(CParameter p)
        {
            EDataType? dataType = p.SourceDataType(this.LANNENEXModel, this.LANNENEXMethod);
            if (dataType.HasValue)
            {
                bool? nullable = p.SourceMustExist(this.LANNENEXModel, this.LANNENEXMethod);
                return CDataConverter.StringEDataType(dataType).Replace("id", "int") + (nullable.HasValue && !nullable.Value ? "_or_null" : "");
            }
            return string.Empty;
        }
        /// <summary>
        /// Produces comma-separated argument names, each optionally followed by its type label in
        /// parentheses, e.g. "a (x), b (y)"; with no arguments the result is empty.
        /// </summary>
        protected virtual string Arguments(bool displayType)
        {
            List<string> args = new List<string>();
            foreach (var arg in this.LANNENEXMethod.Arguments)
            {
                args.Add(arg.Name + (displayType ? " (" + this.StringEDataType(arg) + ")" : ""));
            }
            return String.Join(", ", args.ToArray());
        }
        /// <summary>
        /// Produces the same list as Arguments, but built from the method's return fields.
        /// </summary>
        protected virtual string Returns(bool displayType)
        {
            List<string> returns = new List<string>();
            foreach (var ret in this.LANNENEXMethod.ReturnSet)
            {
                returns.Add(ret.Name + (displayType ? " (" + this.StringEDataType(ret) + ")" : ""));
            }
            return String.Join(", ", returns.ToArray());
        }
        /// <summary>
        /// Builds the members of the object literal handed to SerializeArgs, in a fixed order:
        /// ticket, then userid and password, then maxRowsToReturn, then the method's arguments in
        /// model order. With supportTicket true, the other flags false and no arguments, the result
        /// is "ticket": args["ticket"]. maxRowsToReturn falls back to null when the caller omits it
        /// or passes a falsy value such as 0.
        /// </summary>
        protected virtual string Data(bool maxRowsToReturn, bool supportTicket, bool userLogin)
        {
            List<string> data = new List<string>();
            if (supportTicket)
            {
                data.Add("\"ticket\": args[\"ticket\"]");
            }
            if (userLogin)
            {
                data.Add("\"userid\": args[\"userid\"]");
                data.Add("\"password\": args[\"password\"]");
            }
            if (maxRowsToReturn)
            {
                data.Add("\"maxRowsToReturn\": args[\"maxRowsToReturn\"] || null");
            }
            foreach (var arg in this.LANNENEXMethod.Arguments)
            {
                EDataType? edt = arg.SourceDataType(this.LANNENEXModel, this.LANNENEXMethod);
                bool? nullable = arg.SourceMustExist(this.LANNENEXModel, this.LANNENEXMethod);
                // Arguments that the model says need not exist are read through a typeof check, so
                // an absent one is sent as null; required arguments are read directly. In both
                // cases the value is looked up in args by the raw argument name, so callers pass
                // the model's names.
                if (nullable.HasValue && !nullable.Value)
                {
                    // Date arguments are wrapped in DateToString. The keys are the safe names that
                    // the web services take.
                    data.Add("\"" + CSafeName.Safe(arg.Name) + "\": " + (edt.HasValue && edt.Value == EDataType.dtDateTime ? CSafeName.Safe(this.LANNENEXInterface.Name) + ".JSONHelper.DateToString(" : "") + "(typeof(args[\"" + arg.Name + "\"]) !== 'undefined' ? args[\"" + arg.Name + "\"] : null)" + (edt.HasValue && edt.Value == EDataType.dtDateTime ? ")" : ""));
                }
                else 
                {
                    data.Add("\"" + CSafeName.Safe(arg.Name) + "\": " + (edt.HasValue && edt.Value == EDataType.dtDateTime ? CSafeName.Safe(this.LANNENEXInterface.Name) + ".JSONHelper.DateToString(" : "") + "args[\"" + arg.Name + "\"]" + (edt.HasValue && edt.Value == EDataType.dtDateTime ? ")" : ""));
                }
            }
            return String.Join(", ", data.ToArray());
        }
        /// <summary>
        /// Returns true when any return field is a date. A field whose type cannot be resolved
        /// counts as a string and never triggers conversion, and an empty return set gives false.
        /// </summary>
        protected virtual bool MustConvertResult()
        {
            foreach (var ret in this.LANNENEXMethod.ReturnSet)
            {
                EDataType? edt = ret.SourceDataType(this.LANNENEXModel, this.LANNENEXMethod);
                if ((edt.HasValue ? edt.Value : EDataType.dtString) == EDataType.dtDateTime)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Mirrors the order used by Data, but with placeholder values for the usage sample.
        /// Argument keys are raw names, matching what Data looks up in args, and their placeholders
        /// come from StringEDataType, e.g. your_int_or_null.
        /// </summary>
        protected virtual string HelperData(bool maxRowsToReturn, bool supportTicket, bool userLogin)
        {
            List<string> data = new List<string>();
            if (supportTicket)
            {
                data.Add("\"ticket\": your_string");
            }
            if (userLogin)
            {
                data.Add("\"userid\": your_string");
                data.Add("\"password\": your_string");
            }
            if (maxRowsToReturn)
            {
                data.Add("\"maxRowsToReturn\": your_int_or_null");
            }
            foreach (var arg in this.LANNENEXMethod.Arguments)
            {
                data.Add("\"" + arg.Name + "\": your_" + this.StringEDataType(arg));
            }
            return String.Join(", ", data.ToArray());
        }

        /// <summary>
        /// Emits one line per return field that copies result[name] into yourVariable1,
        /// yourVariable2 and so on. The numbers start at 1 from the zero-based loop index, and no
        /// return fields give an empty string.
        /// </summary>
        protected virtual string SingleExample(int indentDepth)
        {
            var result = "";
            for (var i = 0; i < this.LANNENEXMethod.ReturnSet.Count; i++)
            {
                result += Generator.Indent(indentDepth) + "var yourVariable" + (i + 1).ToString() + " = result[\"" + CSafeName.Safe(this.LANNENEXMethod.ReturnSet[i].Name) + "\"]; \r\n";
            }
            return result;
        }

        /// <summary>
        /// Works like SingleExample, but inside a loop over results, reading each field from
        /// results[i]. With no return fields it emits an empty loop.
        /// </summary>
        protected virtual string ListExample(int indentDepth)
        {
            var result = "";
            result += Generator.Indent(indentDepth) + "for (var i=0; i<results.length; i++) {\r\n";
            for (var i = 0; i < this.LANNENEXMethod.ReturnSet.Count; i++)
            {
                result += Generator.Indent(indentDepth + 1) + "var yourVariable" + (i + 1).ToString() + " = results[i][\"" + CSafeName.Safe(this.LANNENEXMethod.ReturnSet[i].Name) + "\"]; \r\n";
            }
            result += Generator.Indent(indentDepth) + "}\r\n";
            return result;
        }

        /// <summary>
        /// The base emitter adds no sample; subclasses override this to prepend a commented call
        /// example when generateHelp is set.
        /// </summary>
        public virtual string GenerateHelp(int indentDepth, bool supportTicket, bool userLogin)
        {
            return string.Empty;
        }
        /// <summary>
        /// Produces the member text with no trailing comma or newline, because Generator joins the
        /// members with commas. Any help text comes first, so it sits directly above the function.
        /// </summary>
        public virtual  string Generate(int indentDepth, bool generateHelp, bool supportTicket, bool userLogin)
        {
            var result = "";
            if (generateHelp)
            {
                result += this.GenerateHelp(indentDepth, supportTicket, userLogin);
            }
            result += Generator.Indent(indentDepth) + CSafeName.Safe(this.LANNENEXMethod.Name) + ": function (args, onsuccess, onerror, oncomplete, context) {\r\n";
            result += Generator.Indent(indentDepth + 1) + "$.ajax({\r\n";
            result += Generator.Indent(indentDepth + 2) + "type: \"POST\",\r\n";
            result += Generator.Indent(indentDepth + 2) + "url: " + CSafeName.Safe(this.LANNENEXInterface.Name) + ".wsuri + \"/" + CSafeName.Safe(this.LANNENEXMethod.Name) + "\",\r\n";
            // The request body built here never includes maxRowsToReturn, because Data is called
            // with false.
            result += Generator.Indent(indentDepth + 2) + "data: " + CSafeName.Safe(this.LANNENEXInterface.Name) + ".JSONHelper.SerializeArgs({ " + this.Data(false, supportTicket, userLogin) + "}),\r\n";
            result += Generator.Indent(indentDepth + 2) + "contentType: \"application/json; charset=utf-8\",\r\n";
            result += Generator.Indent(indentDepth + 2) + "dataType: \"json\",\r\n";
            result += Generator.Indent(indentDepth + 2) + "success: function(response) {\r\n";
            result += Generator.Indent(indentDepth + 3) + "if(onsuccess){\r\n";
            // With no return fields, onsuccess receives only args. Otherwise .NET services wrap
            // the result in a d property, so response.d is passed, while PHP responses are passed
            // as they are. An environment that WSEnv cannot determine throws inside the success
            // handler.
            if (this.LANNENEXMethod.ReturnSet.Count == 0)
            {
                result += Generator.Indent(indentDepth + 4) + "if(context) onsuccess.call(context, args); else onsuccess(args);\r\n";
            }
            else
            {
                result += Generator.Indent(indentDepth + 4) + "switch(" + CSafeName.Safe(this.LANNENEXInterface.Name) + ".JSONHelper.WSEnv()){\r\n";
                result += Generator.Indent(indentDepth + 5) + "case \".NET\":\r\n";
                result += Generator.Indent(indentDepth + 6) + "if(context) onsuccess.call(context, response.d, args); else onsuccess(response.d, args);\r\n";
                result += Generator.Indent(indentDepth + 5) + "break;\r\n";
                result += Generator.Indent(indentDepth + 5) + "case \"PHP\":\r\n";
                result += Generator.Indent(indentDepth + 6) + "if(context) onsuccess.call(context, response, args); else onsuccess(response, args);\r\n";
                result += Generator.Indent(indentDepth + 5) + "break;\r\n";
                result += Generator.Indent(indentDepth + 5) + "default:\r\n";
                result += Generator.Indent(indentDepth + 6) + "throw new Exception(\"Unknown target environment\");\r\n";
                result += Generator.Indent(indentDepth + 5) + "break;\r\n";
                result += Generator.Indent(indentDepth + 4) + "}\r\n";
            }
            result += Generator.Indent(indentDepth + 3) + "}\r\n";
            result += Generator.Indent(indentDepth + 2) + "},\r\n";
            // Every callback is optional, and when context is given it runs with context as this.
            // Each callback receives the original args as its last parameter.
            result += Generator.Indent(indentDepth + 2) + "error: function(x, msg) {\r\n";
            result += Generator.Indent(indentDepth + 3) + "if (onerror){\r\n";
            result += Generator.Indent(indentDepth + 4) + "if (context) onerror.call(context, x, msg, args); else onerror(x, msg, args);\r\n";
            result += Generator.Indent(indentDepth + 3) + "}\r\n";
            result += Generator.Indent(indentDepth + 2) + "},\r\n";
            // jQuery calls complete once the request finishes, after either success or error.
            result += Generator.Indent(indentDepth + 2) + "complete: function() {\r\n";
            result += Generator.Indent(indentDepth + 3) + "if (oncomplete){\r\n";
            result += Generator.Indent(indentDepth + 4) + "if (context) oncomplete.call(context, args); else oncomplete(args)\r\n";
            result += Generator.Indent(indentDepth + 3) + "}\r\n";
            result += Generator.Indent(indentDepth + 2) + "}\r\n";
            result += Generator.Indent(indentDepth + 1) + "});\r\n";
            result += Generator.Indent(indentDepth) + "}";
            return result;
        }
    }
    /// <summary>
    /// The emitter chosen for delete operations. It keeps the base call code and only adds a usage
    /// sample.
    /// </summary>
    public class MethodDelete : Method
    {
        public MethodDelete(CModel model, CInterface iface, CMethod method) : base(model, iface, method){}
        /// <summary>
        /// Writes the sample inside a JavaScript block comment, so it documents the call without
        /// running it. The sample's success callback takes only args, the form Generate uses when
        /// the method has no return fields. The error and completion callbacks follow in the order
        /// the generated function expects.
        /// </summary>
        public override string GenerateHelp(int indentDepth, bool supportTicket, bool userLogin)
        {
            var result = "";
            result += Generator.Indent(indentDepth) + "/*\r\n";
            if (!String.IsNullOrEmpty(this.LANNENEXMethod.Description))
            {
                result += Generator.Indent(indentDepth + 1) + "// Description: " + this.LANNENEXMethod.Description + "\r\n";
            }
            result += Generator.Indent(indentDepth + 1) + "// This code exemplifies how to call the generated function " + CSafeName.Safe(this.LANNENEXMethod.Name) + "\r\n";
            result += Generator.Indent(indentDepth + 1) + CSafeName.Safe(this.LANNENEXInterface.Name) + "." + CSafeName.Safe(this.LANNENEXMethod.Name) + "(\r\n";
            // maxRowsToReturn is left out, matching the request body that Generate builds.
            result += Generator.Indent(indentDepth + 2) + "{" + this.HelperData(false, supportTicket, userLogin) + "},\r\n";
            result += Generator.Indent(indentDepth + 2) + "function(args){\r\n";
            result += Generator.Indent(indentDepth + 3) + "// This function is called on success\r\n";
            result += Generator.Indent(indentDepth + 2) + "},\r\n";
            result += Generator.Indent(indentDepth + 2) + "function(x, msg, args){\r\n";
            result += Generator.Indent(indentDepth + 3) + "// This function is called on error\r\n";
            result += Generator.Indent(indentDepth + 2) + "},\r\n";
            result += Generator.Indent(indentDepth + 2) + "function(args){\r\n";
            result += Generator.Indent(indentDepth + 3) + "// This function is called after onsuccess/onerror\r\n";
            result += Generator.Indent(indentDepth + 2) + "}\r\n";
            result += Generator.Indent(indentDepth + 1) + ");\r\n";
            result += Generator.Indent(indentDepth) + "*/\r\n\r\n";
            return result;
        }
    }
}
