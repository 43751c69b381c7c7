namespace LANNENEX.Engine.Parser
{
	/// <summary>
	/// Traverse tree class delegate.
	/// </summary>
	/// <param name="token">a token</param>
	public delegate void TraverseTreeDelegate(CParserToken token);
}
