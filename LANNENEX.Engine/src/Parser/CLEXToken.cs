/*
 * Holds one lexer token: its kind, its raw text and optional child tokens, and turns the raw text
 * into a plain value by stripping quotes or normalising numbers.
 */
using System;
using System.Collections.Generic;

namespace LANNENEX.Engine.Parser
{
	#region Using Directives
	using System.Globalization;
	#endregion






	public class CLEXToken
	{
		public ELEXToken Type
		{
			get { return _type; }
			set { _type = value; }
		}

		public string Token
		{
			get { return _token; }
			set { _token = value; }
		}

		public List<CLEXToken> Children
		{
			get { return _children; }
			set { _children = value; }
		}

		public string Value
		{
			get
			{
				switch (_type)
				{
					case ELEXToken.Name:
						{
							// A name in double quotes such as "Order" yields Order, and an
							// unquoted name is returned as is.
							if (_token[0] == '\"')
								return _token.Substring(1, _token.Length - 2);
							else
								return _token;
						}
					case ELEXToken.NumericConstant:
						{
							// Parsed and formatted with the invariant culture, so "1.5" comes
							// back as "1.5".
							double d = Convert.ToDouble(_token, CultureInfo.InvariantCulture);
							return (d).ToString(CultureInfo.InvariantCulture);
						}
					case ELEXToken.StringConstant:
						{
							// A leading N marks a prefixed literal, so N'abc' and 'abc' both yield
							// abc.
							if (_token[0] == 'N')
								return _token.Substring(2, _token.Length - 3);
							else
								return _token.Substring(1, _token.Length - 2);
						}
					default:
						return _token;
				}
			}
		}

		public override string ToString()
		{
			return (_token ?? string.Empty) + " [" + _type.ToString() + "]";
		}

		public CLEXToken(ELEXToken type)
		{
			_type = type;
		}

		public CLEXToken(ELEXToken type, string token)
		{
			_type = type;
			_token = token;
		}

		/// <summary>
		/// Wraps the raw text in double quotes in place and returns this same token so calls can
		/// chain; a lone dot is left bare.
		/// </summary>
		public CLEXToken QuoteName()
		{
			if (_token != ".")
				_token = '\"' + _token + '\"';

			return this;
		}

		#region Fields
		private ELEXToken _type;
		private string _token;
		private List<CLEXToken> _children;
		#endregion

	} // class CLEXToken
}
