/*
 * Base for statements that pair a condition with a body. The constructor creates an empty block
 * through Block() and appends the given statements in order. AddStatements later appends directly
 * to that block's list.
 */
namespace LANNENEX.Code.PHP.lang.statements
{
    public abstract class ControlBlockStatement : Statement
    {
        public Expression Condition;
        public lang.CodeBlock CodeBlock;

        public ControlBlockStatement(PHP5 php, Expression condition, params Statement[] statements)
            : base(php)
        {
            Condition = condition;
            CodeBlock = Block();
            AddStatements(statements);
        }

        public void AddStatements(params Statement[] statements)
        {
            foreach (Statement stmt in statements)
            {
                CodeBlock.Statements.Add(stmt);
            }
        }

    }
}
