/*
 * Renders a two-operand expression as the left operand, the operator and the right operand,
 * separated by spaces. Each operand is passed through its own Bracket, so nested binary and raw
 * expressions get parentheses while atoms, identifiers and function calls do not.
 */
namespace LANNENEX.MySQL.Expressions
{
    /// <summary>
    /// Oneliner for LANNENEX.MySQL.Expressions
    /// </summary>
    public class BinaryExpression : Expression
    {
        public const string AND = "AND";
        public const string OR = "OR";
        public const string ADD = "+";
        public const string MINUS = "-";
        public const string IN = "IN";
        public const string DIVIDE = "/";
        public const string MULTIPLY = "*";
        public const string EQUALS = "=";
        public const string LESSTHAN = "<";
        public const string MORETHAN = ">";
        public const string NOTEQUALS = "<>";
        /// <summary>
        /// ASSIGNMENT and EQUALS hold the same string, so both render as =.
        /// </summary>
        public const string ASSIGNMENT = "=";

        #region - Constructors
        public BinaryExpression(MySQL mySQL, string op, Expression expr1, Expression expr2) : base(mySQL)
        {
            this.Operator = op;
            this.Expression1 = expr1;
            this.Expression2 = expr2;
        }
        /// <summary>
        /// String operands become RawExpression, whose default Bracket adds parentheses: operator =
        /// with a and 1 renders as (a) = (1).
        /// </summary>
        public BinaryExpression(MySQL mySQL, string op, string expr1, string expr2) : this(mySQL, op, new RawExpression(mySQL, expr1), new RawExpression(mySQL, expr2)) { }
        public BinaryExpression(MySQL mySQL, string op, Expression expr1, string expr2) : this(mySQL, op, expr1, new RawExpression(mySQL, expr2)) { }
        public BinaryExpression(MySQL mySQL, string op, string expr1, Expression expr2) : this(mySQL, op, new RawExpression(mySQL, expr1), expr2) { }
        #endregion

        #region - Members
        /// <summary>
        /// Binary operator beign used
        /// </summary>
        public string Operator;
        /// <summary>
        /// First expression of this binary expression
        /// </summary>
        public Expression Expression1;
        /// <summary>
        /// Second expression of this binary expression
        /// </summary>
        public Expression Expression2;
        /// <summary>
        /// If true, will add brackets around this binary expression on generation
        /// </summary>
        public bool Brackets = false;
        #endregion

        #region - Methods
        public override string ToString(string idnt)
        {
            // Both operands must be non-null. Example: AND with a nested = over identifiers x and
            // y on the left and an atom 1 on the right renders ("x" = "y") AND 1.
            return this.Expression1.Bracket(this.Expression1.ToString(idnt)) + " " + this.Operator + " " + this.Expression2.Bracket(this.Expression2.ToString(idnt));
        }
        #endregion
    }
}
