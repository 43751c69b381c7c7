/*
 * Assembles one jQuery client script per published interface. The model-level Generate walks the
 * non-private interfaces, and the interface-level Generate collects one function per non-private
 * method from the Method emitters. If any functions exist, it wraps them in a global object
 * literal that also holds the service address, the environment, a function index comment and a
 * JSONHelper member. The emitted functions call back into that object's wsuri and JSONHelper, so
 * all these pieces must land in the same literal under the Safe form of the interface name. Indent
 * supplies the four-space indentation used by every emitter.
 */
using System;
using System.Collections.Generic;
using LANNENEX.Engine;

namespace LANNENEX.CodeGenerator.AJAX.JQuery
{
    public class Generator
    {
        /* -------------------------------------------------------------
         * Generator class
         * ------------------------------------------------------------- */
        public static string Indent(int depth)
        {
            // Four spaces per level: depth 2 gives eight spaces, and zero or a negative depth
            // gives an empty string.
            List<string> indent = new List<string>();
            for (var i = 0; i < depth; i++)
            {
                indent.Add("    ");
            }
            return string.Join("",indent.ToArray());
        }
        /// <summary>
        /// Returns one object-literal member for the method, optionally preceded by a help comment.
        /// If Instantiate has no emitter for the method's kind, it returns an empty string, which
        /// the caller drops. Depth 1 places the member one level inside the interface object.
        /// </summary>
        public static string Generate(CModel model, CInterface iface, CMethod method, bool generateHelp, bool supportTicket, bool userLogin)
        {
            var jqm = Method.Instantiate(model, iface, method);
            if (jqm != null)
            {
                return jqm.Generate(1, generateHelp, supportTicket, userLogin);
            }
            return string.Empty;
        }

