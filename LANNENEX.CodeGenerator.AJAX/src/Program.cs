/*
 * Starts the AJAX generator: builds it, passes it to CSerializer.Deserialize, then runs it through
 * InputCompletion with the command-line arguments.
 */
using System;
using System.Windows.Forms;

using LANNENEX.CodeGenerators;

namespace LANNENEX.CodeGenerator.AJAX
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            AJAXCodeGenerator generator = new AJAXCodeGenerator();
            // Deserialize is called on the generator before InputCompletion receives it and runs.
            CSerializer.Deserialize(generator);
            InputCompletion i = new InputCompletion(args);
            i.Generator = generator;
            i.HelpUrl = i.GetHelpUrl("cgajax");
            i.Run();

            Application.Exit();
        }
    }
}
