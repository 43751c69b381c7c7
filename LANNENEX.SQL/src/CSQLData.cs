/*
 * Collects the rows to be written for a model. LoadModelData makes one CSQLDataTable for every
 * non-deleted entity with instances and for every non-deleted relation that IsAnEntity and has
 * instances. It then replaces the list with the order produced by
 * CSQLDataTableSorter.SortByDependency. Tables stays empty until LoadModelData is called.
 */
using System.Collections.Generic;
using LANNENEX.Engine;

namespace LANNENEX.SQL
{
    public class CSQLData
    {
        private ISQL _code;
        private CModel _model;
        private List<CSQLDataTable> _tables = new List<CSQLDataTable>();

        public CSQLData(ISQL code, CModel model)
        {
            _code = code;
            _model = model;
        }

        public ISQL Code { get { return _code; } }
        public CModel Model { get { return _model; } }
        public List<CSQLDataTable> Tables { get { return _tables; } }

        public void LoadModelData()
        {
            foreach (CEntity entity in Model.Snapshot.Entities)
            {
                if (!entity.Deleted && entity.Instances.Count > 0)
                {
                    Tables.Add(new CSQLDataTable(Code, Model, entity));
                }
            }
            foreach (CRelation relation in Model.Snapshot.Relations)
            {
                if (!relation.Deleted && relation.IsAnEntity() && relation.Instances.Count > 0)
                {
                    Tables.Add(new CSQLDataTable(Code, Model, relation));
                }
            }
            // The sorted result replaces the field, so a Tables list fetched before this call is
            // not the one held afterwards.
            _tables = CSQLDataTableSorter.SortByDependency(_tables);
        }
    }
}
