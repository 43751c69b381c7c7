/*
 * Defines the expression base class and the raw text expression. Bracket lets each expression
 * decide how it is wrapped when used as an operand. By default it adds parentheses, while atoms,
 * identifiers and function calls override it to return their text unwrapped. RawExpression emits
 * its string verbatim.
 */
namespace LANNENEX.MySQL
{
    /// <summary>
    /// Oneliner for LANNENEX.MySQL
    /// </summary>
    public abstract class Expression : MySQLElement
    {
        #region - Constructors
        public Expression(MySQL mySQL) : base(mySQL) { }
        #endregion

        #region - Methods
        public virtual string Bracket(string str)
        {
            return "(" + str + ")";
        }
        #endregion
    }
}

namespace LANNENEX.MySQL.Expressions
{
    /// <summary>
    /// Oneliner for LANNENEX.MySQL.Expressions
    /// </summary>
    public class RawExpression : Expression
    {
        #region - Constructors
        public RawExpression(MySQL mySQL, string raw) : base(mySQL) { this.Raw = raw; }
        #endregion

        #region - Members
        public string Raw;
        #endregion

        #region - Methods
        public override string ToString(string idnt)
        {
            return this.Raw;
        }
        #endregion
    }
}
