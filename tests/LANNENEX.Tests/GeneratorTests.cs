/*
 * Helpers and a test for the code generator plug-ins, used the way the generator program uses
 * them. Load finds a generator by type name among the keys the engine lists for the build folder.
 * Generate turns a model into file texts by name. Example and ExampleWithHistory return loaded
 * models for other tests. The test checks that each expected generator is listed with a non-empty
 * value and loads by its key, and that the engine and SQL libraries are neither listed nor
 * loadable.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LANNENEX.Engine;
using Xunit;

namespace LANNENEX.Tests
{
    /// <summary>The generator plug-ins, found and run as the generator program does.</summary>
    public class GeneratorTests
    {
        /// <summary>
        /// Resolved from the example file's folder, so it depends on the repository layout around
        /// the examples.
        /// </summary>
        public static readonly string BinFolder = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(ModelFactory.ExampleFile), "../bin"));

        public static ICodeGenerator Load(string typeName)
        {
            // Keys end with a bar and the full type name. Single throws when no key or more than
            // one key matches.
            string key = new CEngine().ListCodeGenerators(BinFolder).Keys.Single(k => k.EndsWith("|" + typeName));
            return new CEngine().LoadCodeGenerator(key);
        }

        /// <summary>Generates the model and returns each file's text by file name.</summary>
        public static Dictionary<string, string> Generate(ICodeGenerator generator, CModel model)
        {
            CGeneratedCode code = new CEngine().GenerateCode(generator, model);
            // ToDictionary throws if two pages share a name.
            return code.ToDictionary(page => page.Key.Name, page => generator.CodePageAsString(page.Key, page.Value));
        }

        public static CModel Example()
        {
            return new CEngine().LoadModelFromFile(ModelFactory.ExampleFile);
        }

        /// <summary>The example model with a later history, saved and loaded again as the generator program does: a rename, a delete and a new attribute, a renamed entity and a wider decimal.</summary>
        public static CModel ExampleWithHistory()
        {
            CModel model = Example();
            model.AddChange(new CRenameAttribute { EntityName = "Customer", AttributeName = "Age", NewAttributeName = "Years" });
            model.AddChange(new CDeleteAttribute { EntityName = "Customer", AttributeName = "Notes" });
            CEntity order = new CEntity("Order");
            order.Attributes.Add(new CAttribute { Name = "Note", DataType = EDataType.dtString, MustExist = false, MustBeUnique = false, Size = new CAttribute.CDataSize(80) });
            model.AddChange(new CNewAttribute { Entity = order });
            model.AddChange(new CRenameEntity { EntityName = "Product", NewEntityName = "Article" });
            // The edit is a CEditAttribute built from a CEntity made from the current Customer,
            // with its Balance given the new size 14, 3.
            CEntity customer = new CEntity(model.Snapshot.Entities.Find(e => e.Name == "Customer"));
            CAttribute balance = customer.Attributes.Find(a => a.Name == "Balance");
            balance.Size = new CAttribute.CDataSize(14, 3);
            model.AddChange(new CEditAttribute(customer, balance));
            // Saving and loading again sends the history through the XML path, as the generator
            // program sees it.
            string file = Path.GetTempFileName();
            new CEngine().SaveModelToFile(model, file);
            return new CEngine().LoadModelFromFile(file);
        }

        [Fact]
        public void GeneratorFolderListsEveryPlugInAndLoadsItByKey()
        {
            Dictionary<string, string> listed = new CEngine().ListCodeGenerators(BinFolder);
            string[] expected = {
                "LANNENEX.Code.csharp.CCSharpCodeGenerator", "LANNENEX.Code.MySQL.CMySQLCodeGenerator",
                "LANNENEX.Code.Postgres.CPostgreSQLCodeGenerator", "LANNENEX.Code.TSQL.CSqlServerCodeGenerator" };
            foreach (string type in expected)
            {
                string key = listed.Keys.Single(k => k.EndsWith("|" + type));
                Assert.False(string.IsNullOrEmpty(listed[key]));
                Assert.Equal(type, new CEngine().LoadCodeGenerator(key).GetType().FullName);
            }
            // Keys are checked by file name, so helper libraries in the same folder must not
            // appear as generators.
            Assert.DoesNotContain(listed.Keys, k => k.Contains("LANNENEX.Engine.dll") || k.Contains("LANNENEX.SQL.dll"));
            Assert.Throws<CEngineException>(() => new CEngine().LoadCodeGenerator(Path.Combine(BinFolder, "LANNENEX.SQL.dll")));
        }
    }
}
