/*
 * Wraps an input string with a movable cursor so a scanner can read it one character at a time and
 * skip whitespace; a null input becomes an empty string.
 */
namespace LANNENEX.Engine.Parser
{
	public class CLEXInput
	{
		public string Input {
			get
			{
				return _input;
			}
		}

		/// <summary>
		/// The setter does no range check, and Remaining throws if the cursor is set outside 0 to
		/// Input.Length.
		/// </summary>
		public int Cursor
		{
			get
			{
				return _cursor;
			}

			set
			{
				_cursor = value;
			}
		}

		public string Remaining
		{
			get
			{
				return _input.Substring(_cursor);
			}
		}

		public int RemainingLength
		{
			get
			{
				return Remaining.Length;
			}
		}

		public CLEXInput(string input)
		{
			_input = input ?? string.Empty;
		}

		public void IgnoreWS()
		{
			while (RemainingLength > 0 && IsWS(Remaining[0]))
				GetChar();
		}

		/// <summary>
		/// Returns '\0' once the input is used up, and leaves the cursor where it is.
		/// </summary>
		protected char GetChar()
		{
			if (RemainingLength == 0)
				return '\0';

			char result = Remaining[0];
			++_cursor;

			return result;
		}

		protected bool IsWS(char c)
		{
			return c == ' ' || c == '\r' || c == '\n' || c == '\t';
		}

		private string _input = string.Empty;
		private int _cursor;
	}
}
