/*
 * Data type whose output is its name alone. GetTypeAppendString returns an empty string, so
 * subclasses such as DATETIME or TIMESTAMP render without any suffix.
 */
namespace LANNENEX.MySQL.DataTypes
{
    /// <summary>
    /// Oneliner for LANNENEX.MySQL.DataTypes
    /// </summary>
    public class ParameterlessDataType : DataType
    {
        #region - Constructors
        public ParameterlessDataType(MySQL mySQL, string name) : base(mySQL, name) { }
        #endregion

        #region - Methods
        protected override string GetTypeAppendString(string idnt)
        {
            return string.Empty;
        }
        #endregion
    }
}
