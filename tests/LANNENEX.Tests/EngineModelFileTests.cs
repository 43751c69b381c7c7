/*
 * Checks that a model survives saving to and loading from its XML file, and that an unknown
 * element causes a warning or stops a strict load. Both tests build the shop model through
 * ModelFactory and save it to a temporary file that is deleted in finally. Models are compared
 * through a one-line text of their current snapshot.
 */
using System.IO;
using System.Linq;
using LANNENEX.Engine;
using Xunit;

namespace LANNENEX.Tests
{
    public class EngineModelFileTests
    {
        static string Describe(CModel model)
        {
            CSnapshot s = model.Snapshot;
            // Example: Customer(Name:dtString,...) for each entity, then a bar, then
            // CustomerOrder:Customer/one-Order/zeroToMany. The order follows the snapshot lists,
            // so a reordering also fails the comparison.
            return string.Join(";", s.Entities.Select(e => e.Name + "(" + string.Join(",", e.Attributes.Select(a => a.Name + ":" + a.DataType)) + ")"))
                + "|" + string.Join(";", s.Relations.Select(r => r.Name + ":" + r.Node1.EntityName + "/" + r.Node1.Cardinality + "-" + r.Node2.EntityName + "/" + r.Node2.Cardinality));
        }

        [Fact]
        public void SavedModelLoadsBackWithTheSameSnapshot()
        {
            CEngine engine = new CEngine();
            CModel model = ModelFactory.Shop();
            string expected = Describe(model);
            Assert.Contains("Customer(Name:dtString,Age:dtInt,Balance:dtDecimal,Born:dtDateTime,Active:dtBool,Notes:dtText,Photo:dtBlob)", expected);
            Assert.Contains("CustomerOrder:Customer/one-Order/zeroToMany", expected);

            string file = Path.GetTempFileName();
            try
            {
                engine.SaveModelToFile(model, file);
                CModel loaded = engine.LoadModelFromFile(file, true);
                Assert.Equal(expected, Describe(loaded));
                Assert.Equal("Shop", loaded.ModelInfo.Name);

                // The loaded model is saved again and must load back the same. This shows that
                // what loading produces can itself be saved, and the evolution count shows the
                // history came along.
                engine.SaveModelToFile(loaded, file);
                CModel again = engine.LoadModelFromFile(file);
                Assert.Equal(expected, Describe(again));
                Assert.Equal(model.Evolutions.Count, again.Evolutions.Count);

                // The same text read from a string instead of a file must give the same snapshot.
                CModel fromBuffer = engine.LoadModelFromXmlBuffer(File.ReadAllText(file), true);
                Assert.Equal(expected, Describe(fromBuffer));
            }
            finally { File.Delete(file); }
        }

        [Fact]
        public void UnknownElementWarnsOrStopsTheLoadInStrictMode()
        {
            CEngine engine = new CEngine();
            string file = Path.GetTempFileName();
            try
            {
                engine.SaveModelToFile(ModelFactory.Shop(), file);
                // Replace inserts the unknown child into every entity element, not just the first.
                string xml = File.ReadAllText(file).Replace("<lannenex:entity>", "<lannenex:entity><lannenex:colour>red</lannenex:colour>");
                CModel model = engine.LoadModelFromXmlBuffer(xml, true);
                Assert.NotEmpty(engine.ReadLog.Warnings);
                Assert.Contains("colour", engine.ReadLog.WarningMessages("\n"));
                // Despite the unknown element, the load still yields both entities.
                Assert.Equal(2, model.Snapshot.Entities.Count);
                // With the extra true argument, the same XML must throw CModelException instead of
                // warning.
                Assert.Throws<CModelException>(() => engine.LoadModelFromXmlBuffer(xml, true, true));
            }
            finally { File.Delete(file); }
        }
    }
}
