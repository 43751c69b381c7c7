/*
 * One routine parameter, written as an optional direction keyword, then the name and the data
 * type.
 */
using System;

namespace LANNENEX.MySQL
{
    public class Parameter : MySQLElement
    {
        public ParameterInOutEnum? InOut;
        public string Name;
        public DataType Type;
        public Parameter(MySQL mySQL, ParameterInOutEnum? inout, string name, DataType type)
            : base(mySQL) { InOut = inout; Name = name; Type = type; }
        public override string ToString(string idnt)
        {
            string str = string.Empty;
            // The direction is written by its enum name. When it is null the text starts with the
            // space before the name.
            if (InOut != null)
                str += InOut.Value.ToString();

            return str + " " + Name + " " + Type.ToString(idnt);
        }
    }
}
