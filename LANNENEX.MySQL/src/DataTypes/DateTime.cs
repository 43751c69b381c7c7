namespace LANNENEX.MySQL.DataTypes
{
    /// <summary>
    /// Oneliner for LANNENEX.MySQL.DataTypes
    /// </summary>
    public class DateTime : ParameterlessDataType
    {
        #region - Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public DateTime(MySQL mySQL) : base(mySQL, "DATETIME") { }
        #endregion
    }
}
