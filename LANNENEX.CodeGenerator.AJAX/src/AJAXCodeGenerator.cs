/*
 * Plugs a jQuery JavaScript generator into the LANNENEX engine as an application-type code
 * generator. Start and the per-change Generate produce nothing; all output is built in End. End
 * sorts every published interface's methods by name and hands the model, with the settings held in
 * AJAXGeneratorProperties, to Generator.Generate. It then stores each returned script as a UTF-8
 * file with a BOM that overwrites any existing file. AJAXGeneratorProperties carries the four user
 * settings plus a read-only name and version shown alongside them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Text;
using LANNENEX.CodeGenerator.AJAX.JQuery;
using LANNENEX.Engine;

namespace LANNENEX.CodeGenerator.AJAX
{
    public class AJAXCodeGenerator : ICodeGenerator
    {
        private string _description = "Generates JavaScript source code, that uses jQuery, for accessing your JSON enabled web services.";
        private CGeneratedCode _generatedCode = new CGeneratedCode();
        private AJAXGeneratorProperties _propertyList = new AJAXGeneratorProperties();
        private ETypeOfCodeGenerator _type = ETypeOfCodeGenerator.APPLICATION;

        public AJAXCodeGenerator()
        {
        }

        /// <summary>
        /// No license is involved, so License always reads as empty and its setter discards
        /// whatever is written.
        /// </summary>
        public ELicenseMode LicenseMode
        {
            get { return ELicenseMode.NotApplicable; }
        }

        public string License
        {
            get { return String.Empty; }
            set { }
        }

        public string Description
        {
            get { return _description; }
        }

        public CGeneratedCode GeneratedCode
        {
            get { return _generatedCode; }
        }

        public CPropertyList GeneratorProperties
        {
            get { return _propertyList; }
            set { _propertyList = value as AJAXGeneratorProperties; }
        }

        public ETypeOfCodeGenerator Type
        {
            get { return _type; }
        }

        /// <summary>
        /// Joins the values of the section dictionary with CRLF in enumeration order, ignoring the
        /// keys. End stores a single "javascript" entry per file, so the result is that script
        /// unchanged; values "a" then "b" would give "a\r\nb". A separator is only added once
        /// result is non-empty, so empty leading values add no blank lines.
        /// </summary>
        public string CodePageAsString(CFileProperties file, Dictionary<string, string> dictionary)
        {
            string result = String.Empty;
            foreach (KeyValuePair<string, string> kvp in dictionary)
            {
                result += (String.IsNullOrEmpty(result) ? "" : "\r\n") + kvp.Value;
            }
            return result;
        }

        public void End(CModel modelAfterSnapshot)
        {
            // Sorting before generation fixes the order of the emitted functions and of the
            // function index to a culture-sensitive name order. It reorders the method lists
            // inside the model passed in.
            foreach (CInterface iface in modelAfterSnapshot.Publish.Interfaces)
            {
                iface.Methods.Sort(
                    delegate(CMethod left, CMethod right)
                    {
                        return String.Compare(left.Name, right.Name);
                    }
                );
            }

            // Cleared first so a repeated End replaces the earlier output instead of adding to it.
            _generatedCode.Clear();
            // Each key is the .js file name built in Generator and each value a whole script, one
            // per non-private interface that yields at least one function.
            foreach (var file in Generator.Generate(modelAfterSnapshot, _propertyList.GenerateSampleCode, _propertyList.TagetEnv, _propertyList.SupportTicket, _propertyList.UserLogin))
            {
                var file_properties = new CFileProperties(file.Key);
                file_properties.BOM = true;
                file_properties.Encoding = System.Text.Encoding.UTF8;
                file_properties.OverwriteBehavior = EOverwriteBehavior.OVERWRITE;
                file_properties.Type = ETypeOfCode.APPLICATIONSOURCE;

                // A single section keyed "javascript"; CodePageAsString turns it back into the
                // file text.
                var content = new Dictionary<string, string>();
                content.Add("javascript", file.Value);

                _generatedCode.Add(file_properties, content); 
            }
        }

        public void Generate(CModel modelBeforeChange, CEvolution change)
        {
            /* don't generate incrementally */
        }

        /// <summary>
        /// Needs no setup, since End works from its snapshot alone.
        /// </summary>
        public void Start(CModel modelBeforeSnapshot)
        {
        }
    }

    /// <summary>
    /// End reads GenerateSampleCode, TagetEnv, SupportTicket and UserLogin and passes them on as
    /// the help-sample switch, the .NET or PHP target, and the ticket and userid/password options.
    /// The DisplayName, Category and Description attributes label the settings for display.
    /// </summary>
    public class AJAXGeneratorProperties : CPropertyList
    {
        /// <summary>
        /// Defaults are a .NET target, samples on and both authentication options off.
        /// </summary>
        private eTargetEnvironment _environment = eTargetEnvironment.dotNET;
        private bool _generateSampleCode = true;
        private bool _supportTicket = false;
        private bool _userLogin = false;

        [Description("The name of the code generator")]
        [DisplayName("name")]
        public string Name
        {
            get { return "AJAX code generator"; }
        }

        [Description("The version of the code generator")]
        [DisplayName("version")]
        public string Version
        {
            // Read from the executing assembly, so it reports the version of the assembly this
            // code is built into.
            get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
        }

        [DisplayName("wsEnvironment")]
        [Category("Output"), Description("Specify whether the web service accessed by the generated AJAX code runs under .NET or PHP.")]
        public eTargetEnvironment TagetEnv
        {
            get { return this._environment; }
            set { this._environment = value; }
        }

        [Description("Generate sample code illustrating how the generated functions can be called.")]
        [Category("Output")]
        [DisplayName("generateSample")]
        public bool GenerateSampleCode
        {
            get { return this._generateSampleCode; }
            set { this._generateSampleCode = value; }
        }

        [Description("If this flag is set, code is generated for passing a ticket to the web service methods for authentication.")]
        [DisplayName("supportTicket")]
        [Category("Web Service Access")]
        public bool SupportTicket
        {
            get { return this._supportTicket; }
            set { this._supportTicket = value; }
        }

        [DisplayName("userLogin")]
        [Category("Web Service Access"), Description("If this flag is set, code is generated for passing a userid and password to the web service methods for authentication.")]
        public bool UserLogin
        {
            get { return this._userLogin; }
            set { this._userLogin = value; }
        }

        /// <summary>
        /// Copies all four settings fields from source, which must be an AJAXGeneratorProperties.
        /// Name and Version are computed on demand, so they need no copying.
        /// </summary>
        public override void CopySettings(CPropertyList source)
        {
            _environment = (source as AJAXGeneratorProperties)._environment;
            _generateSampleCode = (source as AJAXGeneratorProperties)._generateSampleCode;
            _supportTicket = (source as AJAXGeneratorProperties)._supportTicket;
            _userLogin = (source as AJAXGeneratorProperties)._userLogin;
        }
    }
}
