/*
 * Parameterless TIMESTAMP type; GetTypeAppendString adds nothing, so it renders as TIMESTAMP.
 */
namespace LANNENEX.MySQL.DataTypes
{
    /// <summary>
    /// Oneliner for LANNENEX.MySQL.DataTypes
    /// </summary>
    public class Timestamp : ParameterlessDataType
    {
        #region - Constructors
        public Timestamp(MySQL mySQL) : base(mySQL, "TIMESTAMP") { }
        #endregion
    }
}
