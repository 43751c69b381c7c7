/*
 * Tests the AJAX generator run through InputCompletion, which takes the model file and output
 * folder as arguments and returns a report string. Further facts cover generator properties kept
 * across instances by CSerializer, and underscores in the script for interface and attribute names
 * that contain spaces. Others cover the program entry point's exit code and error-stream messages
 * for generator keys that fail, and the messages given for missing or empty paths. Each run writes
 * to a fresh folder from ModelFactory.NewFolder, so file listings count only that run's output.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using LANNENEX.Engine;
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
            // The arguments are the model file, then the output folder. The generator is assigned
            // before Generate is called.
            InputCompletion run = new InputCompletion(new[] { ModelFactory.ExampleFile, folder }) { Generator = generator };

            string report = run.Generate();

            string script = Path.Combine(folder, "ShopService.js");
            Assert.Contains("Wrote " + script, report);
            // The folder holds exactly one file, one script for the example's single interface.
            Assert.Equal(new[] { script }, Directory.GetFiles(folder));
            string js = File.ReadAllText(script);
            foreach (string function in new[] { "NewCustomer", "GetCustomer", "SetCustomer", "DeleteCustomer", "ListCustomer", "CustomerOrders", "NewOrderProduct", "ListOrderProduct", "RenameCustomer" })
                Assert.Contains("    " + function + ": function (args, onsuccess, onerror, oncomplete, context) {", js);
            // The photo transfer calls are not in the expected list, and the upload one must be
            // absent from the script.
            Assert.DoesNotContain("UploadCustomerPhoto", js);
            Assert.Contains("This code exemplifies how to call the generated function GetCustomer", js);

            ((AJAXGeneratorProperties)generator.GeneratorProperties).GenerateSampleCode = false;
            // The same run object is reused; the property changed between runs takes effect, and
            // the script file is written again.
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
            // The second generator gets these values only through Deserialize, which shows they
            // outlive the first instance.
            CSerializer.Serialize(first);

            AJAXCodeGenerator next = new AJAXCodeGenerator();
            CSerializer.Deserialize(next);
            AJAXGeneratorProperties loaded = (AJAXGeneratorProperties)next.GeneratorProperties;
            Assert.Equal(eTargetEnvironment.PHP, loaded.TagetEnv);
            Assert.True(loaded.UserLogin);

            // properties that drive the generator itself: the next run's output follows them
            ICodeGenerator mysql = GeneratorTests.Load("LANNENEX.Code.MySQL.CMySQLCodeGenerator");
            // The property is set by its name through a descriptor. The reloaded generator's
            // script must then contain no CRLF at all.
            TypeDescriptor.GetProperties(mysql.GeneratorProperties)["OmitCarriageReturn"].SetValue(mysql.GeneratorProperties, true);
            CSerializer.Serialize(mysql);
            ICodeGenerator again = GeneratorTests.Load("LANNENEX.Code.MySQL.CMySQLCodeGenerator");
            CSerializer.Deserialize(again);
            Assert.DoesNotContain("\r\n", GeneratorTests.Generate(again, GeneratorTests.Example()).Values.Single());
        }

        [Fact]
        public void AjaxScriptCallsTheServicesByTheirSafeNames()
        {
            CModel model = GeneratorTests.Example();
            // A space in both the attribute and the interface name checks that the script uses
            // underscores, e.g. "Born On" becomes "Born_On" and "Shop Front" becomes "Shop_Front".
            model.AddChange(new CRenameAttribute { EntityName = "Customer", AttributeName = "Born", NewAttributeName = "Born On" });
            model.Publish.Interfaces[0].Name = "Shop Front";
            string js = GeneratorTests.Generate(new AJAXCodeGenerator(), model)["Shop_Front.js"];
            Assert.Contains("\"Born_On\": Shop_Front.JSONHelper.DateToString(", js);
            Assert.Contains("result[\"Born_On\"] = Shop_Front.JSONHelper.StringToDate(result[\"Born_On\"]);", js);
            Assert.DoesNotContain("Shop Front.", js);
        }

        [Fact]
        public void GeneratorProgramReportsAKeyThatNamesNoGenerator()
        {
            // The error stream is captured and then restored in finally, so a failed assertion
            // still leaves the real stream in place.
            TextWriter console = Console.Error;
            StringWriter error = new StringWriter();
            Console.SetError(error);
            try
            {
                // The first key names an assembly plus a type after "|" that it does not contain;
                // the second names a dll file alone.
                foreach (string key in new[] { Path.Combine(GeneratorTests.BinFolder, "LANNENEX.Code.MySQL.dll") + "|X.Y", Path.Combine(GeneratorTests.BinFolder, "None.dll") })
                    Assert.Equal(1, typeof(InputCompletion).Assembly.EntryPoint.Invoke(null, new object[] { new[] { key, ModelFactory.ExampleFile, ModelFactory.NewFolder() } }));
            }
            finally { Console.SetError(console); }
            Assert.Contains("no type X.Y implementing LANNENEX.Engine.ICodeGenerator was found in", error.ToString());
            Assert.Contains("failed loading or using code generator " + Path.Combine(GeneratorTests.BinFolder, "None.dll"), error.ToString());
        }

        [Fact]
        public void MissingOrEmptyPathsAreReportedNotThrown()
        {
            string folder = ModelFactory.NewFolder();
            AJAXCodeGenerator generator = new AJAXCodeGenerator();
            // Each missing or absent path gives a message instead of an exception, and the last
            // assertion confirms nothing was written.
            Assert.Equal("Enter the model file.", new InputCompletion(new string[0]) { Generator = generator }.Generate());
            Assert.Contains("does not exist", new InputCompletion(new[] { Path.Combine(folder, "none.xml"), folder }) { Generator = generator }.Generate());
            Assert.Equal("Enter the output folder.", new InputCompletion(new[] { ModelFactory.ExampleFile }) { Generator = generator }.Generate());
            Assert.Contains("does not exist", new InputCompletion(new[] { ModelFactory.ExampleFile, Path.Combine(folder, "none") }) { Generator = generator }.Generate());
            Assert.Empty(Directory.GetFiles(folder));
        }
    }
}
