/*
 * Character data type whose suffix is an optional length in parentheses followed by an optional
 * BINARY flag. For example, name VARCHAR, length 255 and Binary true give VARCHAR(255) BINARY.
 */
namespace LANNENEX.MySQL.DataTypes
{
    /// <summary>
    /// Oneliner for LANNENEX.MySQL.DataTypes
    /// </summary>
    public class StringDataType : DataType
    {
        #region - Constructors
        public StringDataType(MySQL mySQL, string name) : base(mySQL, name) { }
        /// <summary>
        /// A null length leaves Length null, so no parentheses are written.
        /// </summary>
        public StringDataType(MySQL mySQL, string name, int? length) : this(mySQL, name)
        {
            if (length.HasValue)
                this.Length = length.Value;
        }
        #endregion

        #region - Members
        public int? Length;
        public bool Binary;
        #endregion

        #region - Methods
        protected override string GetTypeAppendString(string idnt)
        {
            string ret = string.Empty;

            if (this.Length.HasValue)
                ret += "(" + this.Length.Value + ")";
            if (this.Binary)
                ret += " BINARY";

            return ret;
        }
        #endregion
    }
}
