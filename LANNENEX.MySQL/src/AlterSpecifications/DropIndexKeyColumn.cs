/*
 * Renders the DROP clauses of an ALTER TABLE statement from up to three optional parts. The base
 * class appends a keyword, then the name of an index-or-key enum value, then a quoted identifier,
 * in that order, and skips each part that is null. The four subclasses only fix which parts are
 * set. For example, DropPrimaryKey gives DROP PRIMARY KEY, and DropColumn with name a gives DROP
 * COLUMN followed by a as a quoted identifier.
 */
namespace LANNENEX.MySQL.AlterSpecifications
{
    using LANNENEX.MySQL.Constraints;
    using LANNENEX.MySQL.Expressions;

    /// <summary>
    /// Oneliner for LANNENEX.MySQL.AlterSpecifications
    /// </summary>
    public class DropIndexKeyColumn : AlterSpecification
    {
        #region - Constructors
        public DropIndexKeyColumn(MySQL mySQL, string what, IndexKeyEnum? indexkey, string objName)
            : base(mySQL)
        {
            this.DropWhat = what;
            this.IndexKey = indexkey;
            this.Name = objName;
        }
        #endregion

        #region - Members
        public string DropWhat;
        public IndexKeyEnum? IndexKey;
        public string Name;
        #endregion

        #region - Methods
        /// <summary>
        /// Parts are separated by single spaces; with all three parts null the result is just DROP.
        /// </summary>
        public override string ToString(string idnt)
        {
            string ret = "DROP";

            if (this.DropWhat != null)
                ret += " " + this.DropWhat;
            if (this.IndexKey.HasValue)
                ret += " " + this.IndexKey.Value;
            if (this.Name != null)
                ret += " " + new IdentifierExpression(this.MySQL, this.Name);

            return ret;
        }
        #endregion
    }

    public class DropColumn : DropIndexKeyColumn
    {
        public DropColumn(MySQL mySQL, string name) : base(mySQL, "COLUMN", null, name) { }
    }
    public class DropForeignKey : DropIndexKeyColumn
    {
        public DropForeignKey(MySQL mySQL, string name) : base(mySQL, "FOREIGN", IndexKeyEnum.KEY, name) { }
    }
    public class DropIndexKey : DropIndexKeyColumn
    {
        public DropIndexKey(MySQL mySQL, IndexKeyEnum indexkey, string name) : base(mySQL, null, indexkey, name) { }
    }
    public class DropPrimaryKey : DropIndexKeyColumn
    {
        public DropPrimaryKey(MySQL mySQL) : base(mySQL, "PRIMARY", IndexKeyEnum.KEY, null) { }
    }
}
