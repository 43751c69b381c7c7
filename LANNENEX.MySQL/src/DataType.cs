/*
 * Abstract base for column data types. ToString writes Name followed by whatever suffix the
 * subclass returns from GetTypeAppendString, such as a length in parentheses or an UNSIGNED flag.
 */
namespace LANNENEX.MySQL
{
    /// <summary>
    /// Oneliner for LANNENEX.MySQL
    /// </summary>
    public abstract class DataType : MySQLElement
    {
        #region - Constructors
        protected DataType(MySQL mySQL, string name) : base(mySQL)
        {
            this.Name = name;
        }
        #endregion

        #region - Members
        public string Name;
        #endregion

        #region - Methods
        public override string ToString(string idnt)
        {
            return this.Name + this.GetTypeAppendString(idnt);
        }
        protected abstract string GetTypeAppendString(string idnt);
        #endregion
    }
}
