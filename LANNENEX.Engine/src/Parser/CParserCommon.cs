using System;

namespace LANNENEX.Engine.Parser
{
    /// <summary>
    /// A replacement target.
    /// </summary>
    public enum EParseReplace
    {
        /// <summary>
        /// Object name.
        /// </summary>
        ObjectName = 0,
        /// <summary>
        /// Attribute name.
        /// </summary>
        AttributeName
    }

    /// <summary>
	/// Lexical token used to tokenize inferred components.
	/// </summary>
	public enum ELEXToken
	{
		/// <summary>
		/// Name token.
		/// </summary>
		Name = 0,
		/// <summary>
		/// Operator token.
		/// </summary>
		Operator = 1,
		/// <summary>
		/// Block token.
		/// </summary>
		Block = 2,
		/// <summary>
		/// Constant token.
		/// </summary>
		Constant = 3,
		/// <summary>
		/// String constant token.
		/// </summary>
		StringConstant = 4,
		/// <summary>
		/// Numeric constant token.
		/// </summary>
		NumericConstant = 5
	}

	/// <summary>
	/// Parser token used to detokenize lexical unit (tokens).
	/// </summary>
	public enum EParserToken
	{
		/// <summary>
		/// The token is a block.
		/// </summary>
		Block,
		/// <summary>
		/// The token is an operator.
		/// </summary>
		Operator,
		/// <summary>
		/// The token is a function name.
		/// </summary>
		FunctionName,
		/// <summary>
		/// The token is an attribute name.
		/// </summary>
		AttributeName,
		/// <summary>
		/// The token is a string constant.
		/// </summary>
		StringConstant,
		/// <summary>
		/// The token is a numeric constant.
		/// </summary>
		NumericConstant,
		/// <summary>
		/// The token is a unary operator.
		/// </summary>
		Unary,
		/// <summary>
		/// The token is an enumerator.
		/// </summary>
		Enumerator,
		/// <summary>
		/// The token contains an object name and possibly an attribute name.
		/// </summary>
		CompositeName,
		/// <summary>
		/// The token constains a constant value entity.
		/// </summary>
		Constant
	}
}
