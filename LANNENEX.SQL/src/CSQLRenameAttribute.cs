/*
 * Builds the DDL that renames one column of an entity's table to the new attribute name given by a
 * CRenameAttribute change.
 */
using LANNENEX.Engine;

namespace LANNENEX.SQL
{
    public class CSQLRenameAttribute : CSQLDDL
    {
        private CRenameAttribute _renameAttribute;
        private CSQLColumn _renameColumn;

        public override string GetSQL()
        {
            string sql = string.Empty;

            sql += RenameColumn(_renameColumn, _renameAttribute.NewAttributeName);

            return sql;
        }

        private CSQLRenameAttribute() { }

        public CSQLRenameAttribute(ISQL code, CModel model, CRenameAttribute renameAttribute) : base(code, model)
        {
            _renameAttribute= renameAttribute;

            // The entity is looked up by name in the model snapshot; the column lookup below runs
            // only after this initialization.
            InitUsingEntity(Model.Snapshot.Entities.Find(new CModelFinder(_renameAttribute.EntityName).FindEntity));

            // identify column to be renamed:
            _renameColumn = Columns.Find(new CSQLColumnFinder(_renameAttribute.AttributeName).Find);

            // Failing here lets GetSQL use _renameColumn without a null check.
            if (_renameColumn == null)
                throw new CSQLException(GetType().Name + ": column '" + _renameAttribute.AttributeName + "' not found in table '" + Name + "'!");
        }
    }
}
