/*
 * One GROUP BY item: an expression followed by an optional sort direction.
 */
namespace LANNENEX.MySQL
{
    public class GroupBy : MySQLElement
    {
        public Expression Expression;
        public AscDescEnum? Sort;
        public GroupBy(MySQL mySQL, Expression expr, AscDescEnum? asc) : base(mySQL)
        {
            this.Expression = expr;
            this.Sort = asc;
        }
        public override string ToString(string idnt)
        {
            string str = this.Expression.ToString(idnt);
            // The direction is written by its enum name. When Sort is null, no direction is
            // written.
            if (Sort != null)
                str += " " + Sort.Value.ToString();
            return str;
        }
    }
}
