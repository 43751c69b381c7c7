/*
 * Holds the option set of the C# code generator and exposes it as properties whose Category,
 * Description, ReadOnly and DefaultValue attributes come from System.ComponentModel, for display
 * in a property grid. The name is fixed, and the version is read from the assembly once, when the
 * object is constructed. The six boolean flags can be edited. CopySettings moves those six flags
 * from another instance, but not the name, version or license.
 */
namespace LANNENEX.Code.csharp
{
	using System;
	using System.ComponentModel;
	using System.Drawing.Design;
	using System.Reflection;

	using LANNENEX.Engine;

	public class CCSharpProperties : CPropertyList
	{
		/// <summary>
		/// Has no setter. Its DefaultValue attribute matches this initializer, so a property grid
		/// treats the shown value as unchanged.
		/// </summary>
		private string _name = "c# code generator";
		private string _version = string.Empty;
		private bool _generateWS = true,
					 _supportJSON = true;
		private string _license;
		private bool _supportTicket = false,
					 _userLogin = false,
					 _manualDefault = false,
					 _generateWCF = false;

		public CCSharpProperties()
		{
			// GetExecutingAssembly returns the assembly that contains this class. The version
			// therefore describes the generator itself, as a major.minor.build.revision string.
			Assembly a = Assembly.GetExecutingAssembly();
			AssemblyName an = a.GetName();
			_version = an.Version.ToString();
		}

		[DefaultValue("c# code generator")]
		[Description("Name of this code generator.")]
		[ReadOnly(true)]
		public string name
		{
			get { return _name; }
		}

		[ReadOnly(true)]
		[Description("Version of c# code generator.")]
		public string version
		{
			get { return _version; }
		}

		[Category("Web services")]
		[Description("When this flag is set web services (.asmx) will be generated for all public interfaces.")]
		public bool generateWS
		{
			get { return _generateWS; }
			set { _generateWS = value; }
		}

		[Category("Web services")]
		[Description("When this flag is set web services will support JSON (scripting).")]
		public bool supportJSON
		{
			get { return _supportJSON; }
			set { _supportJSON = value; }
		}

		[Category("Web services")]
		[Description("When this flag generated web services will support custom ticket based authentication.")]
		public bool supportTicket
		{
			get { return _supportTicket; }
			set { _supportTicket = value; }
		}

		[Category("Web services")]
		[Description("When this flag is set web service methods will require userid and password.")]
		public bool userLogin
		{
			get { return _userLogin; }
			set { _userLogin = value; }
		}

		[Category("SQL")]
		[Description(
			"If this is set then the generated INSERT statements will contain expressions to insert default values, rather than leaving it to the database engine to fill in using default constraints defined on the table.")]
		public bool manualDefaults
		{
			get { return _manualDefault; }
			set { _manualDefault = value; }
		}

		[Category("WCF service")]
		[Description("When this flag is set Windows Communication Foundation services are generated for public interfaces.")]
		public bool generateWCF
		{
			get { return _generateWCF; }
			set { _generateWCF = value; }
		}

		/// <summary>
		/// Only stores the string. Nothing in this class reads _license.
		/// </summary>
		public override void UseLicense(string license)
		{
			_license = license;
		}

		/// <summary>
		/// The source must be a CCSharpProperties. For any other type the `as` cast yields null,
		/// and the first field access throws NullReferenceException.
		/// </summary>
		public override void CopySettings(CPropertyList source)
		{
			_generateWCF = (source as CCSharpProperties)._generateWCF;
			_generateWS = (source as CCSharpProperties)._generateWS;
			_manualDefault = (source as CCSharpProperties)._manualDefault;
			_supportJSON = (source as CCSharpProperties)._supportJSON;
			_supportTicket = (source as CCSharpProperties)._supportTicket;
			_userLogin = (source as CCSharpProperties)._userLogin;
		}
	}
}
