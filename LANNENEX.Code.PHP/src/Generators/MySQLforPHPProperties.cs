/*
 * Holds the user-editable settings of the PHP code generator, with a MySQL-specific subclass
 * adding one more flag. The System.ComponentModel attributes Description, Category and ReadOnly
 * describe each property for a property-grid style editor. CopySettings carries every flag value
 * over from another settings object, the subclass copying its own field before delegating to the
 * base.
 */
using System;
using System.ComponentModel;
using LANNENEX.Engine;

namespace LANNENEX.Code.PHP.Generators
{
    public class PHPProperties : CPropertyList
    {
        /// <summary>
        /// Web service generation and JSON support start switched on; ticket and login support
        /// start switched off, the C# default for bool.
        /// </summary>
        protected bool _generateWS = true, _supportJSON = true, _supportTicket, _userLogin;

        [Description("Version of this code generator.")]
        [Category("Misc")]
        [ReadOnly(true)]
        public string version
        {
            get
            {
                // Reads the version of the assembly that holds the runtime type, so the value
                // comes from the build and is not stored in the settings.
                return GetType().Assembly.GetName().Version.ToString();
            }
        }

        [Category("Generate")]
        [Description("When this flag is set web services will be generated for all model interfaces.")]
        public bool generateWS
        {
            get { return _generateWS; }
            set { _generateWS = value; }
        }

        [Description("When this flag is set the web services will support both SOAP and JSON.")]
        [Category("Web Service")]
        public bool supportJSON
        {
            get { return _supportJSON; }
            set { _supportJSON = value; }
        }

        [Description("When this flag generated web services will support custom ticket based authentication.")]
        [Category("Web Service")]
        public bool supportTicket
        {
            get { return _supportTicket; }
            set { _supportTicket = value; }
        }
        [Description("When this flag is set web service methods will require userid and password.")]
        [Category("Web Service")]
        public bool userLogin
        {
            get { return _userLogin; }
            set { _userLogin = value; }
        }

        public PHPProperties()
        {
        }

        public override void CopySettings(CPropertyList source)
        {
            // Requires source to be a PHPProperties; for any other type the as cast yields null
            // and the field read throws NullReferenceException.
            _generateWS = ((source as PHPProperties)._generateWS);
            _supportJSON = ((source as PHPProperties)._supportJSON);
            _supportTicket = ((source as PHPProperties)._supportTicket);
            _userLogin = ((source as PHPProperties)._userLogin);
        }
    }

    public class MySQLforPHPProperties : PHPProperties
    {
        protected bool _manualDefaults = true;

        [Category("Generate")]
        [Description("When this flag is set New operations will explicitly assign column default value")]
        public bool manualDefaults
        {
            get { return _manualDefaults; }
            set { _manualDefaults = value; }
        }

        [Category("Misc")]
        [Description("Name of this code generator.")]
        [ReadOnly(true)]
        public string name
        {
            get
            {
                return "PHP for MySQL Code Generator";
            }
        }

        public MySQLforPHPProperties()
        {
        }

        public override void CopySettings(CPropertyList source)
        {
            // Copies the subclass flag first, then base.CopySettings copies the four shared flags,
            // so source must be a MySQLforPHPProperties for both steps to succeed.
            _manualDefaults = (source as MySQLforPHPProperties)._manualDefaults;

            base.CopySettings(source);
        }
    }
}
