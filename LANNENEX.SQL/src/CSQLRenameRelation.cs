/*
 * Renames a relation's table. The constructor requires the relation to exist in the model snapshot
 * and initializes either from the relation or from an entity. GetSQL emits the rename only when
 * IsFK is set and otherwise returns an empty string.
 */
using LANNENEX.Engine;

namespace LANNENEX.SQL
{
    public class CSQLRenameRelation : CSQLDDL
    {
        private CRenameRelation _renameRelation;

        public override string GetSQL()
        {
            string sql = string.Empty;

            if (IsFK)
                sql += RenameTable(_renameRelation.NewRelationName);

            return sql;
        }

        private CSQLRenameRelation() { }

        public CSQLRenameRelation(ISQL code, CModel model, CRenameRelation renameRelation) : base(code, model)
        {
            _renameRelation = renameRelation;

            CRelation rel = Model.Snapshot.Relations.Find(new CModelFinder(_renameRelation.RelationName).FindRelation);

            if (rel == null)
                throw new CSQLException(GetType().Name + ": relation '" + _renameRelation.RelationName + "' not found in model!");

            // A relation that implements its own table is initialized from the relation; otherwise
            // initialization uses the entity on the node opposite the one that holds the foreign
            // key.
            if (CSQLForeignKey.RelationImplementsTable(rel))
                InitUsingRelation(rel);
            else
                InitUsingEntity(Model.Snapshot.Entities.Find(new CModelFinder(CSQLForeignKey.GetOtherNode(rel, CSQLForeignKey.GetNodeImplementingFK(rel)).EntityName).FindEntity));
        }
    }
}
