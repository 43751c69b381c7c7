/*
 * Builds test models through the engine's change history, as the modeler does, instead of filling
 * snapshots directly. Each helper wraps an entity, relation or index in the matching change and
 * adds it to the model, so the snapshot includes it afterwards. Shop combines these into the
 * two-entity model that several tests start from.
 */
using LANNENEX.Engine;
using Xunit;

// The engine keeps its object ID counters in one static table, as a single program does.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LANNENEX.Tests
{
    /// <summary>Builds models through the engine's own history, as the modeler does.</summary>
    static class ModelFactory
    {
        /// <summary>The README's example model: four entities, a specialization, an index, a view and an interface.</summary>
        public static readonly string ExampleFile = System.IO.Path.GetFullPath(System.IO.Path.Combine(
            System.IO.Path.GetDirectoryName(typeof(ModelFactory).Assembly.Location), "../../../examples/Shop.xml"));

        public static string NewFolder()
        {
            // Uses a GUID without dashes, so each call gets a new, empty folder under the temp
            // path.
            string folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.Guid.NewGuid().ToString("N"));
            System.IO.Directory.CreateDirectory(folder);
            return folder;
        }

        public static CAttribute Attribute(string name, EDataType type, bool mustExist)
        {
            // No Size is set; callers that need one, as in ExampleWithHistory, set it themselves.
            return new CAttribute { Name = name, DataType = type, MustExist = mustExist, MustBeUnique = false };
        }

        public static void NewEntity(CModel model, string name, params CAttribute[] attributes)
        {
            CEntity entity = new CEntity(name);
            entity.Attributes.AddRange(attributes);
            model.AddChange(new CNewEntity { Entity = entity });
        }

        public static void NewRelation(CModel model, string name, string entity1, ECardinality c1, string entity2, ECardinality c2)
        {
            // Each node takes its entity's name as its own name.
            CNode n1 = new CNode { Name = entity1, EntityName = entity1, Cardinality = c1 };
            CNode n2 = new CNode { Name = entity2, EntityName = entity2, Cardinality = c2 };
            model.AddChange(new CNewRelation { Relation = new CRelation(name, n1, n2) });
        }

        public static void NewIndex(CModel model, string entityName, string name, string column)
        {
            // The change carries a bare entity of the same name that holds only the new index. The
            // column is looked up on the live, not deleted entity in the snapshot, and Find gives
            // null when there is none.
            CEntity indexed = new CEntity(entityName);
            CIndex index = new CIndex { Name = name };
            index.AddColumn(model.Snapshot.Entities.Find(e => e.Name == entityName && !e.Deleted), column, EColumnSortOrder.ASC);
            indexed.Indexes.Add(index);
            model.AddChange(new CNewIndex { Entity = indexed });
        }

        /// <summary>Customer (name, age, balance, born, active, notes, photo) and Order (total) joined by CustomerOrder.</summary>
        public static CModel Shop()
        {
            CModel model = new CEngine().NewModel("Shop", "shp");
            // Only Name is required. The seven attributes match, in order, the Customer text the
            // model file test expects.
            NewEntity(model, "Customer",
                Attribute("Name", EDataType.dtString, true),
                Attribute("Age", EDataType.dtInt, false),
                Attribute("Balance", EDataType.dtDecimal, false),
                Attribute("Born", EDataType.dtDateTime, false),
                Attribute("Active", EDataType.dtBool, false),
                Attribute("Notes", EDataType.dtText, false),
                Attribute("Photo", EDataType.dtBlob, false));
            // Order has a single required attribute, Total, stored as a float.
            NewEntity(model, "Order", Attribute("Total", EDataType.dtFloat, true));
            // One customer to zero or more orders. The file test's Describe prints this as
            // CustomerOrder:Customer/one-Order/zeroToMany.
            NewRelation(model, "CustomerOrder", "Customer", ECardinality.one, "Order", ECardinality.zeroToMany);
            return model;
        }
    }
}
