using System;
using System.Text.RegularExpressions;

namespace LANNENEX.Engine
{
	/// <summary>
	/// Converts strings to safe identifier names.
	/// </summary>
	public class CSafeName
	{
		/// <summary>
		/// The first character may only be a letter or letter number; later characters may also be
		/// combining marks, digits, connector punctuation or format characters.
		/// </summary>
		static string 
			invalidFirst                //Using Unicode categories from "The Unicode Standard, Version 4.0"
			= @"[^\p{Lu}\p{Ll}\p{Lt}\p{Lm}\p{Lo}\p{Nl}]",       //http://www.unicode.org/versions/Unicode4.0.0/appC.pdf
			invalidRest
				= @"[^\p{Lu}\p{Ll}\p{Lt}\p{Lm}\p{Lo}\p{Nl}\p{Mn}\p{Mc}\p{Nd}\p{Pc}\p{Cf}]";

		/// <summary>
		/// Convert input string to a safe serialization variable name
		/// </summary>
		/// <param name="unSafe">String to convert</param>
		/// <returns>Safe variable name</returns>
		public static string Safe(string unSafe)
		{
			// Each invalid character becomes "_", one for one, so the length stays the same: "9
			// lives" becomes "__lives". Null or empty input gives an empty string.
			return
				Regex.Replace( //First character has to be a letter
				unSafe != null && unSafe.Length > 0 ? unSafe.Substring(0, 1) : string.Empty,
				invalidFirst,
				"_"
				) +
				Regex.Replace( //The rest of the characters have to be letters, numbers or _
				unSafe != null && unSafe.Length > 1 ? unSafe.Substring(1) : string.Empty,
				invalidRest,
				"_"
				);
		}
	}
}
