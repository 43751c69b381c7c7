/*
 * Renders a class property declaration: indentation, an optional modifier prefix, then the
 * variable, ending with the delimiter and a newline. With no default, the bare variable is
 * printed. A default is joined to the variable through Assign, the same helper that
 * FunctionStatement uses for parameter defaults.
 */
using LANNENEX.Code.PHP.lang.expressions;

namespace LANNENEX.Code.PHP.lang.statements.cls
{
    /// <summary>
    /// 生成类成员变量声明
    /// </summary>
    public class ClassVariableStatement:Statement
    {
        public Modifier Modifier;
        public VariableExpression Name;
        public Expression Default;

        public ClassVariableStatement(PHP5 php,Modifier modifier, VariableExpression name,Expression def):base(php)
        {
            Modifier = modifier;
            Name = name;
            Default = def;
        }

        public override string ToString(string indentation)
        {
            var ret = indentation;

            if (Modifier != null)
            {
                ret += Modifier.ToString();
            }

            if (Default == null)
            {
                ret += Name.ToString();
            }
            else
            {
                ret+=Assign(Name, Default).ToString();
            }

            ret += Delimiter + NewLine;

            return ret;
        }
    }
}
