/*
 * Renders object creation as new followed by the call form, so the class name and arguments print
 * exactly as FunctionCallExpression would print them, as in new Foo(...).
 */
namespace LANNENEX.Code.PHP.lang.expressions
{
    /// <summary>
    /// 表示为 new 表达式
    /// </summary>
    public class NewObjectExpression : FunctionCallExpression
    {
        public NewObjectExpression(PHP5 php,IdentifierExpression name, params Expression[] parameters)
            : base(php, name, parameters)
        {  
        }
        public override string ToString()
        {
            return "new "+ base.ToString(); 
        }
    }
}
