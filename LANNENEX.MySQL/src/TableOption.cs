/*
 * Abstract base for table options such as ENGINE, rendered through MySQLElement.
 */
namespace LANNENEX.MySQL
{
    public abstract class TableOption : MySQLElement
    {
        public TableOption(MySQL mySQL) : base(mySQL) { }
    }
}
