/*
 * Model-level metadata: name, prefix, GUID, optional about text, engine version, integer size,
 * vendor and optional base, read from and written to lannenex XML and rendered into an HTML
 * document. Setters mark the element dirty, FromXML and ToXML clear the flag, and IsDirty also
 * consults the vendor and base. Writing fills a missing GUID through SetDefaults. Every write
 * stamps the running assembly's version as the engine version, replacing the value that was read.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Security.Principal;
using System.Xml;

namespace LANNENEX.Engine
{
	//*****************************************************************************
	public class CModelInfo : CModelElement
	{
		private string m_name = string.Empty;
		private string m_prefix = string.Empty;
		private string m_guid = string.Empty;
		private string m_about = null;
		/// <summary>
		/// Null until read from XML or filled from the executing assembly's version.
		/// </summary>
		private string m_engineVersion = null;
		private int m_integerSize = 64;
		/// <summary>
		/// Created up front so FromXML can read into it and ToXML can write it without a null
		/// check.
		/// </summary>
		private CVendor m_vendor = new CVendor();
		private CModelBase m_base = null;

		//*********************************************************************
		//	Name
		public string Name
		{
			get { return m_name; }
			set { m_name = value; Dirty = true; }
		}

		public string Prefix
		{
			get { return m_prefix; }
			set { m_prefix = value; Dirty = true; }
		}

		public string Guid
		{
			get { return m_guid; }
			set { m_guid = value; Dirty = true; }
		}

		public string About
		{
			get { return m_about; }
			set { m_about = value; Dirty = true; }
		}

		public string EngineVersion
		{
			get { return m_engineVersion; }
		}

		public int IntegerSize
		{
			get { return m_integerSize; }
			set { m_integerSize = value; }
		}

		public CVendor Vendor
		{
			get { return m_vendor; }
			set { m_vendor = value; Dirty = true; }
		}

		public CModelBase Base
		{
			get { return m_base; }
			set { m_base = value; Dirty = true; }
		}

		//*********************************************************************
		//	FromXML
		public override void FromXML(CXmlReader reader, XmlNode node)
		{
			// Only element children are processed; text, comment and whitespace nodes are skipped.
			foreach (XmlNode cn in node.ChildNodes)
				if (cn.NodeType == XmlNodeType.Element)
				{
					switch (cn.Name)
					{
						case "lannenex:name":
							// A second name element throws because Name is already non-empty;
							// prefix and guid use the same check.
							if (Name != string.Empty)
								throw new CModelException(GetType().Name + ": multiple occurances of " + cn.Name + " in " + node.Name + "!");
							Name = cn.InnerText;
							break;


						case "lannenex:prefix":
							if (Prefix != string.Empty)
								throw new CModelException(GetType().Name + ": multiple occurances of " + cn.Name + " in " + node.Name + "!");
							Prefix = cn.InnerText;
							break;

						case "lannenex:guid":
							if (Guid != string.Empty)
								throw new CModelException(GetType().Name + ": multiple occurances of " + cn.Name + " in " + node.Name + "!");
							Guid = cn.InnerText;
							break;

						case "lannenex:about":
							// About and engine version have no duplicate check, so a later element
							// overwrites an earlier one.
							About = cn.InnerText;
							break;

						case "lannenex:engineVersion":
							m_engineVersion = cn.InnerText;
							break;

						case "lannenex:integerSize":
							m_integerSize = IntInnerText(cn);
							break;

						case "lannenex:vendor":
							// Repeated vendor elements are all read into the same vendor object.
							Vendor.FromXML(reader, cn);
							break;

						case "lannenex:base":
							if (Base != null)
								throw new CModelException(GetType().Name + ": multiple occurances of " + cn.Name + " in " + node.Name + "!");
							// Base is allocated only here, and a second base element throws
							// through the check above.
							Base = new CModelBase();
							Base.FromXML(reader, cn);
							break;

						default:
							// Any unrecognised element aborts loading with CModelException.
							throw new CModelException(GetType().Name + ": unknown element " + cn.Name + " in " + node.Name + "!");
					}
				}	// Kind switch statement

			// Files without an engineVersion element get the version of the assembly running this
			// code.
			if (EngineVersion == null || EngineVersion == string.Empty)
				SetEngineVersion();

			// Reset last because the setters above set Dirty, so a freshly loaded element counts
			// as unchanged.
			Dirty = false;
		}

		private void SetEngineVersion()
		{
			m_engineVersion = GetEngineVersion();
		}

		public string GetEngineVersion()
		{
			return Assembly.GetExecutingAssembly().GetName().Version.ToString();
		}

		//*********************************************************************
		//	Write all
		public override void ToXML(CXmlWriter writer)
		{
			// An empty GUID triggers SetDefaults, which also fills an empty vendor name; when a
			// GUID is present the vendor name is left as it is.
			if (Guid == string.Empty)
				SetDefaults();

			writer.WriteStartElement("lannenex:modelInfo");

			writer.WriteElementString("lannenex:name", Name);
			writer.WriteElementString("lannenex:prefix", Prefix);
			writer.WriteElementString("lannenex:guid", Guid);

			if (About != null)
				writer.WriteElementString("lannenex:about", About);

			// Refreshed on every write, so the saved file records the engine that wrote it rather
			// than the version that was read.
			SetEngineVersion();
			writer.WriteElementString("lannenex:engineVersion", m_engineVersion);
			writer.WriteElementString("lannenex:integerSize", m_integerSize.ToString());

			m_vendor.ToXML(writer);

			if (Base != null)
				Base.ToXML(writer);

			writer.WriteEndElement();

			// Clears this element's own flag only; vendor and base keep their own.
			Dirty = false;
		}

		//*********************************************************************
		public override void ToDocument(CHtmlWriter writer)
		{
			Dictionary<string, string> modelInfoTable = new Dictionary<string, string>();

			// Null values are shown as empty strings so the table always has these three rows.
			modelInfoTable.Add("Name", Name == null ? string.Empty : Name);
			modelInfoTable.Add("Prefix", Prefix == null ? string.Empty : Prefix);
			modelInfoTable.Add("GUID", Guid == null ? string.Empty : Guid);

			if (About != null)
				modelInfoTable.Add("About:", About == null ? string.Empty : About);

			modelInfoTable.Add("Engine", m_engineVersion == null ? string.Empty : m_engineVersion);

			// Integer size is listed only when it differs from 64; for 32 the row reads
			// "Compatibility:" with "integer size 32 bit.".
			if (m_integerSize != 64)
				modelInfoTable.Add("Compatibility:", "integer size " + m_integerSize.ToString() + " bit.");

			writer.WriteLine("<div class=\"modelInfo\">");
			writer.WriteKeyValueTable(null, modelInfoTable);
			writer.WriteLine("</div>");

			Vendor.ToDocument(writer);

			if (Base != null)
				Base.ToDocument(writer);
		}

		//*********************************************************************
		//	SetDefaults
		//	Fills in GUID and vendor name, if they're empty
		public void SetDefaults()
		{
			// Any exception, for instance when no Windows identity can be obtained, is swallowed;
			// a GUID set before the failure is kept and the vendor name may stay empty.
			try
			{
				if (Guid == string.Empty)
					Guid = System.Guid.NewGuid().ToString();

				if (Vendor.Name == string.Empty)
					Vendor.Name = WindowsIdentity.GetCurrent().Name;
			}
			catch (Exception)
			{
				// Never mind
			}
		}

		//*********************************************************************
		//	IsDirty
		public override bool IsDirty()
		{
			// && binds tighter than ||, so Base.IsDirty() is called only when Base is non-null.
			return (Dirty || Vendor.IsDirty() || Base != null && Base.IsDirty());
		}

		//*********************************************************************
		//	GetParent
		public override CModelElement GetParent(CModel model)
		{
			// The model is cached as parent only when this object is that model's ModelInfo;
			// otherwise the stored value, possibly null, is returned unchanged.
			if (m_parent == null && model.ModelInfo == this)
			{
				m_parent = model;
				return m_parent;
			}

			return m_parent;
		}

	};	// CModelInfo	//*****************************************************************************

}
