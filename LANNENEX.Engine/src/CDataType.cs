/*
 * Groups EDataType values into integer, exact numeric, numeric and textual families, and maps enum
 * members to display strings by dropping the first two characters of each member name (dtInt
 * becomes "Int"). The two lookup dictionaries are built once, on first access, from Enum.GetValues
 * and kept in static fields. dtID and dtUnknown are left out of both. The public list properties
 * return new copies of the keys, so callers cannot change the cached tables. CGeneratedCode is a
 * plain dictionary from output file properties to identifier/content pairs.
 */
using System;
using System.Collections.Generic;

namespace LANNENEX.Engine
{
	// ----------------------------------------------------------------------------------------------------------------
	// CDataType class contains methods that are related to data type.
	// ----------------------------------------------------------------------------------------------------------------
	public class CDataType
	{
		public static bool IsIntNumber(EDataType dt) { return dt == EDataType.dtID || dt == EDataType.dtInt; }
		public static bool IsTextual(EDataType dt) { return dt == EDataType.dtString || dt == EDataType.dtText; }
		/// <summary>
		/// Exact numeric means dtID, dtInt or dtDecimal; dtFloat is left out here and added only by
		/// IsNumeric.
		/// </summary>
		public static bool IsExactNumeric(EDataType dt) { return CDataType.IsIntNumber(dt) || dt == EDataType.dtDecimal; }
		public static bool IsNumeric(EDataType dt) { return dt == EDataType.dtFloat || CDataType.IsExactNumeric(dt); }
	}

	// ----------------------------------------------------------------------------------------------------------------
	// CUserDataType class logic regarding run-time reflection over the metadata enumeration EDataType.
	// ----------------------------------------------------------------------------------------------------------------
	public class CUserDataType
	{
		/// <summary>
		/// Members in this list never become keys or values in either lookup table. So
		/// EDataTypeToString(dtID) gives an empty string and StringToEDataType("ID") gives null.
		/// </summary>
		protected static List<EDataType> m_prohibit = new List<EDataType>(new EDataType[]{ EDataType.dtID, EDataType.dtUnknown });

		protected static Dictionary<EDataType, string> m_validEDataTypes = null;
		protected static SortedDictionary<string, EDataType> m_validStrings = null;

		public static string EDataTypeToString(EDataType? dt)
		{
			// A null argument, or a member that was filtered out, maps to string.Empty rather than
			// throwing.
			return dt != null && DictOfValidEDataTypes.ContainsKey((EDataType)dt) ? DictOfValidEDataTypes[(EDataType)dt] : string.Empty;
		}

		public static EDataType? StringToEDataType(string str)
		{
			// Null, empty or unknown text returns null. The SortedDictionary uses the default
			// string comparer, so "Int" matches dtInt while "int" does not.
			return string.IsNullOrEmpty(str) || !DictOfValidStrings.ContainsKey(str) ? (EDataType?)null : DictOfValidStrings[str];
		}

		/// <summary>
		/// The keys come from a SortedDictionary, so this list is in sorted string order.
		/// </summary>
		public static List<string> ValidStrings { get { return new List<string>(DictOfValidStrings.Keys); } }

		public static List<EDataType> ValidEDataTypes { get { return new List<EDataType>(DictOfValidEDataTypes.Keys); } }

		protected static Dictionary<EDataType, string> DictOfValidEDataTypes
		{
			get
			{
				// The table is filled only while the field is still null; every later call returns
				// the same cached instance.
				if(m_validEDataTypes == null)
				{
					m_validEDataTypes = new Dictionary<EDataType, string>();
					foreach(EDataType dt in Enum.GetValues(typeof(EDataType)))
					{
						if(!m_prohibit.Contains(dt))
						{
							// Substring(2) needs every member name to be at least two characters
							// long. For example, dtDecimal is stored as "Decimal".
							m_validEDataTypes.Add(dt, dt.ToString().Substring(2));
						}
					}
				}
				return m_validEDataTypes;
			}
		}

		protected static SortedDictionary<string, EDataType> DictOfValidStrings
		{
			get
			{
				if(m_validStrings == null)
				{
					m_validStrings = new SortedDictionary<string, EDataType>();
					foreach(EDataType dt in Enum.GetValues(typeof(EDataType)))
					{
						if(!m_prohibit.Contains(dt))
						{
							// This uses the same prefix-stripping as DictOfValidEDataTypes, so the
							// two tables are exact inverses over the allowed members.
							m_validStrings.Add(dt.ToString().Substring(2), dt);
						}
					}
				}
				return m_validStrings;
			}
		}
	}

	// ----------------------------------------------------------------------------------------------------------------
	// CGeneratedCode class. Maps output subdirectory/file.extension to Dictionary<identifier, content>
	// ----------------------------------------------------------------------------------------------------------------
	public class CGeneratedCode : Dictionary<CFileProperties,Dictionary<string, string>>
	{
	}
}
