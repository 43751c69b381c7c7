/*
 * Renders a derived table: a SELECT used as a table reference, followed by an alias. It reuses the
 * As field from TableReference and leaves TableName unset.
 */
using LANNENEX.MySQL.Expressions;

namespace LANNENEX.MySQL.TableReferences
{
    public class SubQueryReference : TableReference
    {
        public SelectExpression SelectExpression;

        public SubQueryReference(MySQL mySQL, SelectExpression selectExpr, IdentifierExpression asName)
            : base(mySQL)
        {
            this.SelectExpression = selectExpr;
            this.As = asName;
        }

        public SubQueryReference(MySQL mySQL, SelectExpression selectExpr, string asName)
            : this(mySQL, selectExpr, asName == null ? null : new IdentifierExpression(mySQL, asName)) { }

        public override string ToString(string idnt)
        {
            // The SELECT's text is passed through its own Bracket method.
            string str = SelectExpression.Bracket(SelectExpression.ToString(idnt));
            // Unlike the base class, the alias here is written with an explicit AS keyword.
            if (As != null) str += " AS " + As.ToString(idnt);

            return str;
        }
    }
}
