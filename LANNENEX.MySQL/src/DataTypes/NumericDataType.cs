namespace LANNENEX.MySQL.DataTypes
{
    /// <summary>
    /// Oneliner for LANNENEX.MySQL.DataTypes
    /// </summary>
    public abstract class NumericDataType : DataType
    {
        #region - Constructors
        public NumericDataType(MySQL mySQL, string name) : base(mySQL, name) { }

        public NumericDataType(MySQL mySQL, string name, bool unsigned) : this(mySQL, name)
        {
            this.Unsigned = unsigned;
        }
        /// <summary>
        /// Either value may be null; when both are null no parentheses are written.
        /// </summary>
        public NumericDataType(MySQL mySQL, string name, int? length, int? decimals) : this(mySQL, name) { this.Length = length; this.Decimals = decimals; }
        #endregion

        #region - Members
        /// <summary>
        /// Length of this data type
        /// </summary>
        public int? Length;
        public int? Decimals;
        /// <summary>
        /// True if this type is an unsigned number. False otherwise
        /// </summary>
        public bool Unsigned = false;
        /// <summary>
        /// True if this value should be filled with zeroes. False otherwise
        /// </summary>
        public bool ZeroFill = false;
        #endregion

        #region - Methods
        /// <summary>
        /// E.g. Length 10 and Decimals 2 give "(10, 2)" with the configured comma, and Unsigned
        /// adds " UNSIGNED" after that.
        /// </summary>
        protected override string GetTypeAppendString(string idnt)
        {
            string ret = string.Empty;

            if (this.Decimals.HasValue || this.Length.HasValue)
            {
                // If Decimals is set but Length is null, .Value throws; a length has to come with
                // any decimals.
                ret += "(" + this.Length.Value;
                if (this.Decimals.HasValue)
                    ret += this.MySQL.Comma + this.Decimals.Value;
                ret += ")";
            }
            if (this.Unsigned)
                ret += " UNSIGNED";
            if (this.ZeroFill)
                ret += " ZEROFILL";

            return ret;
        }
        #endregion
    }
}