        /// <summary>
        /// Emits the JSONHelper member that the generated calls rely on. SerializeArgs hand-builds
        /// a JSON object from args: undefined and null become null, strings are quoted after
        /// escaping backslash, double quote, CR, LF and tab, and any other value is written with
        /// toString. WSEnv uses an explicit wsenvironment of ".NET" or "PHP" if one is set.
        /// Otherwise it infers the environment from a wsuri ending in .asmx or .php, and falls back
        /// to "UNKNOWN".
        /// </summary>
        public static string GenerateJSONHelper(CInterface iface, int indentDepth)
        {
            var result = "";
            var interfacename = CSafeName.Safe(iface.Name);
            result += Indent(indentDepth)+"JSONHelper: {\r\n";
            result += Indent(indentDepth + 1) + "SerializeArgs: function (args) {\r\n";   
            result += Indent(indentDepth + 2) + "var s = [];\r\n";
            result += Indent(indentDepth + 2) + "if (args) for (var m in args) s[s.length] = '\"' + m + '\":' + (typeof(args[m]) == 'undefined' || args[m] == null ? 'null' : (typeof(args[m]) == 'string' ? '\"' + args[m].replace(/\\\\/g,\"\\\\\\\\\").replace(/\\\"/g, \"\\\\\\\"\").replace(/\\r/g,\"\\\\r\").replace(/\\n/g,\"\\\\n\").replace(/\\t/g,\"\\\\t\") + '\"' : args[m].toString()));\r\n";
            result += Indent(indentDepth + 2) + "return '{' + s.join(',') + '}';\r\n";
            result += Indent(indentDepth + 1) + "},\r\n";
            result += Indent(indentDepth + 1) + "WSEnv: function () {\r\n";
            result += Indent(indentDepth + 3) + "return (" + interfacename + ".wsenvironment && (" + interfacename + ".wsenvironment == \".NET\" || " + interfacename + ".wsenvironment == \"PHP\") ? " + interfacename + ".wsenvironment : (" + interfacename + ".wsuri ? (" + interfacename + ".wsuri.toLowerCase().match(\".asmx$\") == \".asmx\" ? \".NET\" : (" + interfacename + ".wsuri.toLowerCase().match(\".php$\") == \".php\" ? \"PHP\" : \"UNKNOWN\")) : \"UNKNOWN\"));\r\n";
            result += Indent(indentDepth + 1) + "},\r\n";
            // DateToString writes local time as YYYY-MM-DDTHH:MM:SS for both environments,
            // zero-padding each part to two digits. It adds 1 to getMonth because JavaScript
            // months start at 0, so month index 0 becomes "01". A falsy date gives null, and an
            // unknown environment throws.
            result += Indent(indentDepth + 1) + "DateToString: function (date) {\r\n";
            result += Indent(indentDepth + 2) + "if(date){\r\n";
            result += Indent(indentDepth + 3) + "switch(" + interfacename + ".JSONHelper.WSEnv()) {\r\n";
            result += Indent(indentDepth + 4) + "case \".NET\":\r\n";
            result += Indent(indentDepth + 4) + "case \"PHP\": {\r\n";
            result += Indent(indentDepth + 5) + "var pad = function (val) {\r\n";
            result += Indent(indentDepth + 6) + "val = val.toString();\r\n";
            result += Indent(indentDepth + 6) + "while (val.length < 2) val = \"0\" + val;\r\n";
            result += Indent(indentDepth + 6) + "return val;\r\n";
            result += Indent(indentDepth + 5) + "};\r\n";
            result += Indent(indentDepth + 5) + "return (date ? date.getFullYear() + '-' + pad((date.getMonth()+1)) + '-' + pad(date.getDate()) + 'T' + pad(date.getHours()) + ':' + pad(date.getMinutes()) + ':' + pad(date.getSeconds()) : null);\r\n";
            result += Indent(indentDepth + 4) + "}\r\n";
            result += Indent(indentDepth + 4) + "default:\r\n";
            result += Indent(indentDepth + 5) + "throw new Exception(\"Unknown target environment\");\r\n";
            result += Indent(indentDepth + 3) + "}\r\n";
            result += Indent(indentDepth + 2) + "}\r\n";
            result += Indent(indentDepth + 2) + "return null;\r\n";
            result += Indent(indentDepth + 1) + "},\r\n";
            result += Indent(indentDepth + 1) + "StringToDate: function (datestring) {\r\n";
            result += Indent(indentDepth + 2) + "if(datestring){\r\n";
            result += Indent(indentDepth + 3) + "switch(" + interfacename + ".JSONHelper.WSEnv()) {\r\n";
            result += Indent(indentDepth + 4) + "case \".NET\":\r\n";
            // .NET dates arrive as "/Date(ms)/". Replacing the slashes with spaces leaves "
            // Date(ms) ", and prefixing "new " lets eval build the Date object.
            result += Indent(indentDepth + 5) + "return eval('new '+ datestring.replace(/\\//g,' '));\r\n";
            result += Indent(indentDepth + 4) + "case \"PHP\": {\r\n";
            result += Indent(indentDepth + 5) + "var num = function(val, fb) {\r\n";
            result += Indent(indentDepth + 6) + "return (val && val!='' ? parseInt(val,10) : (fb ? fb : 0));\r\n";
            result += Indent(indentDepth + 5) + "};\r\n";
            // PHP dates are matched as YYYY-MM-DD, optionally followed by a space or T and then
            // HH, HH:MM or HH:MM:SS. Absent groups become 0 through num, and the month is reduced
            // by 1 for the Date constructor. An unknown environment falls out of the switch, so
            // the function returns null.
            result += Indent(indentDepth + 5) + "var m = datestring.match(/^\\s*((\\d\\d\\d\\d)-(\\d\\d)-(\\d\\d))((\\s|T)(\\d\\d)(:(\\d\\d)(:(\\d\\d))?)?)?\\s*$/i);\r\n";
            result += Indent(indentDepth + 5) + "return new Date(num(m[2]), num(m[3])-1, num(m[4]), num(m[7]), num(m[9]), num(m[11]));\r\n";
            result += Indent(indentDepth + 4) + "}\r\n";
            result += Indent(indentDepth + 3) + "}\r\n";
            result += Indent(indentDepth + 2) + "}\r\n";
            result += Indent(indentDepth + 2) + "return null;\r\n";
            result += Indent(indentDepth + 1) + "}\r\n";
            result += Indent(indentDepth) + "}\r\n";
            return result;
        }

