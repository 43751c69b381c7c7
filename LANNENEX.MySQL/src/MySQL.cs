/*
 * Holds the formatting settings that every element uses when it renders SQL: indentation unit,
 * line break, list separator and statement delimiter. It also provides helpers for escaping and
 * indenting text. A shared default instance is available through Static, and each new instance
 * passes Static to its base constructor.
 */
using System;

namespace LANNENEX.MySQL
{
    public class MySQL : MySQLElement
    {
        public const string IdentifierQuote = "\"";

        /// <summary>
        /// The shared instance is created during static initialization, while Static still returns
        /// null, so its own base receives null.
        /// </summary>
        private static MySQL _Static = new MySQL();
        public static MySQL Static { get { return _Static; } }

        private string _Indentation = "\t";
        public string Indentation { get { return _Indentation; } }

        private string _LineBreak = "\r\n";
        /// <summary>
        /// Of the four formatting settings, only the line break can be changed after construction.
        /// </summary>
        public string NewLine { get { return _LineBreak; } set { _LineBreak = value; } }

        private string _Comma = ", ";
        public string Comma { get { return _Comma; } }

        private string _Delimiter = ";";
        public string Delimiter { get { return _Delimiter; } }

        /// <summary>
        /// Default for the Temporary flag when CreateTableStatement is built from only a table
        /// name.
        /// </summary>
        public bool TemporaryTables = false;
        public bool IgnoreColumnDefaults = true;

        /// <summary>
        /// Every instance uses the shared Static instance as its own context object.
        /// </summary>
        public MySQL() : base(Static) { }

        public MySQL(string indentation, string linebreak, string comma, string delimiter) : this()
        {
            _Indentation = indentation;
            _LineBreak = linebreak;
            _Comma = comma;
            _Delimiter = delimiter;
        }

        /// <summary>
        /// Gives the type name, because the settings object has no SQL text of its own.
        /// </summary>
        public override string ToString(string idnt)
        {
            return GetType().ToString();
        }

        public string Escape(string value)
        {
            // The backslash is doubled first so the backslashes added by the later replacements
            // stay single. Tabs and double quotes are escaped too.
            return value.Replace(@"\", @"\\").Replace("\n", @"\n").Replace("\r", @"\r").Replace("\t", @"\t").Replace(@"""", @"\""");
        }

        public string SafeName(string name)
        {
            // Wraps the name in an identifier expression and returns that expression's text.
            return new Expressions.IdentifierExpression(this, name).ToString();
        }
        protected string Indent(string code) { return Indent(code, 1); }
        /// <summary>
        /// The indent is built from levels copies of Indentation and inserted at the start and
        /// after each NewLine. Trailing whitespace is split off first so that it does not get an
        /// indent. For example, with a tab indent and one level, "a\r\nb\r\n" becomes
        /// "\ta\r\n\tb\r\n".
        /// </summary>
        protected string Indent(string code, int levels)
        {
            if (levels > 0)
            {
                string idnt = string.Empty;
                while (levels-- > 0)
                    idnt += Indentation;
                string cdtrim = code.Substring(0, code.TrimEnd().Length);
                code = idnt + cdtrim.Replace(NewLine, NewLine + idnt) + code.Substring(cdtrim.Length);
            }
            else if (levels < 0)
            {
            }
            return code;
        }
    }
}
