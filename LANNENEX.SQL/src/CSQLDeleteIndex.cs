/*
 * Generates the drop statement for one index. The constructor loads the table named in the delete
 * request, finds the index by name and throws CSQLException when it is missing; GetSQL then emits
 * the drop text for that index.
 */
using System;
using LANNENEX.Engine;

namespace LANNENEX.SQL
{
    public class CSQLDeleteIndex : CSQLDDL
    {
        private CDeleteIndex _deleteIndex;
        private CSQLIndex _index;

        public override string GetSQL()
        {
            String sql = String.Empty;
            sql += Code.DropIndex(_index);
            return sql;
        }

        private CSQLDeleteIndex()
        {
        }

        public CSQLDeleteIndex(ISQL code, CModel model, CDeleteIndex deleteIndex)
            : base(code, model, deleteIndex.EntityName)
        {
            _deleteIndex = deleteIndex;
            _index = this.Indexes.Find(new CSQLIndexFinder(_deleteIndex.IndexName).Find);
            if (_index == null) throw new CSQLException(GetType().Name + ": index '" + _deleteIndex.IndexName + "' not found for table '" + Name + "'!");
        }
    }
}
