/*
 * Renders statements that begin with a keyword, such as echo, on one line: indentation, then the
 * keyword, then any expressions combined by MultiExpr, then the delimiter and a newline.
 */
namespace LANNENEX.Code.PHP.lang.statements
{
	using System.Collections.Generic;

	public abstract class KeywordStatement : Statement
	{
		public readonly string Keyword;

		public List<Expression> Expressions = new List<Expression>();

		public KeywordStatement(PHP5 php, string keyword, params Expression[] expressions) : base(php)
		{
			this.Keyword = keyword;
			this.Expressions.AddRange(expressions);
		}

		public override string ToString(string indentation)
		{
			string result = indentation + this.Keyword;
			// With no expressions (or a list set to null, since the field is public and writable),
			// no space is written, so the keyword is followed directly by the delimiter.
			if (this.Expressions != null && this.Expressions.Count > 0)
			{
				result += " " + this.MultiExpr(this.Expressions.ToArray());
			}
			result += this.Delimiter + this.NewLine;
			return result;
		}
	}

	public class EchoStatement : KeywordStatement
	{
		public EchoStatement(PHP5 php, Expression expression) : base(php, "echo", expression) { }
	}
}
