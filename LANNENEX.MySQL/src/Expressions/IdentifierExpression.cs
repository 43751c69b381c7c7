/*
 * Holds the identifier, literal and composite expression types. IdentifierExpression writes names
 * in double quotes, optionally qualified by a parent identifier. The literal classes are atoms, so
 * they are not parenthesised when used as operands. MultipleBinaryExpression turns a mixed list of
 * objects into expressions and joins them with one operator, while NotExpression prefixes NOT to
 * its operand.
 */
namespace LANNENEX.MySQL.Expressions
{
    using System.Collections.Generic;

    #region - Tags
    #region LANNENEX.MySQL.Expressions
    public class IdentifierExpression : Expression
    {
        #region - Constructors
        public IdentifierExpression(MySQL mySQL, string atom) : this(mySQL, null, atom) { }
        /// <summary>
        /// Parent may be null for an unqualified name; Identifier must not be null, since ToString
        /// calls Replace on it.
        /// </summary>
        public IdentifierExpression(MySQL mySQL, IdentifierExpression parent, string atom) : base(mySQL) { this.Identifier = atom; this.Parent = parent; }
        #endregion

        #region - Members
        public IdentifierExpression Parent = null;
        public string Identifier;
        #endregion

        #region - Methods
        public override string Bracket(string str)
        {
            return str;
        }

        public override string ToString(string idnt)
        {
            // A parent is rendered first, recursively, followed by a dot, so table t and column c
            // give "t"."c".
            string ret = (this.Parent == null ? string.Empty : this.Parent.ToString(idnt) + ".");
            // Embedded double quotes are doubled so they stay inside the quoted name, e.g. a"b
            // becomes "a""b".
            ret += "\"" + this.Identifier.Replace("\"", "\"\"") + "\"";

            return ret;
        }
        #endregion
    }
    /// <summary>
    /// Oneliner for LANNENEX.MySQL.Expressions
    /// </summary>
    public class IntegerLiteralExpression : AtomExpression
    {
        #region - Constructors
        public IntegerLiteralExpression(MySQL mySQL, int? val) : base(mySQL, val.HasValue ? val.Value.ToString() : null) { }
        public IntegerLiteralExpression(MySQL mySQL, long? val) : base(mySQL, val.HasValue ? val.Value.ToString() : null) { }
        #endregion
    }
    public class MultipleBinaryExpression : BinaryExpression
    {
        #region - Constructors
        public MultipleBinaryExpression(MySQL mySQL, string op, params object[] expressions) : base(mySQL, op, (Expression)null, (Expression)null)
        {
            foreach (object obj in expressions)
            {
                // Each object is converted by its runtime type. Null becomes NULL and Expression
                // instances are kept as they are. Int and long become integer literals, float
                // becomes a real literal, and double is written in the invariant round-trip
                // format. Anything else is used as raw text via its own ToString.
                if (obj == null)
                    this.Expressions.Add(new Null(this.MySQL));
                else if (typeof(Expression).IsAssignableFrom(obj.GetType()))
                    this.Expressions.Add((Expression)obj);
                else if (typeof(int).Equals(obj.GetType()))
                    this.Expressions.Add(new IntegerLiteralExpression(this.MySQL, (int)obj));
                else if (typeof(long).Equals(obj.GetType()))
                    this.Expressions.Add(new IntegerLiteralExpression(this.MySQL, (long)obj));
                else if (typeof(float).Equals(obj.GetType()))
                    this.Expressions.Add(new RealLiteralExpression(this.MySQL, (float)obj));
                else if (typeof(double).Equals(obj.GetType()))
                    this.Expressions.Add(new RawExpression(this.MySQL, ((double)obj).ToString("R", System.Globalization.CultureInfo.InvariantCulture)));
                else
                    this.Expressions.Add(new RawExpression(this.MySQL, obj.ToString()));
            }
        }
        #endregion

        #region - Members
        public List<Expression> Expressions = new List<Expression>();
        #endregion

        #region - Methods
        /// <summary>
        /// Each operand goes through its own Bracket. For example, AND over a nested x = y, the int
        /// 5 and null gives (x = y) AND 5 AND NULL, with parentheses on the nested expression only.
        /// </summary>
        public override string ToString(string idnt)
        {
            List<Expression> exprs = new List<Expression>(this.Expressions);
            List<string> strs = new List<string>();

            foreach (Expression expr in exprs)
                strs.Add(expr.Bracket(expr.ToString(idnt)));

            // An empty list gives an empty string, and a single operand is returned without the
            // operator.
            return string.Join(" " + this.Operator + " ", strs.ToArray());
        }
        #endregion
    }
    /// <summary>
    /// Oneliner for LANNENEX.MySQL.Expressions
    /// </summary>
    public class NotExpression : Expression
    {
        #region - Constructors
        public NotExpression(MySQL mySQL, Expression expr) : base(mySQL) { this.Expr = expr; }
        #endregion

        #region - Members
        public Expression Expr;

        #endregion

        #region - Methods
        /// <summary>
        /// The operand's Bracket is not applied, so NOT over a BinaryExpression x = y renders as
        /// NOT followed by x = y without parentheses.
        /// </summary>
        public override string ToString(string idnt)
        {
            return "NOT " + this.Expr.ToString(idnt);
        }
        #endregion
    }
    /// <summary>
    /// Oneliner for LANNENEX.MySQL.Expressions
    /// </summary>
    public class Null : AtomExpression
    {
        #region - Constructors
        /// <summary>
        /// The NULL keyword as an atom; MultipleBinaryExpression uses it for null operands.
        /// </summary>
        public Null(MySQL mySQL) : base(mySQL, "NULL") { }
        #endregion
    }
    /// <summary>
    /// Oneliner for LANNENEX.MySQL.Expressions
    /// </summary>
    public class RealLiteralExpression : AtomExpression
    {
        #region - Constructors
        /// <summary>
        /// A null value writes NULL; the number is formatted with the invariant culture.
        /// </summary>
        public RealLiteralExpression(MySQL mySQL, float? value) : base(mySQL, value.HasValue ? value.Value.ToString(System.Globalization.CultureInfo.InvariantCulture) : "NULL") { }
        #endregion
    }
    #endregion
    #endregion
}
