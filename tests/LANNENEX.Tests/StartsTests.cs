using System.IO;
using LANNENEX.CodeGenerator.AJAX;
using LANNENEX.CodeGenerators;
using Xunit;

namespace LANNENEX.Tests
{
    public class StartsTests
    {
        [Fact]
        public void AjaxGeneratorWritesOneScriptPerInterfaceWithItsFunctions()
        {
            string folder = ModelFactory.NewFolder();
            AJAXCodeGenerator generator = new AJAXCodeGenerator();
            InputCompletion run = new InputCompletion(new[] { ModelFactory.ExampleFile, folder }) { Generator = generator };

            string report = run.Generate();

            string script = Path.Combine(folder, "ShopService.js");
            Assert.Contains("Wrote " + script, report);
            Assert.Equal(new[] { script }, Directory.GetFiles(folder));
            string js = File.ReadAllText(script);
            foreach (string function in new[] { "NewCustomer", "GetCustomer", "SetCustomer", "DeleteCustomer", "ListCustomer", "CustomerOrders", "NewOrderProduct", "ListOrderProduct", "RenameCustomer" })
                Assert.Contains("    " + function + ": function (args, onsuccess, onerror, oncomplete, context) {", js);
            Assert.DoesNotContain("UploadCustomerPhoto", js);
            Assert.Contains("This code exemplifies how to call the generated function GetCustomer", js);

            ((AJAXGeneratorProperties)generator.GeneratorProperties).GenerateSampleCode = false;
            run.Generate();
            Assert.DoesNotContain("exemplifies", File.ReadAllText(script));
        }

        [Fact]
        public void SettingsAreKeptForTheNextRun()
        {
            AJAXCodeGenerator first = new AJAXCodeGenerator();
            AJAXGeneratorProperties chosen = (AJAXGeneratorProperties)first.GeneratorProperties;
            chosen.TagetEnv = eTargetEnvironment.PHP;
            chosen.UserLogin = true;
            CSerializer.Serialize(first);

            AJAXCodeGenerator next = new AJAXCodeGenerator();
            CSerializer.Deserialize(next);
            AJAXGeneratorProperties loaded = (AJAXGeneratorProperties)next.GeneratorProperties;
            Assert.Equal(eTargetEnvironment.PHP, loaded.TagetEnv);
            Assert.True(loaded.UserLogin);
        }

        [Fact]
        public void MissingOrEmptyPathsAreReportedNotThrown()
        {
            string folder = ModelFactory.NewFolder();
            AJAXCodeGenerator generator = new AJAXCodeGenerator();
            Assert.Equal("Enter the model file.", new InputCompletion(new string[0]) { Generator = generator }.Generate());
            Assert.Contains("does not exist", new InputCompletion(new[] { Path.Combine(folder, "none.xml"), folder }) { Generator = generator }.Generate());
            Assert.Equal("Enter the output folder.", new InputCompletion(new[] { ModelFactory.ExampleFile }) { Generator = generator }.Generate());
            Assert.Contains("does not exist", new InputCompletion(new[] { ModelFactory.ExampleFile, Path.Combine(folder, "none") }) { Generator = generator }.Generate());
            Assert.Empty(Directory.GetFiles(folder));
        }
    }
}
