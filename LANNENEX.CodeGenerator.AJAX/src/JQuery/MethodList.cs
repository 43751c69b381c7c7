/*
 * Generates the JavaScript for a web method that returns a list of rows. The output is one
 * object-literal member that posts JSON through jQuery's $.ajax to the interface's wsuri plus "/"
 * and the method name. It unwraps the reply according to the target environment, turns DATETIME
 * fields in every row into Date objects, and passes the result to the caller's callbacks.
 * Arguments, GenerateHelp and Generate all put maxRowsToReturn ahead of the modelled arguments.
 * When asked, Generate first writes GenerateHelp's commented-out example so it sits directly above
 * the member.
 */
using System;
using System.Collections.Generic;

using LANNENEX.Engine;

namespace LANNENEX.CodeGenerator.AJAX.JQuery
{
    /// <summary>
    /// Generates a list call: the server returns an array of rows, and the arguments start with
    /// maxRowsToReturn ahead of the modelled ones.
    /// </summary>
    public class MethodList : Method
    {
		/// <summary>
		/// Adds no state of its own; the model, interface and method read by the generators below
		/// come from base-class members.
		/// </summary>
		public MethodList(CModel model, CInterface iface, CMethod method)
			: base(model, iface, method)
		{
		}

		/// <summary>
		/// maxRowsToReturn is always listed first, so it is never omitted even when the method has
		/// no modelled arguments; with displayType set, one argument reads "maxRowsToReturn
		/// (your_int_or_null), id (int)".
		/// </summary>
		protected override string Arguments(bool displayType)
		{
			// Building a list and joining it means no separator is left dangling; with no modelled
			// arguments the result is just "maxRowsToReturn".
			List<string> arguments = new List<string>();
			arguments.Add("maxRowsToReturn" + (displayType ? " (your_int_or_null)" : ""));
			// Modelled arguments keep their declared order, and StringEDataType supplies the type
			// text.
			foreach (CArgument input in LANNENEXMethod.Arguments)
				arguments.Add(input.Name + (displayType ? " (" + StringEDataType(input) + ")" : ""));
			// With displayType false, two arguments id and name give "maxRowsToReturn, id, name".
			return String.Join(", ", arguments.ToArray());
		}

        public override string GenerateHelp(int indentDepth, bool supportTicket, bool userLogin)
        {
			string result = "";
			result += Generator.Indent(indentDepth) + "/*\r\n";
			// A null or empty description leaves out the Description line.
			if (!String.IsNullOrEmpty(LANNENEXMethod.Description))
				result += Generator.Indent(indentDepth + 1) + "// Description: " + LANNENEXMethod.Description + "\r\n";
            result += Generator.Indent(indentDepth + 1) + "// This code exemplifies how to call the generated function " + CSafeName.Safe(LANNENEXMethod.Name) + "\r\n";
            // The example call uses the same CSafeName.Safe names as the member and url emitted by
            // Generate, so it matches the real function.
            result += Generator.Indent(indentDepth + 1) + CSafeName.Safe(LANNENEXInterface.Name) + "." + CSafeName.Safe(LANNENEXMethod.Name) + "(\r\n";
            // Passing true here adds the list-specific argument to the example, in step with the
            // Data(true, …) call in Generate.
            result += Generator.Indent(indentDepth + 2) + "{" + HelperData(true, supportTicket, userLogin) + "},\r\n";
			// The callback parameter is named results because the reply is an array of rows;
			// ListExample writes the sample three levels deeper.
			if (LANNENEXMethod.ReturnSet.Count > 0)
			{
				result += Generator.Indent(indentDepth + 2) + "function(results, args){\r\n";
				result += Generator.Indent(indentDepth + 3) + "// This function is called on success\r\n";
				result += Generator.Indent(indentDepth + 3) + "// results contains: " + Returns(true) + "\r\n";
				result += Generator.Indent(indentDepth + 3) + "// Example:\r\n";
				result += ListExample(indentDepth + 3);
			}
			else
			{
				result += Generator.Indent(indentDepth + 2) + "function(args){\r\n";
				result += Generator.Indent(indentDepth + 3) + "// This function is called on success\r\n";
			}
			// The three example callbacks follow the generated signature's order: onsuccess,
			// onerror, oncomplete.
			result += Generator.Indent(indentDepth + 2) + "},\r\n";
			result += Generator.Indent(indentDepth + 2) + "function(x, msg, args){\r\n";
			result += Generator.Indent(indentDepth + 3) + "// This function is called on error\r\n";
			result += Generator.Indent(indentDepth + 2) + "},\r\n";
			result += Generator.Indent(indentDepth + 2) + "function(args){\r\n";
			result += Generator.Indent(indentDepth + 3) + "// This function is called after onsuccess/onerror\r\n";
			result += Generator.Indent(indentDepth + 2) + "}\r\n";
            result += Generator.Indent(indentDepth + 1) + ");\r\n";
			// The closing marker is followed by a blank line so the member starts on its own line.
			result += Generator.Indent(indentDepth) + "*/\r\n\r\n";
			return result;
        }

