/*
 * Renders a C# string as a PHP string literal, choosing single or double quotes. Single quotes are
 * used unless the text contains a control character from Specials, or contains a single quote but
 * no backslash followed by a double quote. Double quotes allow the escapes listed below, so those
 * characters survive in a readable form.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace LANNENEX.Code.PHP.lang.expressions.literals
{
    /// <summary>
    /// 字符串字面值
    /// </summary>
    public class StringLiteral : LiteralExpression
    {
        /// <summary>
        /// 特殊的字符列表。要放到双引号内，需要将这些字符转义才能正确的工作。
        /// </summary>
        public static readonly ReadOnlyCollection<string> Specials = new List<string>(new[] { "\n", "\r", "\t", "\v", "\f" }).AsReadOnly();

        public string Value;

        public StringLiteral(PHP5 php, string value)
            : base(php)
        {
            Value = value;
        }

        public override string ToString()
        {
            bool specials = false;
            if (Value == null)
            {
                // A null Value renders as the shared Null element's text, not as an empty string.
                return Null.ToString();
            }
            foreach (var s in Specials)
            {
                if (Value.Contains(s))
                {
                    specials = true;
                    break;
                }
            }

            //直接使用双引号。(原因是双引号里面支持几个特殊的转义字符，但单引号里面不支持。如果有特殊的，就先处理这里)
            if (specials == false && Value.Contains("'") && Value.Contains(@"\""") == false)
            {
                // Example: the text it's contains a quote and no backslash-quote pair, so it is
                // written in double quotes and the apostrophe needs no escape.
                specials = true;
            }

            //当字符串中有单引号则直接可以使用双引号
            if (specials == false)
            {
                // In single quotes PHP treats only backslash and quote as escapes. Backslashes are
                // doubled first so that the backslash added before each quote is not doubled
                // again.
                return "'" + Value.Replace(@"\", @"\\").Replace("'", @"\'") + "'";
            }

            // Backslashes are doubled before the other replacements for the same reason. $ is
            // escaped so that PHP does not interpolate variables inside the double quotes.
            return "\"" + Value.Replace(@"\", @"\\").
                                                    Replace("\n", @"\n").
                                                    Replace("\r", @"\r").
                                                    Replace("\t", @"\t").
                                                    Replace("\v", @"\v").
                                                    Replace("\f", @"\f").
                                                    Replace("$", @"\$").
                                                    Replace("\"", "\\\"") + "\"";
        }
    }
}
