namespace LANNENEX.MySQL
{
    using LANNENEX.MySQL.DataTypes;
    using LANNENEX.MySQL.DefaultValues;
    using LANNENEX.SQL;

    /// <summary>
    /// Oneliner for LANNENEX.MySQL
    /// </summary>
    public class ColumnDefinition : CreateDefinition
    {
        #region - Constructors
        /// <summary>
        /// Create a new Column Defintion
        /// </summary>
        /// <param name="type">Type of this column</param>
        /// <param name="nullable">If TRUE sets the column to NULL</param>
        /// <param name="defValue">Default value of this column</param>
        /// <param name="autoIncrement">If TRUE applies AUTO_INCREMENT setting to this column</param>
        /// <param name="unique">If TRUE sets the column to be UNIQUE</param>
        /// <param name="primary">If TRUE sets this column to a primary key</param>
        /// <param name="references">Specify a foreign key reference. If any non-null value is passed, it will be included</param>
        public ColumnDefinition(MySQL mySQL, DataType type, bool nullable, DefaultValue defValue, bool autoIncrement, bool unique, bool primary, ReferenceDefinition references)
            : base(mySQL)
        {
            this.Type = type;
            this.Null = nullable;
            this.Default = defValue;
            this.AutoIncrement = autoIncrement;
            this.Unique = unique;
            this.Primary = primary;
            this.References = references;
        }
        /// <summary>
        /// Maps the other database's type names to MySQL types. A name that has no case here leaves
        /// Type null.
        /// </summary>
        public ColumnDefinition(MySQL mySQL, CSQLColumn column)
            : base(mySQL)
        {
            switch (column.DataType)
            {
                case "image":
                    this.Type = new LongBlob(this.MySQL);
                    break;
                case "bit":
                    this.Type = new TinyInt(this.MySQL);
                    ((TinyInt)this.Type).Length = 1;
                    break;
                case "datetime":
                    this.Type = new DateTime(this.MySQL);
                    break;
                case "decimal":
                    this.Type = new Decimal(this.MySQL, column.DataSize, column.DataScale);
                    break;
                case "float":
                    this.Type = new Float(this.MySQL);
                    break;
                case "bigint":
                    this.Type = new BigInt(this.MySQL);
                    break;
                case "int":
                    this.Type = new Int(this.MySQL);
                    break;
                case "nvarchar":
                    // The source size becomes the VARCHAR length; a null size writes VARCHAR with
                    // no length.
                    this.Type = new VarChar(this.MySQL, column.DataSize);
                    break;
                case "ntext":
                    this.Type = new Text(this.MySQL);
                    break;
            }
            // A blob column, including LONGBLOB, is always made nullable, whatever the source
            // column says.
            this.Null = this.Type is Blob || column.Nullable;
            // If IgnoreColumnDefaults is set, no source default is copied; otherwise the source
            // text goes in unchanged.
            if (!this.MySQL.IgnoreColumnDefaults && column.Default != null)
                this.Default = new RawDefaultValue(this.MySQL, column.Default);
            this.Unique = column.Unqiue;
            // Only an ID column becomes the primary key, and the same column also gets
            // AUTO_INCREMENT.
            this.Primary = column.IsID;
            this.AutoIncrement = this.Primary;
        }
        #endregion

        #region - Members
        /// <summary>
        /// Data type of this column
        /// </summary>
        public DataType Type;
        /// <summary>
        /// True if the column value can be NULL, false otherwise
        /// </summary>
        public bool Null = true;
        /// <summary>
        /// Column default value
        /// </summary>
        public DefaultValue Default;
        /// <summary>
        /// True if the column should automatically increment value every unspecified INSERT
        /// </summary>
        public bool AutoIncrement = false;
        /// <summary>
        /// True if the values of this column cannot be a duplicate
        /// </summary>
        public bool Unique = false;
        /// <summary>
        /// True if this column is the primary key of its row
        /// </summary>
        public bool Primary = false;
        /// <summary>
        /// Foreign key reference of this column
        /// </summary>
        public ReferenceDefinition References;
        #endregion



        #region - Methods
        public override string ToString(string idnt)
        {
            // A null Type writes the marker NULL_TYPE instead of a type, so an unmapped column is
            // visible in the output.
            string ret = (this.Type == null ? "NULL_TYPE" : this.Type.ToString(idnt));

            // NULL or NOT NULL is always written, never left to the server's default.
            if (!this.Null)
                ret += " NOT";
            ret += " NULL";

            if (this.Default != null)
                ret += " DEFAULT " + this.Default.ToString(idnt);

            if (this.AutoIncrement)
                ret += " AUTO_INCREMENT";

            // Unique and Primary each add a key clause.
            if (this.Unique)
                ret += " UNIQUE";

            if (this.Primary)
                ret += " PRIMARY KEY";

            if (this.References != null)
                ret += " " + this.References.ToString(idnt);

            return ret;
        }
        #endregion
    }
}
