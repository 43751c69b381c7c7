/*
 * FLOAT numeric type with no length set, so by default it renders as plain FLOAT.
 */
namespace LANNENEX.MySQL.DataTypes
{
    /// <summary>
    /// Oneliner for LANNENEX.MySQL.DataTypes
    /// </summary>
    public class Float : NumericDataType
    {
        #region - Contructors
        public Float(MySQL mySQL) : base(mySQL, "FLOAT") { }
        #endregion
    }
}
