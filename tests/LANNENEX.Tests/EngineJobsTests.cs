/*
 * Tests drive the engine and the model through their public calls and read the outcome from the
 * model's Snapshot. AddChange puts each change into the Evolutions history and applies it to the
 * snapshot at once, while TakeSnapshot rebuilds the snapshot from the history; several tests
 * assert that both give the same text. The tests cover replaying, refactoring, saving and loading
 * the history, refused changes, imports from a base model, the HTML document, clipboard pastes,
 * view evaluation and naming conventions. Snap and ModelWithOrders are the shared helpers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LANNENEX.Engine;
using LANNENEX.Engine.Execute;
using Xunit;

namespace LANNENEX.Tests
{
    /// <summary>The engine's work on models, each from its public call.</summary>
    public class EngineJobsTests
    {
        /// <summary>
        /// Returns the live entity of that name, or null if there is none; deleted entities can
        /// stay in Entities, so the Deleted filter separates a removed entity from a present one.
        /// </summary>
        static CEntity Snap(CModel model, string name)
        {
            return model.Snapshot.Entities.Find(e => e.Name == name && !e.Deleted);
        }

        [Fact]
        public void HistoryChangesReplayIntoTheSnapshotAndRefactor()
        {
            CModel model = ModelFactory.Shop();
            model.AddChange(new CRenameRelation { RelationName = "CustomerOrder", NewRelationName = "Buys" });
            model.AddChange(new CRenameEntity { EntityName = "Order", NewEntityName = "Purchase" });
            model.AddChange(new CRenameAttribute { EntityName = "Customer", AttributeName = "Age", NewAttributeName = "Years" });
            // The edit is built on a CEntity made from the snapshot's Customer; Notes becomes a
            // string of size 20, which the expected text shows as Notes:dtString.
            CEntity edited = new CEntity(Snap(model, "Customer"));
            CAttribute notes = edited.Attributes.Find(a => a.Name == "Notes");
            notes.DataType = EDataType.dtString;
            notes.Size = new CAttribute.CDataSize(20);
            model.AddChange(new CEditAttribute(edited, notes));
            model.AddChange(new CDeleteAttribute { EntityName = "Customer", AttributeName = "Photo" });
            // Name ends up third in the expected text, after Years and Balance, so NewPosition
            // counts from zero.
            model.AddChange(new CSortAttribute { EntityName = "Customer", AttributeName = "Name", NewPosition = 2 });
            ModelFactory.NewEntity(model, "Vip", ModelFactory.Attribute("Level", EDataType.dtInt, false));
            model.AddChange(new CNewSpecialization { Specialization = new CSpecialization("VipExtendsCustomer", "Vip", "Customer") });
            ModelFactory.NewIndex(model, "Customer", "ByName", "Name");
            CEntity data = new CEntity("Customer");
            // Values are keyed by Years because the rename is already in the snapshot that Snap
            // returns.
            data.AddNewInstance(Snap(model, "Customer"), new Dictionary<string, string> { { "Name", "Ann" }, { "Years", "30" } });
            model.AddChange(new CNewInstance { Entity = data });
            model.AddChange(new CRelease { Comment = "first" });
            Assert.Equal(1, model.Version);
            // These deletions undo the index, the specialization and Vip, all added before the
            // release, so the expected text shows only Customer and Purchase while the history
            // keeps both the additions and the deletions.
            model.AddChange(new CDeleteIndex { EntityName = "Customer", IndexName = "ByName" });
            model.AddChange(new CDeleteSpecialization { SpecializationName = "VipExtendsCustomer" });
            model.AddChange(new CDeleteEntity { EntityName = "Vip" });

            // Lists live entities as Name(attribute:type,...) followed by the instance count,
            // then, after a bar, live relations as Name:entity-entity; Customer's single instance
            // gives the 1 after its parentheses and Purchase's none gives 0.
            Func<CModel, string> describe = m => string.Join(";", m.Snapshot.Entities.Where(e => !e.Deleted).Select(e =>
                e.Name + "(" + string.Join(",", e.Attributes.Where(a => !a.Deleted).Select(a => a.Name + ":" + a.DataType)) + ")" + e.Instances.Count))
                + "|" + string.Join(";", m.Snapshot.Relations.Where(r => !r.Deleted).Select(r => r.Name + ":" + r.Node1.EntityName + "-" + r.Node2.EntityName));
            string expected = "Customer(Years:dtInt,Balance:dtDecimal,Name:dtString,Born:dtDateTime,Active:dtBool,Notes:dtString)1;Purchase(Total:dtFloat)0|Buys:Customer-Purchase";
            Assert.Equal(expected, describe(model));
            Assert.Equal("Ann", Snap(model, "Customer").GetInstanceData(Snap(model, "Customer").Instances[0])["Name"]);

            // Rebuilding from the history must give the same text and keep Version at 1.
            model.TakeSnapshot();
            Assert.Equal(expected, describe(model));
            Assert.Equal(1, model.Version);

            int changes = model.Evolutions.Count;
            // Refactoring must leave fewer evolutions whose replay still gives the same snapshot.
            new CEngine().RefactorModel(model);
            Assert.True(model.Evolutions.Count < changes);
            model.TakeSnapshot();
            Assert.Equal(expected, describe(model));

            // a snapshot in the history keeps the release count and the release's number
            int version = model.Version;
            model.AddChangeFromSnapshot();
            ModelFactory.NewEntity(model, "Shelf");
            model.TakeSnapshot();
            Assert.Equal(version, model.Version);
            Assert.Equal(2, model.MinorVersion);
            // The saved and reloaded history must replay to the same MinorVersion of 2.
            string file = Path.GetTempFileName();
            new CEngine().SaveModelToFile(model, file);
            model = new CEngine().LoadModelFromFile(file);
            File.Delete(file);
            model.TakeSnapshot();
            Assert.Equal(2, model.MinorVersion);
        }

        [Fact]
        public void RefusedChangesRaiseAndStayOutOfTheHistory()
        {
            CModel model = ModelFactory.Shop();
            int changes = model.Evolutions.Count;
            // A duplicate entity name, an unknown entity and a rename onto an existing attribute
            // name are each refused with a CModelException, and none of them changes the history's
            // length.
            Assert.ThrowsAny<CModelException>(() => ModelFactory.NewEntity(model, "Customer"));
            Assert.ThrowsAny<CModelException>(() => model.AddChange(new CDeleteEntity { EntityName = "Nobody" }));
            Assert.ThrowsAny<CModelException>(() => model.AddChange(new CRenameAttribute { EntityName = "Customer", AttributeName = "Age", NewAttributeName = "Name" }));
            Assert.Equal(changes, model.Evolutions.Count);

            // a unique value may be missing in many instances, but not be the same in two
            ModelFactory.NewEntity(model, "Card", new CAttribute { Name = "Code", DataType = EDataType.dtString, MustExist = false, MustBeUnique = true });
            CEntity cards = new CEntity("Card");
            cards.AddNewInstance(Snap(model, "Card"), new Dictionary<string, string> { { "Code", null } });
            cards.AddNewInstance(Snap(model, "Card"), new Dictionary<string, string> { { "Code", null } });
            model.AddChange(new CNewInstance { Entity = cards });
            cards = new CEntity("Card");
            cards.AddNewInstance(Snap(model, "Card"), new Dictionary<string, string> { { "Code", "A" } });
            cards.AddNewInstance(Snap(model, "Card"), new Dictionary<string, string> { { "Code", "A" } });
            Assert.ThrowsAny<CModelException>(() => model.AddChange(new CNewInstance { Entity = cards }));
        }

        [Fact]
        public void ImportAddsTheBaseModelsLaterChangesAndRefusesAnotherBase()
        {
            CEngine engine = new CEngine();
            CModel baseModel = ModelFactory.Shop();
            CModel derived = engine.NewModel("Derived", "drv");
            // An empty new model that imports Shop gets its two entities.
            engine.ImportModel(derived, baseModel);
            derived.TakeSnapshot();
            Assert.Equal(2, derived.Snapshot.Entities.Count);

            ModelFactory.NewEntity(baseModel, "Invoice", ModelFactory.Attribute("Number", EDataType.dtInt, true));
            // A second import brings only Invoice, the base's change since the last import;
            // derived has made no change of its own, so its history ends as long as the base's.
            engine.ImportModel(derived, baseModel);
            derived.TakeSnapshot();
            Assert.Equal(new[] { "Customer", "Order", "Invoice" }, derived.Snapshot.Entities.Select(e => e.Name).ToArray());
            Assert.Equal(baseModel.Evolutions.Count, derived.Evolutions.Count);

            // a release, then an index deletion last in the base, then a clash that refuses the
            // import part way
            ModelFactory.NewIndex(baseModel, "Customer", "ByName", "Name");
            baseModel.AddChange(new CRelease { Comment = "one" });
            engine.ImportModel(derived, baseModel);
            // ModelInfo.Base.SequenceNumber records how far into the base's history the derived
            // model has imported, including a release and a final index deletion.
            Assert.Equal(baseModel.SequenceNumber, derived.ModelInfo.Base.SequenceNumber);
            baseModel.AddChange(new CDeleteIndex { EntityName = "Customer", IndexName = "ByName" });
            engine.ImportModel(derived, baseModel);
            Assert.Equal(baseModel.SequenceNumber, derived.ModelInfo.Base.SequenceNumber);
            ModelFactory.NewEntity(derived, "Shelf");
            ModelFactory.NewEntity(baseModel, "Shelf");
            ModelFactory.NewEntity(baseModel, "Stock");
            // The base's two newest changes are Shelf and Stock; the import fails on Shelf, which
            // derived already has, so the recorded position stays two behind.
            Assert.ThrowsAny<CModelException>(() => engine.ImportModel(derived, baseModel));
            Assert.Equal(baseModel.SequenceNumber - 2, derived.ModelInfo.Base.SequenceNumber);
            // Once derived's own Shelf is deleted, the retry brings Shelf and Stock; Skip(2)
            // passes over Customer and Order.
            derived.AddChange(new CDeleteEntity { EntityName = "Shelf" });
            engine.ImportModel(derived, baseModel);
            derived.TakeSnapshot();
            Assert.Equal(new[] { "Invoice", "Shelf", "Stock" }, derived.Snapshot.Entities.Where(e => !e.Deleted).Select(e => e.Name).Skip(2).ToArray());

            // A fresh Shop model counts as another base and is refused with exactly
            // CModelException.
            Assert.Throws<CModelException>(() => engine.ImportModel(derived, ModelFactory.Shop()));
        }

        [Fact]
        public void HtmlDocumentNamesEveryPartOfTheModel()
        {
            CModel model = GeneratorTests.Example();
            CHtmlWriter writer = new CHtmlWriter(model);
            writer.WriteHead("Shop", null);
            // The head, the model's document and then the tail must be written in this order to
            // form one page ending in an html close tag.
            model.ToDocument(writer);
            writer.WriteTail();
            string html = writer.ToString();
            Assert.StartsWith("<", html.TrimStart());
            Assert.EndsWith("</html>", html.TrimEnd());
            foreach (string name in new[] { "Customer", "VipCustomer", "Order", "Product", "Balance", "Photo", "CustomerOrder", "OrderProduct", "CustomerOrders", "ShopService", "RenameCustomer", "GetCustomer" })
                Assert.Contains(name, html);
            Assert.Contains("in a transaction", html);
        }

        [Fact]
        public void ClipboardCopiesDiagramPartsIntoAnotherModelAndTheSameOne()
        {
            CModel source = ModelFactory.Shop();
            CDiagram diagram = new CDiagram("Main");
            source.Presentation.Diagrams.Add(diagram);
            diagram.AddDrawElement(source, new CDrawEntity { EntityName = "Customer" });
            diagram.AddDrawElement(source, new CDrawEntity { EntityName = "Order" });
            CClipboard clipboard = new CClipboard();
            string xml = clipboard.Serialize(source, diagram);
            Assert.Contains("Customer", xml);

            CModel target = new CEngine().NewModel("Target", "tgt");
            target.TakeSnapshot();
            CDiagram pasteInto = new CDiagram("Pasted");
            target.Presentation.Diagrams.Add(pasteInto);
            // A paste into another model creates both entities in the target's snapshot and draws
            // both in the given diagram.
            clipboard.Deserialize(target, pasteInto, xml, CClipboard.EPasteStyle.PASTE_DEFAULT);
            Assert.NotNull(Snap(target, "Customer"));
            Assert.NotNull(Snap(target, "Order"));
            Assert.Equal(2, pasteInto.DrawElements.Count);

            // into the same model: the default style asks which style to use
            Assert.ThrowsAny<Exception>(() => clipboard.Deserialize(source, new CDiagram("Other"), xml, CClipboard.EPasteStyle.PASTE_DEFAULT));
            CDiagram copies = new CDiagram("Copies");
            source.Presentation.Diagrams.Add(copies);
            // A duplicate paste adds copies of Customer and Order as new entities, so the live
            // count goes from 2 to 4.
            clipboard.Deserialize(source, copies, xml, CClipboard.EPasteStyle.PASTE_DUPLICATE);
            Assert.Equal(4, source.Snapshot.Entities.Count(e => !e.Deleted));
        }

        /// <summary>
        /// Adds three customers, Ann 30, Bob 45 and Cid 17, with only Name and Age given, so
        /// Balance is null in all of them, which a later filter relies on; no orders are added
        /// here.
        /// </summary>
        static CModel ModelWithOrders()
        {
            CModel model = ModelFactory.Shop();
            CEntity customers = new CEntity("Customer");
            CEntity customerSnap = Snap(model, "Customer");
            foreach (string[] c in new[] { new[] { "Ann", "30" }, new[] { "Bob", "45" }, new[] { "Cid", "17" } })
                customers.AddNewInstance(customerSnap, new Dictionary<string, string> { { "Name", c[0] }, { "Age", c[1] } });
            model.AddChange(new CNewInstance { Entity = customers });
            return model;
        }

        [Fact]
        public void ViewExecutesFilterSortAndScalarFunctionsOnInstances()
        {
            CModel model = ModelWithOrders();
            // Cid is 17 and fails the age test, and all three names have length 3, so Ann and Bob
            // remain; they are sorted because the result's order isn't asserted.
            CView view = new CView { Name = "Adults", EntityName = "Customer", WhereClause = "Age >= 18 and len(Name) = 3" };
            model.Publish.Views.Add(view);
            view.AddAllFromAttributes(model);
            CViewInstance result = new CViewInstance(model, view);
            CViewInstanceAttribute name = result.Attributes.Find(a => a.ViewAttribute.Name == "Name");
            Assert.Equal(new[] { "Ann", "Bob" }, result.Instances.Select(id => name.ValueOf(id)).OrderBy(n => n).ToArray());

            // Only Cid matches once upper turns the stored name into CID.
            view.WhereClause = "upper(Name) = 'CID'";
            result = new CViewInstance(model, view);
            Assert.Equal(new[] { "Cid" }, result.Instances.Select(id => name.ValueOf(id)).ToArray());

            // "is null" on a value that no instance was given, the ID column, and a column named
            // otherwise than its attribute
            view.ViewAttributes.Find(a => a.Name == "Name").Name = "Who";
            // All three customers lack Balance and have Age, so every instance passes.
            view.WhereClause = "Balance is null and Age is not null";
            result = new CViewInstance(model, view);
            Assert.Equal(3, result.Instances.Count);
            // Columns are keyed by type and name; the ID attribute column holds the instance's
            // first related value, and the renamed view column is read as Who.
            Dictionary<string, string> row = result.GetInstanceColumns(result.Instances[0]).Where(c => c.Key.type == EColumnType.Attribute).ToDictionary(c => c.Key.name, c => c.Value);
            Assert.Equal(result.Related[result.Instances[0]][0], row["ID"]);
            Assert.Equal("Ann", row["Who"]);

            // subtraction groups from the left, and a dot in a like pattern is only a dot
            view.WhereClause = "Age - 20 - 5 = 5";
            Assert.Equal(new[] { "Ann" }, new CViewInstance(model, view).Instances.Select(id => name.ValueOf(id)).ToArray());
            view.WhereClause = "Name like 'A.n'";
            Assert.Empty(new CViewInstance(model, view).Instances);

            // a date difference counts the boundaries crossed, not the difference of one part
            view.WhereClause = "datediff(dd, '2010-01-31', '2010-02-01') = 1 and datediff(mm, '2010-01-15', '2011-02-01') = 13";
            // The condition uses no attribute, so it holds for all three customers alike.
            Assert.Equal(3, new CViewInstance(model, view).Instances.Count);

            // a rename reaches a filter that compares with a number
            view.WhereClause = "Age >= 18";
            // The rename rewrites the stored filter text, quoting the new name and dropping
            // spaces.
            model.AddChange(new CRenameAttribute { EntityName = "Customer", AttributeName = "Age", NewAttributeName = "Years" });
            Assert.Equal("\"Years\">=18", view.WhereClause);

            view.WhereClause = "Nobody >= 18";
            // An unknown attribute raises CExpressionException, and a missing right operand raises
            // an error that names the operand count.
            Assert.ThrowsAny<CExpressionException>(() => new CViewInstance(model, view));
            view.WhereClause = "Age >= ";
            Assert.Contains("requires 2 operands", Assert.ThrowsAny<Exception>(() => new CViewInstance(model, view)).Message);
        }

        [Fact]
        public void ViewExtendersApplyInTurnAndJoinOnlyTheNestedViewsRows()
        {
            CModel model = ModelWithOrders();
            CEntity orders = new CEntity("Order");
            // Two orders, with totals 10 and 3, both linked to the first customer, Ann.
            orders.AddNewInstance(Snap(model, "Order"), new Dictionary<string, string> { { "Total", "10" } });
            orders.AddNewInstance(Snap(model, "Order"), new Dictionary<string, string> { { "Total", "3" } });
            model.AddChange(new CNewInstance { Entity = orders });
            CRelation placed = new CRelation("CustomerOrder", new CNode { Name = "Customer", EntityName = "Customer", Cardinality = ECardinality.one },
                new CNode { Name = "Order", EntityName = "Order", Cardinality = ECardinality.zeroToMany });
            foreach (string order in Snap(model, "Order").Instances)
                placed.AddNewInstance(Snap(model, "Customer").Instances[0], order);
            model.AddChange(new CNewInstance { Relation = placed });

            // Big keeps only the order whose total is 10.
            CView big = new CView { Name = "Big", EntityName = "Order", WhereClause = "Total > 5" };
            model.Publish.Views.Add(big);
            big.AddAllFromAttributes(model);
            // the first extender is optional and finds nothing for Bob and Cid; the second one is
            // mandatory and joins only the rows that its nested view keeps
            CView buyers = new CView { Name = "Buyers", EntityName = "Customer" };
            buyers.Extenders.Add(new CExtendWith { Name = "Any", RelationName = "CustomerOrder", NodeName = "Order", Mandatory = false });
            buyers.Extenders.Add(new CExtendWith { Name = "Bought", RelationName = "CustomerOrder", NodeName = "Order", ViewName = "Big", Mandatory = true });
            buyers.ViewAttributes.Add(new CViewAttribute { Name = "Who", AttributeName = "Name" });
            buyers.ViewAttributes.Add(new CViewAttribute { Name = "BigTotal", ExtendWithName = "Bought", AttributeName = "Total" });
            model.Publish.Views.Add(buyers);
            // Any gives Ann one row per order and Bob and Cid one empty row each; Bought is
            // mandatory, so Bob and Cid drop out and each of Ann's rows gets the order of 10,
            // which makes two identical rows.
            CViewInstance result = new CViewInstance(model, buyers);
            Assert.Equal(new[] { "Ann:10", "Ann:10" }, result.Instances.Select(id => result.Attributes[0].ValueOf(id) + ":" + result.Attributes[1].ValueOf(id)).ToArray());
        }

        [Fact]
        public void ConventionsAreSavedLoadedAndNameTheDatabaseAndMethods()
        {
            CModel model = ModelFactory.Shop();
            CDBNamingConventions db = model.Naming.DbNaming;
            CEntity customer = Snap(model, "Customer");
            // The table name joins a prefix, the model prefix shp, a u part and the entity name;
            // columns and indexes follow the same pattern.
            Assert.Equal("t_shp_u_Customer", db.TableName(model, customer));
            Assert.Equal("c_u_Age", db.ColumnName(customer.Attributes.Find(a => a.Name == "Age")));
            Assert.Equal("c_id", db.IDColumnName());
            Assert.Equal("v_shp_Adults", db.ViewName("shp", "Adults"));
            Assert.Equal("idx_shp_u_Customer_ByName", db.IndexName("shp", "u", "Customer", "ByName"));
            Assert.Equal("fk_shp_u_Order_r_Customer", db.ConstraintName("fk_", new CDBNamingArgs("shp", "u", "Order", "r", "Customer")));
            Assert.Equal("GetCustomer", model.Naming.MethodNaming.EntityMethodName(EOperation.opGet, "Customer"));
            Assert.Equal("ListCustomer", model.Naming.MethodNaming.EntityMethodName(EOperation.opList, "Customer"));

            // The model's convention is renamed and its table prefix changed, then saved after a
            // default CConvention; loading keeps that order and the new prefix.
            model.Naming.Name = "Short";
            db.TablePrefix = "tb";
            string file = Path.GetTempFileName();
            try
            {
                CConvention.SaveConventionsToFile(file, new CConventions(new[] { new CConvention(), model.Naming }));
                CConventions loaded = CConvention.LoadConventionsFromFile(file);
                Assert.Equal(new[] { "Default name convention", "Short" }, loaded.List.Select(c => c.Name).ToArray());
                // With the default removed, the changed convention is at index 0.
                loaded.List.RemoveAt(0);
                Assert.StartsWith("tb", loaded.List[0].DbNaming.TableName(model, customer));
                // The four-argument TableName must give the same result from the loaded convention
                // as from the original one.
                Assert.Equal(db.TableName("c", "shp", "u", "Customer"), loaded.List[0].DbNaming.TableName("c", "shp", "u", "Customer"));
                Assert.Equal("GetCustomer", loaded.List[0].MethodNaming.EntityMethodName(EOperation.opGet, "Customer"));
            }
            finally { File.Delete(file); }
        }
    }
}
