/*
 * Renders a C# string as a single-quoted MySQL string literal. Special characters are escaped
 * through a fixed table of replacements applied in order. A null value renders as the bare keyword
 * NULL.
 */
using System;
using System.Collections.Generic;

namespace LANNENEX.MySQL.Expressions
{
    public class StringLiteralExpression : Expression
    {
        /// <summary>
        /// Pairs of (raw text, escaped text), shared by every instance and filled once by the
        /// static constructor.
        /// </summary>
        private static List<KeyValuePair<string, string>> Replacements;

        static StringLiteralExpression()
        {
            Replacements = new List<KeyValuePair<string, string>>();

            // The backslash has to be replaced first. Otherwise the backslashes that later entries
            // insert would be doubled again.
            Replacements.Add(new KeyValuePair<string, string>(@"\", @"\\"));
            Replacements.Add(new KeyValuePair<string, string>("\0", @"\0"));
            Replacements.Add(new KeyValuePair<string, string>("'", @"\'"));
            Replacements.Add(new KeyValuePair<string, string>(@"""", @"\"""));
            Replacements.Add(new KeyValuePair<string, string>("\n", @"\n"));
            Replacements.Add(new KeyValuePair<string, string>("\r", @"\r"));
            Replacements.Add(new KeyValuePair<string, string>("\x1A", @"\Z"));
        }
        /// <summary>
        /// A literal is a single token, so it never needs parentheses around it.
        /// </summary>
        public override string Bracket(string str)
        {
            return str;
        }

        public string StringValue;

        public StringLiteralExpression(MySQL mySQL, string str) : base(mySQL) { StringValue = str; }
        public override string ToString(string idnt)
        {
            // Null is written as NULL with no quotes, which is different from an empty string.
            if (StringValue == null)
                return "NULL";
            var tmp = StringValue;
            // Each replacement runs over the whole string in list order. For example, it's becomes
            // 'it\'s' once the quotes are added.
            foreach (var p in Replacements)
                tmp = tmp.Replace(p.Key, p.Value);
            return "'" + tmp + "'";
        }
    }
}
