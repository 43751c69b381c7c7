namespace LANNENEX.Code.PHP.lang.statements
{
    /// <summary>
    /// Represents a global statement
    /// </summary>
    public class GlobalStatement : KeywordStatement
    {
        /// <summary>
        /// Create a new global statement
        /// </summary>
        public GlobalStatement(PHP5 php,params Expression[] expressions)
            : base(php, "global", expressions)
        {            
        }
    }
}
