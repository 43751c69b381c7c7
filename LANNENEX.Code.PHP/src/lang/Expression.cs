/*
 * Base type for every PHP expression node. It adds fluent helpers that build index, append,
 * member-access and call expressions with this expression as the target. Subclasses implement
 * ToString(bool), where true asks for text that can be embedded in a larger expression; several
 * subclasses parenthesise in that case. The plain ToString renders with the flag set to false.
 */
namespace LANNENEX.Code.PHP.lang
{
    public abstract class Expression:PHPElement
    {
        public abstract string ToString(bool bracket);

        public Expression(PHP5 php)
            : base(php)
        {
        }

        public expressions.IndexExpression this[int index]
        {
            get
            {
                return this[_(index)];
            }
        }
        public expressions.IndexExpression this[string index]
        {
            get
            {
                return this[_(index)];
            }
        }
        /// <summary>
        /// A null index gives an IndexExpression that renders as target[], the PHP append form.
        /// </summary>
        public expressions.IndexExpression this[Expression index]
        {
            get
            {
                return Idx(this, index);
            }
        }

        /// <summary>
        /// 对数组类型的值进行添加值的操作。等同于C#中list.Add(item)的动作。
        /// </summary>
        public expressions.AssignmentExpression AddArrayElement(Expression expression)
        {
            // The cast to Expression selects the Expression indexer with a null key, so the
            // assignment renders as target[] = value.
            return Assign(this[(Expression)null], expression);
        }

        /// <summary>
        /// 获取类型属性
        /// </summary>
        public expressions.AttributeExpression ClassAttr(expressions.IdentifierExpression expression)
        {
            // False selects the class operator :: and true, in InstAttr, the instance operator ->,
            // as AttributeExpression maps them.
            return Attr(this,false, expression);
        }
        /// <summary>
        /// 获取实例属性
        /// </summary>
        public expressions.AttributeExpression InstAttr(expressions.IdentifierExpression expression)
        {
            return Attr(this, true, expression);
        }
        /// <summary>
        /// 获取类型属性
        /// </summary>
        public expressions.AttributeExpression ClassAttr(string expression)
        {
            return ClassAttr(Id(expression));
        }
        /// <summary>
        /// 获取实例属性
        /// </summary>
        public expressions.AttributeExpression InstAttr(string expression)
        {
            return InstAttr(Id(expression));
        }

        public expressions.FunctionCallExpression Call(params Expression[] parameters)
        {
            return base.Call(this, parameters);
        }

        public override string ToString()
        {
            return ToString(false);
        }
    }
}
