/*
 * Tests load the C# code generator by its type name through the GeneratorTests helpers, run it on
 * the shared example model, and check the generated texts, which come back as a dictionary keyed
 * by output file name. The first test keeps the default properties and checks the file set, the
 * data layer's method signatures and a few generated code fragments. The second test switches from
 * web services to WCF and marks one interface method private before generating, then checks which
 * files appear and what the service contract holds.
 */
using System.Collections.Generic;
using LANNENEX.Code.csharp;
using LANNENEX.Engine;
using Xunit;

namespace LANNENEX.Tests
{
    /// <summary>The C# data layer, web services and WCF services.</summary>
    public class CSharpGeneratorTests
    {
        [Fact]
        public void DataLayerHasEveryInterfaceMethodWithItsArguments()
        {
            ICodeGenerator generator = GeneratorTests.Load("LANNENEX.Code.csharp.CCSharpCodeGenerator");
            Dictionary<string, string> files = GeneratorTests.Generate(generator, GeneratorTests.Example());
            // The default properties yield exactly these three files in this order, so the key
            // order is part of the assertion and any added or renamed output file fails it.
            Assert.Equal(new[] { "shp.DB.ShopService.cs", "shp.WS.ShopService.asmx", "shp.WS.ShopService.asmx.cs" }, new List<string>(files.Keys).ToArray());
            string db = files["shp.DB.ShopService.cs"];
            // Each signature is matched as an exact substring, so parameter order, spacing and the
            // nullable markers on value types must stay exactly as generated.
            foreach (string signature in new[] {
                "public long NewCustomer(string Name)",
                "public returnGetCustomer GetCustomer(long ID)",
                "public int SetCustomer(long ID, string Name, long? Age, decimal? Balance, double? Rating, DateTime? Born, bool? Active, string Notes)",
                "public int DeleteCustomer(long ID)",
                "public returnListCustomer[] ListCustomer(int? maxRowsToReturn)",
                "public returnUploadCustomerPhoto UploadCustomerPhoto(string transactionId, bool endOfTransaction, long ID, byte[] Photo)",
                "public returnDownloadCustomerPhoto DownloadCustomerPhoto(string transactionId, int startReadingAt, int maxBytesToRead, long ID)",
                "public returnCustomerOrders[] CustomerOrders(int? maxRowsToReturn)",
                "public long NewOrderProduct(long OrderID, long ProductID)",
                "public returnListOrderProduct[] ListOrderProduct(int? maxRowsToReturn)",
                "public returnRenameCustomer RenameCustomer(long ID, string NewName)" })
                Assert.Contains(signature, db);
            // This is text in the generated file that names a transaction method's connected
            // methods in order, not a code fragment.
            Assert.Contains("runs a sequence of connected methods in a transaction: GetCustomer, SetCustomer", db);
            // a method called by another one of the same object leaves the connection to the outer
            // call; a transaction id names a file in TempDir; a chunk asked for at the end of the
            // file is empty; a float is bound at double precision
            Assert.Contains("if (_odbcUseCount++ == 0 && (_odbcCloseAfterUse", db);
            Assert.Contains("DBClose() { if (--_odbcUseCount == 0 && _odbcCloseAfterUse)", db);
            Assert.Contains("rv.transactionId = Path.GetFileName(transactionId);", db);
            Assert.Contains("(long)startReadingAt : readFS.Length) : 0)", db);
            Assert.Contains("cmd.Parameters.Add(\"c_u_Rating\", OdbcType.Double", db);
        }

        [Fact]
        public void PropertiesChooseWebServicesAndWcf()
        {
            ICodeGenerator generator = GeneratorTests.Load("LANNENEX.Code.csharp.CCSharpCodeGenerator");
            // The cast holds only while this generator's GeneratorProperties is a
            // CCSharpProperties; the flags set here are read by the later Generate call.
            CCSharpProperties properties = (CCSharpProperties)generator.GeneratorProperties;
            properties.generateWS = false;
            properties.generateWCF = true;
            CModel model = GeneratorTests.Example();
            // The method is made private after Example builds the model and before generation;
            // Find returns null when no method has that name, which would make this line throw.
            model.Publish.Interfaces[0].Methods.Find(m => m.Name == "DeleteCustomer").IsPrivate = true;
            Dictionary<string, string> files = GeneratorTests.Generate(generator, model);
            Assert.DoesNotContain("shp.WS.ShopService.asmx", files.Keys);
            Assert.Contains("shp.DB.ShopService.cs", files.Keys);
            // The .svc file is matched only by its ending, but the later lookup indexes the exact
            // key, which throws KeyNotFoundException if that file name differs.
            Assert.Contains(files.Keys, name => name.EndsWith(".svc"));
            // Some single generated file must hold both the OperationContract attribute and
            // RenameCustomer.
            Assert.Contains(files.Values, text => text.Contains("[OperationContract]") && text.Contains("RenameCustomer("));
            // a private method is neither implemented nor in the service contract
            Assert.DoesNotContain("DeleteCustomer", files["shp.WS.ShopService.svc.cs"]);
        }
    }
}
