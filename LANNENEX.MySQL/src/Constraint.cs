namespace LANNENEX.MySQL
{
    using LANNENEX.MySQL.Constraints;
    using LANNENEX.MySQL.Expressions;
    using System.Collections.Generic;
    using System.Collections;

    /// <summary>
    /// Oneliner for LANNENEX.MySQL
    /// </summary>
    public abstract class Constraint : CreateDefinition
    {
        #region - Constructors
        /// <summary>
        /// Create a constraint without columns
        /// </summary>
        public Constraint(MySQL mySQL, IdentifierExpression name) : base(mySQL)
        {
            // A null name is allowed; each subclass decides whether to write it.
            this.Name = name;
        }
        /// <summary>
        /// Create a constraint without columns
        /// </summary>
        public Constraint(MySQL mySQL, string name) : this(mySQL, (name == null ? null : new IdentifierExpression(mySQL, name))) { }
        /// <summary>
        /// Create a constraint with columns
        /// </summary>
        public Constraint(MySQL mySQL, IdentifierExpression name, ICollection<IdentifierExpression> columnNames)
            : this(mySQL, name)
        {
            // The given column names are added to the existing list; a null collection throws.
            this.ColumnNames.AddRange(columnNames);
        }
        /// <summary>
        /// Create a constraint with columns
        /// </summary>
        public Constraint(MySQL mySQL, string name, ICollection<IdentifierExpression> columnNames) : this(mySQL, (name == null ? null : new IdentifierExpression(mySQL, name)), columnNames) { }
        /// <summary>
        /// Create a constraint with columns
        /// </summary>
        public Constraint(MySQL mySQL, IdentifierExpression name, ICollection<string> columnNames) : this(mySQL, name)
        {
            // Each plain column name is wrapped so that it is quoted when written.
            foreach (string columnName in columnNames)
                this.ColumnNames.Add(new IdentifierExpression(mySQL, columnName));
        }
        /// <summary>
        /// Create a constraint with columns
        /// </summary>
        public Constraint(MySQL mySQL, string name, ICollection<string> columnNames) : this(mySQL, (name == null ? null : new IdentifierExpression(mySQL, name)), columnNames) { }
        /// <summary>
        /// Create a constraint with columns
        /// </summary>
        public Constraint(MySQL mySQL, string name, string columnName) : this(mySQL, name, new string[] { columnName }) { }
        #endregion

        #region - Members
        /// <summary>
        /// Name of this constraint
        /// </summary>
        public IdentifierExpression Name;
        /// <summary>
        /// Determines the type of this index. Can be left NULL
        /// </summary>
        public IndexTypeEnum? IndexType = null;
        /// <summary>
        /// List of columns that apply to this contraint
        /// </summary>
        public List<IdentifierExpression> ColumnNames = new List<IdentifierExpression>();
        #endregion

        #region - Methods
        /// <summary>
        /// Concatenate all column names with a component join
        /// </summary>
        /// <param name="separator">Component join</param>
        /// <returns>Concatenated string</returns>
        protected string JoinColumnNames(string separator)
        {
            List<string> list = new List<string>();

            foreach (IdentifierExpression expr in ColumnNames)
                list.Add(expr.ToString());

            return string.Join(separator, list.ToArray());
        }
        /// <summary>
        /// Concatenate all column names using the default comma, space component seperation
        /// </summary>
        /// <returns>Concatenated string</returns>
        protected string JoinColumnNames()
        {
            // Uses the shared comma separator from the MySQL instance.
            return this.JoinColumnNames(this.MySQL.Comma);
        }
        #endregion
    }
}

namespace LANNENEX.MySQL.Constraints
{
    using LANNENEX.MySQL.Expressions;

    /// <summary>
    /// Oneliner for LANNENEX.MySQL.Constraints
    /// </summary>
    public class Check : Constraint
    {
        #region - Constructors
        /// <summary>
        /// A check has no name; the cast chooses which constructor overload is called.
        /// </summary>
        public Check(MySQL mySQL, Expression expr) : base(mySQL, (IdentifierExpression)null) { this.Expression = expr; }
        #endregion

        #region - Members
        public Expression Expression;
        #endregion

        #region - Methods
        /// <summary>
        /// The expression is written inside the parentheses, e.g. CHECK ("x" &gt; 0). A null
        /// Expression throws here.
        /// </summary>
        public override string ToString(string idnt)
        {
            return "CHECK (" + this.Expression.ToString(idnt) + ")";
        }
        #endregion
    }
}
