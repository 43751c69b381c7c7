/*
 * Produces the DDL that renames the table of the entity named in a CRenameEntity change, after
 * initializing from that entity as found in the model snapshot.
 */
using LANNENEX.Engine;

namespace LANNENEX.SQL
{
    public class CSQLRenameEntity : CSQLDDL
    {
        private CRenameEntity _renameEntity;
        public override string GetSQL()
        {
            string sql = string.Empty;

            sql += RenameTable(_renameEntity.NewEntityName);

            return sql;
        }

        private CSQLRenameEntity() { }
        
        public CSQLRenameEntity(ISQL code, CModel model, CRenameEntity renameEntity) : base(code, model)
        {
            _renameEntity = renameEntity;

            InitUsingEntity(Model.Snapshot.Entities.Find(new CModelFinder(_renameEntity.EntityName).FindEntity));
        }
    }
}
