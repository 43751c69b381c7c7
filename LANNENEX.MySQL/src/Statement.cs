/*
 * Abstract base for every statement class. Its only job is to hand the MySQL settings object up to
 * MySQLElement.
 */
namespace LANNENEX.MySQL
{
    public abstract class Statement : MySQLElement
    {
        protected Statement(MySQL mySQL) : base(mySQL) { }
    }
}
