/*
 * Defines operator expressions over an operand list. The multi-operand form stores one operator
 * and any number of operands. The binary form narrows this to a left and a right operand addressed
 * by position. The constants are the PHP operator tokens used by derived types such as assignment,
 * pair and member access.
 */
using System.Collections.Generic;

namespace LANNENEX.Code.PHP.lang.expressions
{
    /// <summary>
    /// 双目预算式
    /// </summary>
    public partial class BinaryOperatorMultiExpression : Expression
    {
        public const string ASSIGN = "=";


        /// <summary>
        /// 等于(模糊比较)
        /// </summary>
        public const string EQUALS = "==";
        /// <summary>
        /// 等于(完全比较)
        /// </summary>
        public const string EQUALSTRICT = "===";
        /// <summary>
        /// 不等于(模糊比较)
        /// </summary>
        public const string NOTEQUALS = "!=";
        /// <summary>
        /// 不等于(完全比较)
        /// </summary>
        public const string NOTEQUALSTRICT = "!==";
        /// <summary>
        /// 成对
        /// </summary>
        public const string PAIR = "=>";
        /// <summary>
        /// 类型属性符号
        /// </summary>
        public const string CLASS_ATTRIBUTE = "::";
        /// <summary>
        /// 实例属性符号
        /// </summary>
        public const string INSTANCE_ATTRIBUTE = "->";
        /// <summary>
        /// 连接字符串
        /// </summary>
        public const string CONCATENATE = ".";
        /// <summary>
        /// 布尔运算之&&
        /// </summary>
        public const string AND = "&&";
        /// <summary>
        /// 布尔运算之||
        /// </summary>
        public const string OR = "||";
        

        /// <summary>
        /// Operator token written between the operands; AttributeExpression rewrites it when
        /// IsInstance changes.
        /// </summary>
        public string Operator;
       
        /// <summary>
        /// Operands in output order; the binary subclass treats index 0 as Left and index 1 as
        /// Right.
        /// </summary>
        public List<Expression> Expressions = new List<Expression>();

        public BinaryOperatorMultiExpression(PHP5 php,string op,params Expression[] expressions)
            : base(php)
        {
            Operator = op;
            // Entries are appended as given, null entries included, so the positions of the
            // operands are kept.
            Expressions.AddRange(expressions);
        }

        public override string ToString()
        {
            return ToString(false);
        }
    }

    /// <summary>
    /// 双目预算式
    /// </summary>
    public class BinaryOperatorExpression : BinaryOperatorMultiExpression
    {
        /// <summary>
        /// 连接字符串并赋值
        /// </summary>
        public const string APPENDSTRING = ".=";
        /// <summary>
        /// 小于符号
        /// </summary>
        public const string LESSTHAN = "<";
        /// <summary>
        /// 小于且等于
        /// </summary>
        public const string LESSTHANOREQUALS = "<=";
        /// <summary>
        /// 大于符号
        /// </summary>
        public const string MORETHAN = ">";
        /// <summary>
        /// 大于且等于
        /// </summary>
        public const string MORETHANOREQUALS = ">=";
     

        /// <summary>
        /// Inside the binary subclass, Expressions resolves to this private property, which returns
        /// the same base list.
        /// </summary>
        new private List<Expression> Expressions
        {
            get { return base.Expressions; }
        }

        public Expression Left
        {
            get
            {
                // Returns null for an empty list instead of throwing.
                if (Expressions.Count > 0)
                {
                    return Expressions[0];
                }
                return null;
            }
            set
            {
                // The setter appends only when the list is empty; a list built by the binary
                // constructor already has two slots, so this normally overwrites index 0.
                if (Expressions.Count > 0)
                {
                    Expressions[0] = value;
                }
                else
                {
                    Expressions.Add(value);
                }
            }
        }
        public Expression Right
        {
            get
            {
                if (Expressions.Count > 1)
                {
                    return Expressions[1];
                }
                return null;
            }
            set 
            {
                // With fewer than two operands the value is appended, so its index depends on the
                // current count. Example: with Count 0, setting Right = b gives [b], so Left then
                // returns b and Right returns null.
                if (Expressions.Count > 1)
                {
                    Expressions[1] = value;
                }
                else
                {
                    Expressions.Add(value);
                }
            }
        }

        /// <summary>
        /// Both operands are passed even when null, so a new instance always has exactly two slots.
        /// PairExpression relies on a null Left meaning that there is no key.
        /// </summary>
        public BinaryOperatorExpression(PHP5 php, Expression left, string op, Expression right)
            : base(php,op, new Expression[]{left,right})
        {
        }
    }
}