        /// <summary>
        /// Emits a block comment listing method names in the list's current order, which End has
        /// already sorted by name. A name is listed whenever Instantiate returns an emitter for
        /// that method.
        /// </summary>
        public static string GenerateIndex(CModel model, CInterface iface, int indentDepth)
        {
            var result = "";
            result += Indent(indentDepth) + "/****************************************************************\r\n";
            result += Indent(indentDepth + 1) + "--- FUNCTION INDEX ---\r\n\r\n";
            foreach (var method in iface.Methods)
            {
               var jqm = Method.Instantiate(model, iface, method);
               if (jqm != null)
               {
                   result += Indent(indentDepth + 1) + method.Name + "\r\n";
               }
            }
            result += "\r\n"+Indent(indentDepth)+"****************************************************************/\r\n\r\n";
            return result;
        }

        /// <summary>
        /// Returns an empty dictionary when no method yields a function, so such interfaces get no
        /// file at all. Otherwise the single entry is keyed by the Safe form of the interface name
        /// plus ".js".
        /// </summary>
        public static Dictionary<string, string> Generate(CModel model, CInterface iface, bool generateHelp, eTargetEnvironment target, bool supportTicket, bool userLogin)
        {
            var result = new Dictionary<string, string>();
            var functions = new List<string>();
            foreach (var method in iface.Methods)
            {
                if (!method.IsPrivate)
                {
                    string called = Generate(model, iface, method, generateHelp, supportTicket, userLogin);
                    if(!string.IsNullOrEmpty(called))
                    {
                        functions.Add(called);
                    }
                }
            }
            if (functions.Count > 0)
            {
                // wsuri defaults to the model prefix, ".WS.", the Safe interface name, and .asmx
                // or .php; for example, prefix Shop with target dotNET gives Shop.WS.<name>.asmx.
                // wsenvironment is written to match the target, so WSEnv does not need to infer
                // it.
                string head = "var " + CSafeName.Safe(iface.Name) + " = {\r\n\r\n" +
                              "    wsuri: \"" + model.ModelInfo.Prefix + ".WS." + CSafeName.Safe(iface.Name) + "." + (target == eTargetEnvironment.dotNET ? "asmx" : "php") + "\",        // You must enter the correct uri to your installed web service.\r\n" +
                              "    wsenvironment: \"" + (target == eTargetEnvironment.dotNET ? ".NET" : "PHP") + "\",               // Possible values are: null, \".NET\", \"PHP\"\r\n\r\n";
                string foot = "}\r\n\r\n";

                // Functions are joined with commas, and another comma follows the last one because
                // JSONHelper comes next as a further member of the same object literal. foot then
                // closes the literal.
                result.Add(CSafeName.Safe(iface.Name) + ".js", (head + GenerateIndex(model, iface, 1) + String.Join(",\r\n\r\n",functions.ToArray()) + ",\r\n\r\n" + GenerateJSONHelper(iface, 1) + foot));
            }
            return result;
        }

        /// <summary>
        /// Merges the per-interface outputs. When two interfaces produce the same file name, the
        /// one that comes first in Publish.Interfaces is kept and later ones are dropped.
        /// </summary>
        public static Dictionary<string, string> Generate(CModel model, bool generateHelp, eTargetEnvironment target, bool supportTicket, bool userLogin)
        {
            var result = new Dictionary<string, string>();
            foreach (var iface in model.Publish.Interfaces)
            {
                if (!iface.IsPrivate)
                {
                    foreach (var generated in Generate(model, iface, generateHelp, target, supportTicket, userLogin))
                    {
                        if (!result.ContainsKey(generated.Key))
                        {
                            result.Add(generated.Key, generated.Value);
                        }
                    }
                }
            }
            return result;
        }
    }
}
