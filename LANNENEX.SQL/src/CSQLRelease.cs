using System;
using LANNENEX.Engine;

namespace LANNENEX.SQL
{
	/// <summary>
	/// Summary description for CSQLRelease.
	/// </summary>
	public class CSQLRelease
	{
		private ISQL _code;
		private CModel _model;
		private CRelease _release;

		/// <summary>
		/// GetSQL
		/// </summary>
		/// <returns></returns>
		public string GetSQL()
		{
			string sql = string.Empty;

			// The stored version becomes the in-memory version plus one. For example, version 4
			// writes 5. Text values are quoted with single quotes doubled.
			sql = "update t_lannenex_u_model set c_u_version=" + (_model.Version + 1).ToString() + ",c_u_versionSequenceNumber=" + _release.SequenceNumber.ToString() + " where c_u_prefix='" + EscapeLiteral(_model.ModelInfo.Prefix) + "' and c_u_guid='" + EscapeLiteral(_model.ModelInfo.Guid) + "'";

			return sql;
		}

		/// <summary>
		/// EscapeLiteral
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		private static string EscapeLiteral(string value)
		{
			// A null value stays null, which string concatenation turns into an empty literal.
			if (value == null)
			{
				return null;
			}

			return value.Replace("'", "''");
		}
		
		/// <summary>
		/// Constructor
		/// </summary>
		private CSQLRelease()
			: base()
		{
		}

		/// <summary>
		/// CSQLRelease
		/// </summary>
		/// <param name="code"></param>
		/// <param name="model"></param>
		/// <param name="release"></param>
		public CSQLRelease(ISQL code, CModel model, CRelease release)
		{
			_code = code;
			_model = model;
			_release = release;
		}
	}
}
