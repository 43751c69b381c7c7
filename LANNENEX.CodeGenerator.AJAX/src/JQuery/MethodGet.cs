/*
 * Produces JavaScript source text for one web-service method as a jQuery AJAX wrapper, optionally
 * preceded by a commented usage example. Generate can prepend GenerateHelp's output. It then emits
 * an object-literal member that POSTs JSON-serialized arguments to the interface's wsuri, unwraps
 * the response for the runtime environment, converts date-typed return fields and forwards the
 * outcome to caller callbacks. Both methods shape the success callback by whether the method's
 * ReturnSet is empty, so the example and the real call agree.
 */
using System;

using LANNENEX.Engine;

namespace LANNENEX.CodeGenerator.AJAX.JQuery
{
    public class MethodGet : Method
    {
        public MethodGet(CModel model, CInterface iface, CMethod method)
            : base(model, iface, method)
        {
        }

        public override string GenerateHelp(int indentDepth, bool supportTicket, bool userLogin)
        {
			string result = "";
			result += Generator.Indent(indentDepth) + "/*\r\n";
			// The description line is written only when a description exists; null and empty both
			// skip it.
			if (!String.IsNullOrEmpty(LANNENEXMethod.Description))
				result += Generator.Indent(indentDepth + 1) + "// Description: " + LANNENEXMethod.Description + "\r\n";
            result += Generator.Indent(indentDepth + 1) + "// This code exemplifies how to call the generated function " + CSafeName.Safe(LANNENEXMethod.Name) + "\r\n";
            result += Generator.Indent(indentDepth + 1) + CSafeName.Safe(LANNENEXInterface.Name) + "." + CSafeName.Safe(LANNENEXMethod.Name) + "(\r\n";
            result += Generator.Indent(indentDepth + 2) + "{" + HelperData(false, supportTicket, userLogin) + "},\r\n";
			// With return values, the sample success callback takes (result, args) and shows their
			// shape and an example; with none it takes only (args), matching the two invocation
			// forms Generate emits.
			if (LANNENEXMethod.ReturnSet.Count > 0)
			{
				result += Generator.Indent(indentDepth + 2) + "function(result, args){\r\n";
				result += Generator.Indent(indentDepth + 3) + "// This function is called on success\r\n";
				result += Generator.Indent(indentDepth + 3) + "// result contains: " + Returns(true) + "\r\n";
				result += Generator.Indent(indentDepth + 3) + "// Example:\r\n";
				result += SingleExample(indentDepth + 3);
			}
			else
			{
				result += Generator.Indent(indentDepth + 2) + "function(args){\r\n";
				result += Generator.Indent(indentDepth + 3) + "// This function is called on success\r\n";
			}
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

        /// <summary>
        /// Returns one 'name: function (args, onsuccess, onerror, oncomplete, context) {...}'
        /// member ending in '}' with no comma or line break, so the caller joins members into an
        /// object literal. Every callback is optional; when context is given, each is invoked
        /// through call so that this refers to it.
        /// </summary>
        public override string Generate(int indentDepth, bool generateHelp, bool supportTicket, bool userLogin)
        {
            string result = "";
            
            // generate code to aid the developer
            if (generateHelp)
                result += GenerateHelp(indentDepth, supportTicket, userLogin);
            result += Generator.Indent(indentDepth) + CSafeName.Safe(LANNENEXMethod.Name) + ": function (args, onsuccess, onerror, oncomplete, context) {\r\n";
			result += Generator.Indent(indentDepth + 1) + "$.ajax({\r\n";
			result += Generator.Indent(indentDepth + 2) + "type: \"POST\",\r\n";
			// The URL is resolved in the browser: for example, interface Orders and method GetItem
			// give Orders.wsuri + "/GetItem", using the names after CSafeName.Safe.
			result += Generator.Indent(indentDepth + 2) + "url: " + CSafeName.Safe(LANNENEXInterface.Name) + ".wsuri + \"/" + CSafeName.Safe(LANNENEXMethod.Name) + "\",\r\n";
            result += Generator.Indent(indentDepth + 2) + "data: " + CSafeName.Safe(LANNENEXInterface.Name) + ".JSONHelper.SerializeArgs({ " + Data(false, supportTicket, userLogin) + "}),\r\n";
			result += Generator.Indent(indentDepth + 2) + "contentType: \"application/json; charset=utf-8\",\r\n";
			result += Generator.Indent(indentDepth + 2) + "dataType: \"json\",\r\n";
			result += Generator.Indent(indentDepth + 2) + "success: function(response) {\r\n";
			result += Generator.Indent(indentDepth + 3) + "if (onsuccess){\r\n";
            result += Generator.Indent(indentDepth + 4) + "var result = null;\r\n";
            // A .NET service wraps the JSON payload in a d property while PHP returns it bare; any
            // other WSEnv value makes the generated success handler throw.
            result += Generator.Indent(indentDepth + 4) + "switch(" + CSafeName.Safe(LANNENEXInterface.Name) + ".JSONHelper.WSEnv()){\r\n";
            result += Generator.Indent(indentDepth + 5) + "case \".NET\":\r\n";
            result += Generator.Indent(indentDepth + 6) + "result = response.d;\r\n";
            result += Generator.Indent(indentDepth + 5) + "break;\r\n";
            result += Generator.Indent(indentDepth + 5) + "case \"PHP\":\r\n";
            result += Generator.Indent(indentDepth + 6) + "result = response;\r\n";
            result += Generator.Indent(indentDepth + 5) + "break;\r\n";
            result += Generator.Indent(indentDepth + 5) + "default:\r\n";
            result += Generator.Indent(indentDepth + 6) + "throw new Exception(\"Unknown target environment\");\r\n";
            result += Generator.Indent(indentDepth + 5) + "break;\r\n";
            result += Generator.Indent(indentDepth + 4) + "}\r\n";
			// JSON has no date type, so each return field typed dtDateTime gets a conversion line;
			// for example, a field Created yields result["Created"] =
			// Orders.JSONHelper.StringToDate(result["Created"]). These lines sit inside if
			// (onsuccess), so they run only when a success callback is passed.
			foreach (CReturn output in LANNENEXMethod.ReturnSet)
			{
				if (output.SourceDataType(LANNENEXModel, LANNENEXMethod) == EDataType.dtDateTime)
					result += Generator.Indent(indentDepth + 4) + "result[\"" + CSafeName.Safe(output.Name) + "\"] = " + CSafeName.Safe(LANNENEXInterface.Name) + ".JSONHelper.StringToDate(result[\"" + CSafeName.Safe(output.Name) + "\"]);\r\n";
			}
            if (LANNENEXMethod.ReturnSet.Count > 0)
                result += Generator.Indent(indentDepth + 4) + "if(context) onsuccess.call(context, result, args); else onsuccess(result, args);\r\n";
            else
                result += Generator.Indent(indentDepth + 4) + "if(context) onsuccess.call(context, args); else onsuccess(args);\r\n";
			result += Generator.Indent(indentDepth + 3) + "}\r\n";
			result += Generator.Indent(indentDepth + 2) + "},\r\n";
			// The error callback receives jQuery's request object and status text plus the
			// caller's original args.
			result += Generator.Indent(indentDepth + 2) + "error: function(x, msg) {\r\n";
			result += Generator.Indent(indentDepth + 3) + "if (onerror){\r\n";
			result += Generator.Indent(indentDepth + 4) + "if (context) onerror.call(context, x, msg, args); else onerror(x, msg, args);\r\n";
			result += Generator.Indent(indentDepth + 3) + "}\r\n";
			result += Generator.Indent(indentDepth + 2) + "},\r\n";
			// jQuery fires complete after either success or error, so oncomplete runs in both
			// cases.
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
}
