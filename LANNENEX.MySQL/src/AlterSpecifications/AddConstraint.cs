namespace LANNENEX.MySQL.AlterSpecifications
{
    /// <summary>
    /// Oneliner for LANNENEX.MySQL.AlterSpecifications
    /// </summary>
    public class AddConstraint : AlterSpecification
    {
        #region - Constructors
        /// <summary>
        /// Add a constraint to the table
        /// </summary>
        public AddConstraint(MySQL mySQL, Constraint constraint)
            : base(mySQL)
        {
            // The constraint writes its own keyword, so this class only puts "ADD" in front of it.
            this.Constraint = constraint;
        }
        #endregion
        public Constraint Constraint;
        public override string ToString(string idnt)
        {
            // A null Constraint makes this line throw.
            return "ADD " + this.Constraint.ToString(idnt);
        }
    }
}
