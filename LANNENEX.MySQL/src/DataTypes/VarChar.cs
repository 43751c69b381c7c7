/*
 * VARCHAR string type; a length of 100 renders VARCHAR(100), while a null length gives plain
 * VARCHAR.
 */
namespace LANNENEX.MySQL.DataTypes
{
    /// <summary>
    /// Oneliner for LANNENEX.MySQL.DataTypes
    /// </summary>
    public class VarChar : StringDataType
    {
        #region - Constructors
        public VarChar(MySQL mySQL, int? length) : base(mySQL, "VARCHAR", length) { }
        #endregion
    }
}