        public override string Generate(int indentDepth, bool generateHelp, bool supportTicket, bool userLogin)
        {
            string result = "";
            
            // generate code to aid the developer
            if (generateHelp)
                result += GenerateHelp(indentDepth, supportTicket, userLogin);
            // The member ends in "}" with no comma or newline, so the caller must add the
            // separators between members.
            result += Generator.Indent(indentDepth) + CSafeName.Safe(LANNENEXMethod.Name) + ": function (args, onsuccess, onerror, oncomplete, context) {\r\n";
			result += Generator.Indent(indentDepth + 1) + "$.ajax({\r\n";
			result += Generator.Indent(indentDepth + 2) + "type: \"POST\",\r\n";
			// The url is joined at runtime; a wsuri of "/svc.asmx" and a method GetOrders give
			// "/svc.asmx/GetOrders".
			result += Generator.Indent(indentDepth + 2) + "url: " + CSafeName.Safe(LANNENEXInterface.Name) + ".wsuri" + " + \"/" + CSafeName.Safe(LANNENEXMethod.Name) + "\",\r\n";
            // Data(true, …) mirrors Arguments by including maxRowsToReturn in the serialised
            // request.
            result += Generator.Indent(indentDepth + 2) + "data: " + CSafeName.Safe(LANNENEXInterface.Name) + ".JSONHelper.SerializeArgs({ " + Data(true, supportTicket, userLogin) + "}),\r\n";
			// Together with dataType json, this makes jQuery send a JSON body and parse the reply
			// before success runs.
			result += Generator.Indent(indentDepth + 2) + "contentType: \"application/json; charset=utf-8\",\r\n";
			result += Generator.Indent(indentDepth + 2) + "dataType: \"json\",\r\n";
			result += Generator.Indent(indentDepth + 2) + "success: function(response) {\r\n";
			result += Generator.Indent(indentDepth + 3) + "if (onsuccess){\r\n";
            result += Generator.Indent(indentDepth + 4) + "var results = null;\r\n";
            // results is taken from response.d for ".NET" and from the whole response for "PHP";
            // any other value throws, so no callback fires.
            result += Generator.Indent(indentDepth + 4) + "switch(" + CSafeName.Safe(LANNENEXInterface.Name) + ".JSONHelper.WSEnv()){\r\n";
            result += Generator.Indent(indentDepth + 5) + "case \".NET\":\r\n";
            result += Generator.Indent(indentDepth + 6) + "results = response.d;\r\n";
            result += Generator.Indent(indentDepth + 5) + "break;\r\n";
            result += Generator.Indent(indentDepth + 5) + "case \"PHP\":\r\n";
            result += Generator.Indent(indentDepth + 6) + "results = response;\r\n";
            result += Generator.Indent(indentDepth + 5) + "break;\r\n";
            result += Generator.Indent(indentDepth + 5) + "default:\r\n";
            result += Generator.Indent(indentDepth + 6) + "throw new Exception(\"Unknown target environment\");\r\n";
            result += Generator.Indent(indentDepth + 5) + "break;\r\n";
            result += Generator.Indent(indentDepth + 4) + "}\r\n";
            // When conversion is needed each row of the array is visited and its DATETIME fields
            // replaced in place, so with 3 rows and 2 date fields six conversions run.
            if (MustConvertResult())
			{
                // results.length is read without a null check, so the reply must be an array
                // whenever date conversion code is emitted.
                result += Generator.Indent(indentDepth + 4) + "for (var i = 0; i< results.length; i++) {\r\n";
				// This loop sits inside the emitted for loop, so each DATETIME field line runs
				// once per row index i.
				foreach (CReturn output in LANNENEXMethod.ReturnSet)
				{
					// A field is converted only when its source type, resolved against the model
					// and method, is dtDateTime.
					if (output.SourceDataType(LANNENEXModel, LANNENEXMethod) == EDataType.dtDateTime)
						result += Generator.Indent(indentDepth + 5) + "results[i][\"" + CSafeName.Safe(output.Name) + "\"] = " + CSafeName.Safe(LANNENEXInterface.Name) + ".JSONHelper.StringToDate(results[i][\"" + CSafeName.Safe(output.Name) + "\"]);\r\n";
				}
				result += Generator.Indent(indentDepth + 4) + "}\r\n";
				// In this branch the success callback always receives both results and args.
				result += Generator.Indent(indentDepth + 4) + "if(context) onsuccess.call(context, results, args); else onsuccess(results, args);\r\n";
			}
			else
			{
				// Without return fields the success callback receives only args, matching the
				// example written by GenerateHelp.
				if (LANNENEXMethod.ReturnSet.Count > 0)
					result += Generator.Indent(indentDepth + 4) + "if(context) onsuccess.call(context, results, args); else onsuccess(results, args);\r\n";
				else
					result += Generator.Indent(indentDepth + 4) + "if(context) onsuccess.call(context, args); else onsuccess(args);\r\n";
			}
			// Without an onsuccess callback the reply is neither unwrapped nor converted, so the
			// environment switch never runs.
			result += Generator.Indent(indentDepth + 3) + "}\r\n";
			result += Generator.Indent(indentDepth + 2) + "},\r\n";
			result += Generator.Indent(indentDepth + 2) + "error: function(x, msg) {\r\n";
			result += Generator.Indent(indentDepth + 3) + "if (onerror){\r\n";
			// The error callback gets jQuery's request object and status message, plus the
			// original args, bound to context when one is given.
			result += Generator.Indent(indentDepth + 4) + "if (context) onerror.call(context, x, msg, args); else onerror(x, msg, args);\r\n";
			result += Generator.Indent(indentDepth + 3) + "}\r\n";
			result += Generator.Indent(indentDepth + 2) + "},\r\n";
			// jQuery runs complete after either success or error; only args is passed on.
			result += Generator.Indent(indentDepth + 2) + "complete: function() {\r\n";
			result += Generator.Indent(indentDepth + 3) + "if (oncomplete){\r\n";
			result += Generator.Indent(indentDepth + 4) + "if (context) oncomplete.call(context, args); else oncomplete(args)\r\n";
			result += Generator.Indent(indentDepth + 3) + "}\r\n";
			result += Generator.Indent(indentDepth + 2) + "}\r\n";
			result += Generator.Indent(indentDepth + 1) + "});\r\n";
			// Closing brace of the member function; the string ends here with no trailing
			// separator.
			result += Generator.Indent(indentDepth) + "}";
			return result;
        }
    }
}
