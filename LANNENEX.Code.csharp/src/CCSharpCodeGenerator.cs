using System;
using System.Collections.Generic;
using LANNENEX.Engine;
using LANNENEX.Interface;

namespace LANNENEX.Code.csharp
{
	/// <summary>
	/// CCSharpCodeGenerator - this code generator provides the core link between a compiled
	/// evolution model and the LANNENEX model. It provides the base top-level framework for generation
	/// of C#.
	/// </summary>
	public class CCSharpCodeGenerator : ICodeGenerator
	{
		/// <summary>
		/// These properties are cast to CCSharpProperties by CCSharp.GeneratorProperties, so any
		/// object assigned here must be of that type.
		/// </summary>
		private CCSharpProperties m_properties = new CCSharpProperties();
		private CGeneratedCode m_codePages = new CGeneratedCode();
		private string m_license = string.Empty;

		public LANNENEX.Engine.ELicenseMode LicenseMode
		{
			get { return ELicenseMode.Required; }
		}

		public string License
		{
			get { return m_license; }
			set
			{
				m_license = value;
				// The license is pushed into the current properties on every change and again
				// whenever the properties are replaced, so either order of setting works.
				GeneratorProperties.UseLicense(m_license);
			}
		}

		public LANNENEX.Engine.ETypeOfCodeGenerator Type
		{
			get { return ETypeOfCodeGenerator.APPLICATION; }
		}

		public string Description
		{
			get { return "csharp (c#) for odbc code generator"; }
		}

		public LANNENEX.Engine.CPropertyList GeneratorProperties
		{
			get { return m_properties; }
			set
			{
				// A value that is not a CCSharpProperties becomes null here and the next line
				// throws a NullReferenceException.
				m_properties = value as CCSharpProperties;
				m_properties.UseLicense(m_license);
			}
		}

		public LANNENEX.Engine.CGeneratedCode GeneratedCode
		{
			get { return m_codePages; }
		}

		public string CodePageAsString(LANNENEX.Engine.CFileProperties file, Dictionary<string, string> dictionary)
		{
			string result = string.Empty;

			foreach (KeyValuePair<string, string> pair in dictionary)
			{
				// Pages are joined with CRLF between them, in the order the dictionary yields
				// them, with no trailing newline.
				result += (!string.IsNullOrEmpty(result) ? "\r\n" : "") + pair.Value;
			}
			return result;
		}

		public void Start(LANNENEX.Engine.CModel modelBeforeSnapshot)
		{
			// Clearing in Start keeps pages from an earlier run out of this one.
			m_codePages.Clear();
		}

		/// <summary>
		/// Changes are ignored one by one; all output comes from the final model in End.
		/// </summary>
		public void Generate(LANNENEX.Engine.CModel modelBeforeChange, LANNENEX.Engine.CEvolution change)
		{
		}

		public void End(LANNENEX.Engine.CModel modelAfterSnapshot)
		{
			// Data classes are always written for every interface; web service and WCF files are
			// optional and cover only the non-private interfaces.
			GeneratePersistantInterfaces(modelAfterSnapshot);

			if (m_properties.generateWS)
			{
				GenerateWebserviceInterfaces(modelAfterSnapshot);
			}

			if (m_properties.generateWCF)
			{
				GenerateWCFServiceInterfaces(modelAfterSnapshot);
			}
		}


		/// <summary>
		/// GeneratePersistantInterfaces - generates the class code that represents the LANNENEX APIs
		/// The idea is that this class will be integrated into the developer's application to provide
		/// in-process-API style communications with the LANNENEX-based database
		/// </summary>
		/// <param name="model">the object model to generate the code for</param>
		private void GeneratePersistantInterfaces(CModel model)
		{
			foreach (CInterface publishInterface in model.Publish.Interfaces)
			{
				CCSharpDB db = new CCSharpDB(new CIFInterface(model, publishInterface), this);

				CFileProperties file = new CFileProperties(db.GetFileName());
				file.Type = ETypeOfCode.APPLICATIONSOURCE;
				// Each file gets its own dictionary, keyed by the kind of content it holds.
				m_codePages.Add(file, new Dictionary<string, string>());
				m_codePages[file].Add("cs", db.GenerateCode());
			}
		}

		/// <summary>
		/// GenerateWebserviceInterfaces - generates the asmx file and its code file that represent
		/// the public LANNENEX APIs as a webservice.
		/// </summary>
		/// <param name="model">the object model to generate the code for</param>
		private void GenerateWebserviceInterfaces(CModel model)
		{
			foreach (CInterface publishInterface in model.Publish.Interfaces)
			{
				if (publishInterface.IsPrivate == false)
				{
					CCSharpWS ws = new CCSharpWS(new CIFInterface(model, publishInterface), this);
					ws.TicketLogin = m_properties.supportTicket;
					ws.UserSuppliedLogin = m_properties.userLogin;
					ws.SupportJSON = m_properties.supportJSON;

					CFileProperties file = new CFileProperties(ws.GetAsmxFileName());
					file.Type = ETypeOfCode.APPLICATIONSOURCE;
					m_codePages.Add(file, new Dictionary<string, string>());
					m_codePages[file].Add("asmx", ws.GenerateAsmxCode());

					CFileProperties file2 = new CFileProperties(ws.GetFileName());
					file2.Type = ETypeOfCode.APPLICATIONSOURCE;
					// Parent ties the code-behind file to its asmx page so they are grouped
					// together.
					file2.Parent = ws.GetAsmxFileName();
					m_codePages.Add(file2, new Dictionary<string, string>());
					m_codePages[file2].Add("cs", ws.GenerateCode());
				}
			}
		}

		/// <summary>
		/// GenerateWCFServiceInterfaces - generates the .svc file that represents the LANNENEX APIs
		/// </summary>
		/// <param name="model">the object model to generate the code for</param>
		private void GenerateWCFServiceInterfaces(CModel model)
		{
			foreach (CInterface publishInterface in model.Publish.Interfaces)
			{
				if (publishInterface.IsPrivate == false)
				{
					CCSharpWCF ws = new CCSharpWCF(new CIFInterface(model, publishInterface), this);

					CFileProperties file = new CFileProperties(ws.GetSvcFileName());
					file.Type = ETypeOfCode.APPLICATIONSOURCE;
					m_codePages.Add(file, new Dictionary<string, string>());
					// The svc page is stored under the "asmx" key; CodePageAsString ignores keys,
					// so the output is not affected.
					m_codePages[file].Add("asmx", ws.GenerateSvcCode());

					CFileProperties file2 = new CFileProperties(ws.GetFileName());
					file2.Type = ETypeOfCode.APPLICATIONSOURCE;
					file2.Parent = ws.GetSvcFileName();
					m_codePages.Add(file2, new Dictionary<string, string>());
					m_codePages[file2].Add("cs", ws.GenerateCode());
				}
			}
		}
	}
}
