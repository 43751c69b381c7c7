namespace LANNENEX.MySQL.Constraints
{
    using System.Collections.Generic;
    using System.Collections;
    using LANNENEX.MySQL.Expressions;

    /// <summary>
    /// Oneliner for LANNENEX.MySQL.Constraints
    /// </summary>
    public class ForeignKeyConstraint : Constraint
    {
        #region - Constructors
        /// <summary>
        /// Create a foreign key constraint with no columns
        /// </summary>
        public ForeignKeyConstraint(MySQL mySQL, string name, string indexName) : base(mySQL, name)
        {
            this.IndexName = indexName;
            // With no columns given, the reference starts out empty and has to be filled in before
            // the text is written.
            this.ReferenceDefinition = new ReferenceDefinition(this.MySQL);
        }
        /// <summary>
        /// Create a foreign key constraint that applies to a single column
        /// </summary>
        public ForeignKeyConstraint(MySQL mySQL, string name, string indexName, string keyColumn, ReferenceDefinition referenceDefinition) : base(mySQL, name, keyColumn)
        {
            this.IndexName = indexName;
            this.ReferenceDefinition = referenceDefinition;
        }
        /// <summary>
        /// Create a foreign key constraint that applies to multiple columns
        /// </summary>
        public ForeignKeyConstraint(MySQL mySQL, string name, string indexName, ICollection<string> keyColumns, ReferenceDefinition referenceDefinition)
            : base(mySQL, name, keyColumns)
        {
            this.IndexName = indexName;
            this.ReferenceDefinition = referenceDefinition;
        }
        #endregion

        #region - Members
        /// <summary>
        /// Reference definition to a table or tables of this foreign key
        /// </summary>
        public ReferenceDefinition ReferenceDefinition;
        /// <summary>
        /// IndexName is written as it stands, without identifier quoting, unlike Name.
        /// </summary>
        public string IndexName;
        #endregion

        #region - Methods
        /// <summary>
        /// Produces CONSTRAINT "n" FOREIGN KEY idx ("col") followed by the reference text; the name
        /// and index parts are optional.
        /// </summary>
        public override string ToString(string idnt)
        {
            string str = "CONSTRAINT";

            if (this.Name != null)
                str += " " + this.Name;

            str += " FOREIGN KEY";

            if (this.IndexName != null)
                str += " " + this.IndexName;
            str += " (" + this.JoinColumnNames() + ") " + this.ReferenceDefinition.ToString(idnt);

            return str;
        }
        #endregion
    }
}
