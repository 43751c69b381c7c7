/*
 * Checks the interface metadata built from the example model, and the patching of older model
 * files on load. Describe writes a method as its name, type, operation, inputs, an array mark and
 * outputs, so one string pins down all of them. The patch test removes or changes the engine
 * version element of a saved file, loads it again, and checks which version-dependent patches are
 * applied.
 */
using System.IO;
using System.Linq;
using LANNENEX.Engine;
using LANNENEX.Interface;
using Xunit;

namespace LANNENEX.Tests
{
    public class InterfaceAndPatchTests
    {
        static string Describe(CIFMethod method)
        {
            // Example: NewCustomer:Entity/opNew(Name dtString)->(ID dtID). The [] appears before
            // the outputs only when the method returns an array.
            return method.Name + ":" + method.Type + "/" + method.Operation + "(" + string.Join(",", method.InArgs.Select(a => a.Name + " " + a.DataType))
                + ")->" + (method.ReturnsArray() ? "[]" : "") + "(" + string.Join(",", method.OutArgs.Select(a => a.Name + " " + a.DataType)) + ")";
        }

        [Fact]
        public void InterfaceMetadataHasEachMethodWithItsOperationArgumentsAndReturns()
        {
            CModel model = GeneratorTests.Example();
            CIFInterface metadata = new CIFInterface(model, model.Publish.Interfaces.Single());
            string[] methods = metadata.Methods.Select(Describe).ToArray();
            Assert.Contains("NewCustomer:Entity/opNew(Name dtString)->(ID dtID)", methods);
            Assert.Contains("GetCustomer:Entity/opGet(ID dtID)->(ID dtID,Name dtString,Age dtInt,Balance dtDecimal,Rating dtFloat,Born dtDateTime,Active dtBool,Notes dtText)", methods);
            Assert.Contains("ListCustomer:Entity/opList()->[](ID dtID,Name dtString,Age dtInt,Balance dtDecimal,Rating dtFloat,Born dtDateTime,Active dtBool,Notes dtText)", methods);
            Assert.Contains("UploadCustomerPhoto:Entity/opUpload(ID dtID,Photo dtBlob)->()", methods);
            Assert.Contains("CustomerOrders:View/opList()->[](ID dtInt,Placed dtDateTime,Total dtDecimal,CustomerName dtString)", methods);
            Assert.Contains("NewOrderProduct:Relation/opNew(OrderID dtID,ProductID dtID)->(ID dtID)", methods);
            // The composed method has no operation of its own and reports opUnknown; its inputs
            // and output come from its composition.
            Assert.Contains("RenameCustomer:Composed/opUnknown(ID dtID,NewName dtString)->(OldName dtString)", methods);

            CIFMethod composed = metadata.Methods.Single(m => m.Name == "RenameCustomer");
            Assert.True(composed.RunAsTransaction);
            Assert.False(composed.ContainsArray());
            // Calls keep their order in the composition: the get runs before the set.
            Assert.Equal(new[] { "GetCustomer", "SetCustomer" }, composed.Calls.Select(c => c.Method.Name).ToArray());
            Assert.True(composed.RequiresConnectionEx());
        }

        [Fact]
        public void OlderFilesArePatchedOnLoad()
        {
            CEngine engine = new CEngine();
            CModel model = ModelFactory.Shop();
            CView view = new CView { Name = "Names", EntityName = "Customer" };
            model.Publish.Views.Add(view);
            view.AddFromAttribute(model, "Name");
            string file = Path.GetTempFileName();
            try
            {
                engine.SaveModelToFile(model, file);
                string current = File.ReadAllText(file);
                Assert.Contains("<lannenex:engineVersion>4.5.0.0</lannenex:engineVersion>", current);
                // a file of the first version has no engine version: its view gets the ID it lacked
                File.WriteAllText(file, current.Replace("<lannenex:engineVersion>4.5.0.0</lannenex:engineVersion>", ""));
                // Loading the same text from a buffer gives one view attribute, while the file
                // load below gives two, so only the file load applies this patch.
                Assert.Equal(1, engine.LoadModelFromXmlBuffer(File.ReadAllText(file), true).Publish.Views.Single().ViewAttributes.Count);
                CModel oldest = engine.LoadModelFromFile(file, true);
                Assert.Equal(2, oldest.Publish.Views.Single().ViewAttributes.Count);
                // Patching a first-version file leaves the integer size at 64.
                Assert.Equal(64, oldest.ModelInfo.IntegerSize);

                // a file of version 2 had 32 bit integers
                File.WriteAllText(file, current.Replace("<lannenex:engineVersion>4.5.0.0</lannenex:engineVersion>", "<lannenex:engineVersion>2.0.0.0</lannenex:engineVersion>"));
                // A version 2 file is loaded with 32-bit integers.
                Assert.Equal(32, engine.LoadModelFromFile(file, true).ModelInfo.IntegerSize);

                // The current text, loaded unchanged, keeps 64.
                Assert.Equal(64, engine.LoadModelFromXmlBuffer(current, true).ModelInfo.IntegerSize);
            }
            finally { File.Delete(file); }
        }
    }
}
