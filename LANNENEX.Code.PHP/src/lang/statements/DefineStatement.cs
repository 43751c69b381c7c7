/*
 * Emits define(constant, value) as an expression statement, built with php.Call using the function
 * name define.
 */
using LANNENEX.Code.PHP.lang.expressions;
using LANNENEX.Code.PHP.lang.statements.control;

namespace LANNENEX.Code.PHP.lang.statements
{
    public class DefineStatement : ExpressionStatement
    {
        public DefineStatement(PHP5 php,Expression constant, Expression value)
            : base(php, php.Call("define",constant,value))
        { 
   
        }
    }
}
