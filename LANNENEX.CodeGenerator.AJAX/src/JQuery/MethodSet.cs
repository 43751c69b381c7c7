using System;

using LANNENEX.Engine;

namespace LANNENEX.CodeGenerator.AJAX.JQuery
{
    public class MethodSet : Method
    {
        public MethodSet(CModel model, CInterface iface, CMethod method)
            : base(model, iface, method)
        {
        }

        /// <summary>
        /// The success callback is always shown as function(args), with no result parameter or
        /// sample, whatever ReturnSet holds; the description line appears only when it is
        /// non-empty.
        /// </summary>
        public override string GenerateHelp(int indentDepth, bool supportTicket, bool userLogin)
        {
			string result = "";
			result += Generator.Indent(indentDepth) + "/*\r\n";
			if (!String.IsNullOrEmpty(LANNENEXMethod.Description))
				result += Generator.Indent(indentDepth + 1) + "// Description: " + LANNENEXMethod.Description + "\r\n";
            result += Generator.Indent(indentDepth + 1) + "// This code exemplifies how to call the generated function " + CSafeName.Safe(LANNENEXMethod.Name) + "\r\n";
            result += Generator.Indent(indentDepth + 1) + CSafeName.Safe(LANNENEXInterface.Name) + "." + CSafeName.Safe(LANNENEXMethod.Name) + "(\r\n";
            result += Generator.Indent(indentDepth + 2) + "{" + HelperData(false, supportTicket, userLogin) + "},\r\n";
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
