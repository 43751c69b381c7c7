/*
 * Collects the inputs of one code generator run in a Windows Forms dialog and writes the generated
 * files. The caller sets Generator and HelpUrl after construction, then calls Run. Each Generate
 * click copies the trimmed text boxes into ModelFile and OutputFolder and calls Generate. Generate
 * checks the inputs, stores the generator's settings, loads the model, generates code and hands
 * each page to Write. Write chooses per file whether to leave, merge or replace an existing file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using LANNENEX.Engine;

namespace LANNENEX.CodeGenerators
{
    /// <summary>
    /// The dialog that completes a generator run: the model file, the output folder and the
    /// generator's properties, then Generate writes the generated code pages as files.
    /// </summary>
    public class InputCompletion
    {
        private const string m_helpBase = "http://www.modeler.example/help/";

        /// <param name="args">The model file and the output folder, either may be missing.</param>
        public InputCompletion(string[] args)
        {
            // Arguments beyond the second are ignored. An empty array gives two empty strings,
            // which Generate then rejects.
            ModelFile = args.Length > 0 ? args[0] : string.Empty;
            OutputFolder = args.Length > 1 ? args[1] : string.Empty;
        }

        public ICodeGenerator Generator { get; set; }
        public string HelpUrl { get; set; }
        public string ModelFile { get; set; }
        public string OutputFolder { get; set; }

        /// <summary>
        /// Example: topic CFoo gives the help base followed by CFoo.html; the topic is not escaped.
        /// </summary>
        public string GetHelpUrl(string topic)
        {
            return m_helpBase + topic + ".html";
        }

        /// <summary>
        /// Saves the settings, generates the code of the model and writes each code page under
        /// the output folder. Returns what was written, or why nothing was.
        /// </summary>
        public string Generate()
        {
            // Each check returns a message for the dialog instead of throwing. Nothing is saved or
            // generated until all four checks pass.
            if (string.IsNullOrEmpty(ModelFile))
                return "Enter the model file.";
            if (!File.Exists(ModelFile))
                return "The model file " + ModelFile + " does not exist.";
            if (string.IsNullOrEmpty(OutputFolder))
                return "Enter the output folder.";
            if (!Directory.Exists(OutputFolder))
                return "The output folder " + OutputFolder + " does not exist.";

            StringBuilder report = new StringBuilder();
            try
            {
                // Settings are stored before the model is loaded, so they are kept even when
                // generation then fails.
                CSerializer.Serialize(Generator);
                CEngine engine = new CEngine();
                CGeneratedCode code = engine.GenerateCode(Generator, engine.LoadModelFromFile(ModelFile));
                foreach (KeyValuePair<CFileProperties, Dictionary<string, string>> page in code)
                    report.AppendLine(Write(page.Key, page.Value));
                // The count is of generated pages, including pages that Write left unchanged.
                report.AppendLine(code.Count + " file(s) generated.");
            }
            catch (Exception e)
            {
                // Any failure, including one while writing, ends the loop. Lines already reported
                // stay in the text, followed by the message and one level of inner message.
                report.AppendLine("Generation failed: " + e.Message + (e.InnerException != null ? " " + e.InnerException.Message : string.Empty));
            }
            return report.ToString();
        }

        private string Write(CFileProperties file, Dictionary<string, string> page)
        {
            // Backslashes in page names become the platform separator, so sub\A.php lands in a
            // subfolder on any system.
            string path = Path.Combine(OutputFolder, file.Name.Replace('\\', Path.DirectorySeparatorChar));
            string text = Generator.CodePageAsString(file, page);
            // With LEAVE an existing file is not touched. With MERGE and a Merge delegate, the old
            // text and the page are merged and that result is written. Any other case overwrites
            // with the fresh text.
            if (File.Exists(path))
            {
                if (file.OverwriteBehavior == EOverwriteBehavior.LEAVE)
                    return "Left " + path + " as it was.";
                if (file.OverwriteBehavior == EOverwriteBehavior.MERGE && file.Merge != null)
                    text = file.Merge(file, File.ReadAllText(path, file.Encoding), page);
            }
            // Creates missing folders for page names that contain subfolders.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            // Encoding.GetBytes adds no byte order mark, so the preamble is written separately,
            // and only when the file asks for it.
            byte[] preamble = file.BOM ? file.Encoding.GetPreamble() : new byte[0];
            byte[] body = file.Encoding.GetBytes(text);
            // File.Create truncates an existing file, so the new text fully replaces its content.
            using (FileStream stream = File.Create(path))
            {
                stream.Write(preamble, 0, preamble.Length);
                stream.Write(body, 0, body.Length);
            }
            return "Wrote " + path;
        }

        /// <summary>
        /// Shows the dialog until it is cancelled.
        /// </summary>
        public void Run()
        {
            Form form = new Form { Text = Generator.Description, Width = 640, Height = 560 };
            TextBox model = new TextBox { Text = ModelFile, Dock = DockStyle.Fill };
            TextBox output = new TextBox { Text = OutputFolder, Dock = DockStyle.Fill };
            // The grid edits the generator's properties object itself, so Generate serializes
            // exactly what the grid shows.
            PropertyGrid properties = new PropertyGrid { SelectedObject = Generator.GeneratorProperties, Dock = DockStyle.Fill };
            TextBox result = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Dock = DockStyle.Fill };
            Button generate = new Button { Text = "Generate" };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            Button help = new Button { Text = "Help" };
            // Runs on the UI thread, so the dialog does not respond while code is generated and
            // written.
            generate.Click += delegate
            {
                ModelFile = model.Text.Trim();
                OutputFolder = output.Text.Trim();
                result.Text = Generate();
            };
            // Help only shows the URL in the result box.
            help.Click += delegate { result.Text = "Help: " + HelpUrl; };

            // Rows in order: model file, output folder, property grid, result and buttons. The two
            // percent rows split the remaining height 65 to 35 between grid and result.
            TableLayoutPanel layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2 };
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 100));
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            layout.Controls.Add(new Label { Text = "Model file" }, 0, 0);
            layout.Controls.Add(model, 1, 0);
            layout.Controls.Add(new Label { Text = "Output folder" }, 0, 1);
            layout.Controls.Add(output, 1, 1);
            layout.Controls.Add(properties, 0, 2);
            layout.SetColumnSpan(properties, 2);
            layout.Controls.Add(result, 0, 3);
            layout.SetColumnSpan(result, 2);
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Fill, Height = 36 };
            buttons.Controls.AddRange(new Control[] { generate, cancel, help });
            layout.Controls.Add(buttons, 0, 4);
            layout.SetColumnSpan(buttons, 2);
            layout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            layout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            layout.RowStyles.Add(new RowStyle(SizeType.Percent, 65));
            layout.RowStyles.Add(new RowStyle(SizeType.Percent, 35));
            layout.RowStyles.Add(new RowStyle(SizeType.Absolute, 40));
            form.Controls.Add(layout);
            // Enter clicks Generate. Escape clicks Cancel, whose DialogResult closes the modal
            // dialog.
            form.AcceptButton = generate;
            form.CancelButton = cancel;
            form.ShowDialog();
        }
    }
}
