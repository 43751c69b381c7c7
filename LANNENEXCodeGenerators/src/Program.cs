using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using LANNENEX.Engine;

namespace LANNENEX.CodeGenerators
{
    /// <summary>
    /// The host's part for the generator plug-ins: with no arguments it lists the generators in
    /// this program's folder; with a generator key, a model file and an output folder it runs
    /// that generator through the dialog.
    /// </summary>
    static class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            CEngine engine = new CEngine();
            if (args.Length == 0)
            {
                string folder = Path.GetDirectoryName(typeof(Program).Assembly.Location);
                foreach (KeyValuePair<string, string> generator in engine.ListCodeGenerators(folder))
                    Console.WriteLine(generator.Key + "\t" + generator.Value);
                return 0;
            }

            ICodeGenerator codeGenerator;
            try
            {
                codeGenerator = engine.LoadCodeGenerator(args[0]);
            }
            catch (CEngineException e)
            {
                // A key that names no generator: the engine's message is what the user needs.
                Console.Error.WriteLine(e.Message);
                return 1;
            }
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            CSerializer.Deserialize(codeGenerator);
            InputCompletion i = new InputCompletion(new List<string>(args).GetRange(1, args.Length - 1).ToArray());
            i.Generator = codeGenerator;
            i.HelpUrl = i.GetHelpUrl(codeGenerator.GetType().Name);
            i.Run();
            return 0;
        }
    }
}
