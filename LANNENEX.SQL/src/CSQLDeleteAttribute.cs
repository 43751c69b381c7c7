/*
 * Builds the DDL that removes one attribute column from an entity's table. The constructor finds
 * the column by its exact name and throws if it is absent, so GetSQL always has a column: it drops
 * the column's dependent objects first, then the column.
 */
using LANNENEX.Engine;

namespace LANNENEX.SQL
{
	/// <summary>Klasse die den Alter-Table & Drop-Column Befehl (ALTER ergibt den neuen generierten DDL).</summary>
	public class CSQLDeleteAttribute : CSQLDDL
	{
		private CDeleteAttribute _deleteAttribute;
		private CSQLColumn _deleteColumn;

		private CSQLDeleteAttribute()
		{
		}

		public CSQLDeleteAttribute(ISQL code, CModel model, CDeleteAttribute deleteAttribute)
			: base(code, model, deleteAttribute.EntityName)
		{
			_deleteAttribute = deleteAttribute;
			// This finder has no type filter, so a column of any type with this name matches.
			_deleteColumn = Columns.Find(new CSQLColumnFinder(_deleteAttribute.AttributeName).Find);
			if(_deleteColumn == null)
				throw new CSQLException(GetType().Name + ": columm '" + _deleteAttribute.AttributeName + "' not found in table '" + Name + "'!");
		}

		public override string GetSQL ()
		{
			string sql = string.Empty;
			sql += DropColumnObjects(_deleteColumn);
			sql += Code.DropColumn(_deleteColumn);
			return sql; //DDL
		}

	}
}
