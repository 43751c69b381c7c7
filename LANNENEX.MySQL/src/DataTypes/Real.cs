/*
 * REAL numeric type; renders as plain REAL unless a length or flags are set later.
 */
namespace LANNENEX.MySQL.DataTypes
{
    /// <summary>
    /// Oneliner for LANNENEX.MySQL.DataTypes
    /// </summary>
    public class Real : NumericDataType
    {
        #region - Constructors
        public Real(MySQL mySQL) : base(mySQL, "REAL") { }
        #endregion
    }
}
