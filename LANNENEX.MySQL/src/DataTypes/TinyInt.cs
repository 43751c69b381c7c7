namespace LANNENEX.MySQL.DataTypes
{
    /// <summary>
    /// Oneliner for LANNENEX.MySQL.DataTypes
    /// </summary>
    public class TinyInt : Int
    {
        #region - Constructors
        /// <summary>
        /// Made with the TINY prefix to write TINYINT.
        /// </summary>
        public TinyInt(MySQL mySQL) : base(mySQL, "TINY") { }
        #endregion
    }
}
