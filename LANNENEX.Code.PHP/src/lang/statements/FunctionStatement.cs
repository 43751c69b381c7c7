/*
 * Renders a PHP function declaration: an optional modifier prefix, the function keyword with & for
 * return by reference, the name, the parameter list and a braced body. Parameters are stored as a
 * dictionary from variable to default value, so each variable key appears once. A null default
 * prints the bare variable, and a non-null default is joined to it through Assign. When CodeBlock
 * is null, the declaration ends with the delimiter and has no body.
 */
using System;
using System.Collections.Generic;

namespace LANNENEX.Code.PHP.lang.statements
{
    /// <summary>
    /// 函数声明。
    /// </summary>
    public class FunctionStatement : Statement
    {
        /// <summary>
        /// 修饰符
        /// </summary>
        public lang.Modifier Modifier;

        /// <summary>
        /// 函数名标识符
        /// </summary>
        public expressions.IdentifierExpression Name;

        /// <summary>
        /// 函数是否返回引用
        /// </summary>
        public bool ReturnReference;
        
        /// <summary>
        /// 参数列表。如{“a”=1,"b"=null,"c"=null}
        /// </summary>
        public Dictionary<expressions.VariableExpression,Expression> Parameters=new Dictionary<expressions.VariableExpression,Expression>();
        
        /// <summary>
        /// 代码块。
        /// </summary>
        public lang.CodeBlock CodeBlock;


        public FunctionStatement(PHP5 php,Modifier modifier, expressions.IdentifierExpression name, bool reference)
            : base(php)
        {
            Modifier = modifier;
            Name = name;
            ReturnReference = reference;
            CodeBlock = Block();
        }



        public override string ToString(string indentation)
        {
            string ret = indentation;

            if (Modifier != null)
            {
                ret += Modifier.ToString();
            }
            ret += ReturnReference ? "function &" : "function ";
            ret += Name.ToString();

            // Parameter order follows the dictionary's enumeration order.
            List<Expression> parameters = new List<Expression>();
            if (Parameters != null)
            {
                foreach (var kv in Parameters)
                {
                    // Example: entries $a with null and $b with 1 give $a, then $b combined with 1
                    // through Assign, joined with Comma.
                    parameters.Add(kv.Value == null ? kv.Key : Assign(kv.Key, kv.Value));
                }
            }

            ret += SpaceAfterFunctionName + "(" + Join(Comma, parameters) + ")";

            if (CodeBlock == null)
            {
                ret += Delimiter;
            }
            else
            {
                ret += CodeBlock.ToString(indentation, true);
            }

            // Ensures a trailing newline, whether the text ended with a braced body or with the
            // delimiter.
            if (!ret.EndsWith(NewLine))
            {
                ret += NewLine;
            }

            return ret;
        }
    }
}
