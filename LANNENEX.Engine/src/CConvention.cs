/*
 * Holds one named set of conventions (styles, database naming, method naming and custom data type
 * aliases) and loads, saves and renders it. Every setter sets Dirty, and IsDirty also asks the
 * nested parts and each custom type. FromXML and ToXML clear the flag once the object and its XML
 * agree. Equality combines a case-insensitive name comparison with HasSameContent, which asks each
 * nested part and then EqualDataTypes. The static helpers work on a whole CConventions list:
 * saving writes a temporary file with an inline doctype and then copies it over the target, and
 * loading parses the file and hands its root element to CConventions.FromXML.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;

namespace LANNENEX.Engine
{
	/// <summary>
	/// A naming convention
	/// </summary>
	public class CConvention : CModelElement
    {
        #region Members

        /// <summary>
        /// IsDefault compares against a freshly built instance, so this initial name, together with
        /// freshly constructed parts and an empty type list, defines what counts as the default
        /// convention.
        /// </summary>
        private string m_name = "Default name convention";
		private CStyleConventions m_colors = new CStyleConventions();
		private CDBNamingConventions m_dbNaming = new CDBNamingConventions();
		private CMethodNamingConventions m_methodNaming = new CMethodNamingConventions();
		private System.Collections.Generic.List<CCustomDataType> m_customTypes = new System.Collections.Generic.List<CCustomDataType>();

		#endregion Members

		#region Properties

		public string Name
		{
			get { return m_name; }
			set { m_name = value; Dirty = true; }
		}

		public CStyleConventions Style
		{
			get { return m_colors; }
			set { m_colors = value; Dirty = true; }
		}

		public CDBNamingConventions DbNaming
		{
			get { return m_dbNaming; }
			set { m_dbNaming = value; Dirty = true; }
		}

		public CMethodNamingConventions MethodNaming
		{
			get { return m_methodNaming; }
			set { m_methodNaming = value; Dirty = true; }
		}

		public System.Collections.Generic.List<CCustomDataType> CustomDataTypes
		{
			get { return m_customTypes; }
			set { m_customTypes = value; Dirty = true; }
		}

		#endregion Properties

		#region Miscellaneous
		public override string ToString()
		{
			return Name;
		}

		/// <summary>
		/// A new convention is built on every call. A convention that has only been renamed is
		/// therefore no longer default, because the name comparison fails.
		/// </summary>
		public bool IsDefault()
		{
			return IsEqual(new CConvention());
		}

		/// <summary>
		/// Checks if two naming conventions are the same.
		/// </summary>
		/// <param name="naming"></param>
		/// <returns></returns>
		public bool IsEqual(CConvention naming)
		{
			return
				string.Compare(Name, naming.Name, true) == 0
				&& HasSameContent(naming)
			;
		}

		/// <summary>
		/// Checks if this convention has been the same as another convention at some point in the past.
		/// </summary>
		/// <param name="naming"></param>
		/// <returns></returns>
		public bool HasBeenChanged(CConvention naming)
		{
			// True when the names match, ignoring case, and the content differs. For example, two
			// conventions named "Std" and "std" whose DbNaming differs give true, while two
			// different names give false whatever the content.
			return
				string.Compare(Name, naming.Name, true) == 0
				&& !HasSameContent(naming)
			;
		}

		public bool HasSameContent(CConvention naming)
		{
			return
				Style.IsEqual(naming.Style)
				&& DbNaming.IsEqual(naming.DbNaming)
				&& MethodNaming.IsEqual(naming.MethodNaming)
				&& EqualDataTypes(naming.CustomDataTypes)
			;
		}

		protected bool EqualDataTypes(System.Collections.Generic.List<CCustomDataType> customTypes)
		{
			// Every type in the other list must have a match here on alias, data type and size,
			// and then the counts must agree. For example, other [A:int, B:string[10]] against
			// this [A:int, B:string[10]] finds both, and 2 == 2 gives true.
			foreach (CCustomDataType cdt in customTypes)
				if (CustomDataTypes.Find((CCustomDataType p) =>
				{
					// A null DataSize is compared as 0, so a type with no size matches one whose
					// size is 0.
					return
						p.DataTypeAlias == cdt.DataTypeAlias
						&& p.DataType == cdt.DataType
						&& (p.DataSize ?? 0) == (cdt.DataSize ?? 0);
				}) == null)
					return false;

			return customTypes.Count == CustomDataTypes.Count;
		}

		public override void FromXML(CXmlReader reader, XmlNode node)
		{
			// Only a lannenex:naming element is accepted, and anything else throws before any
			// field is touched.
			if (node.Name.CompareTo("lannenex:naming") != 0 || node.NodeType != XmlNodeType.Element)
				throw new CModelException(GetType().Name + ": node of wrong type: " + node.NodeType.ToString() + " " + node.Name);

			// Children are matched by name, so their order in the XML does not matter. Non-element
			// nodes are skipped, and unknown elements go to reader.Raise instead of stopping the
			// load.
			foreach (XmlNode child in node.ChildNodes)
			{
				if (child.NodeType == XmlNodeType.Element)
				{
					switch (child.Name)
					{
						case "lannenex:convention":
							m_name = child.InnerText;
							break;

						case "lannenex:styles":
							m_colors.FromXML(reader, child);
							break;

						case "lannenex:dbNaming":
							m_dbNaming.FromXML(reader, child);
							break;

						case "lannenex:srcNaming":
							m_methodNaming.FromXML(reader, child);
							break;

						// Each custom type element is appended to the current list.
						case "lannenex:customDataType":
							CCustomDataType customDataType = new CCustomDataType();
							customDataType.FromXML(reader, child);
							CustomDataTypes.Add(customDataType);
							break;

						default:
							reader.Raise(GetType().Name + ": unknown element " + child.Name + " in " + node.Name + "!");
							break;
					}
				}
			}

			// The flag is cleared after loading because the object now mirrors the XML.
			Dirty = false;
		}

		public override void ToXML(CXmlWriter writer)
		{
			// Always written, so a conventions list keeps a default entry too; a model leaves out a
			// default naming itself.
			writer.WriteStartElement("lannenex:naming");
			writer.WriteElementString("lannenex:convention", Name);

			// These are written in the element names that FromXML switches on, so a saved
			// convention reads back into the same parts.
			Style.ToXML(writer);
			DbNaming.ToXML(writer);
			MethodNaming.ToXML(writer);

			foreach (CCustomDataType cdt in CustomDataTypes)
				cdt.ToXML(writer);

			writer.WriteEndElement(); // lannenex::naming
			Dirty = false;
		}

		/// <summary>
		/// writer.Parent points at this convention while the nested parts render and is put back
		/// afterwards, so the caller's context is unchanged.
		/// </summary>
		public override void ToDocument(CHtmlWriter writer)
		{
			CModelElement was = writer.Parent;
			writer.Parent = this;

			writer.WriteLine("<div class=\"namingConvention\">");
			writer.WriteLine("<div class=\"namingConventionDescription\">Uses convention <span class=\"namingConventionName\">" + writer.Encode(Name) + "</span></div>");

			Style.ToDocument(writer);
			DbNaming.ToDocument(writer);
			MethodNaming.ToDocument(writer);

			if (CustomDataTypes.Count > 0)
			{
				// Keyed by alias, and Dictionary.Add throws ArgumentException on a repeated key,
				// so two custom types sharing an alias make rendering throw.
				System.Collections.Generic.Dictionary<string, string> dataTypes = new System.Collections.Generic.Dictionary<string, string>();
				foreach (CCustomDataType cdt in CustomDataTypes)
					dataTypes.Add(
						cdt.DataTypeAlias,
						StringEDataType(cdt.DataType) + (cdt.DataSize != null ? "[" + cdt.DataSize.Value.ToString() + "]" : "")
					);
				writer.WriteKeyValueTable("<div class=\"namingConventionsLabel\">Custom data types</div>", dataTypes);
			}

			writer.WriteLine("</div>");

			writer.Parent = was;
		}
		#endregion

		#region Dirty code
		public override bool IsDirty()
		{
			// Dirty if this object's own flag is set, or any nested part reports dirty, or at
			// least one custom type does.
			return Dirty || Style.IsDirty() || DbNaming.IsDirty() || MethodNaming.IsDirty()
				|| CustomDataTypes.Find((CCustomDataType cdt) => { return cdt.IsDirty(); }) != null;
		}

		#endregion

		#region Navigation methods

		/// <summary>
		/// The parent is resolved once and cached in m_parent. It resolves only when this instance
		/// is the model's own Naming, and any other instance throws.
		/// </summary>
		public override CModelElement GetParent(CModel model)
		{
			if (m_parent == null)
			{
				if (model.Naming == this)
				{
					m_parent = model;
					return m_parent;
				}
				else
					throw new System.NotImplementedException();
			}
			return m_parent;
		}

		#endregion

		#region Constructors
		public CConvention()
			: base()
		{
		}

		/// <summary>
		/// Makes a deep copy: each part goes through its own copy constructor and each custom type
		/// is copied into a new list.
		/// </summary>
		public CConvention(CConvention copyFrom)
			: base()
		{
			Name = copyFrom.Name;
			Style = new CStyleConventions(copyFrom.Style);
			DbNaming = new CDBNamingConventions(copyFrom.DbNaming);
			MethodNaming = new CMethodNamingConventions(copyFrom.MethodNaming);

			CustomDataTypes = new System.Collections.Generic.List<CCustomDataType>();
			foreach (CCustomDataType cdt in copyFrom.CustomDataTypes)
				CustomDataTypes.Add(new CCustomDataType(cdt));

			// Set last, because every setter above sets Dirty to true.
			Dirty = copyFrom.Dirty;
		}

		/// <summary>
		/// The target is overwritten only by File.Copy, after the whole document has been written
		/// and closed in the temporary file.
		/// </summary>
		public static void SaveConventionsToFile(string conventionsXmlFileName, CConventions conventions)
		{
			string tempFile = System.IO.Path.GetTempFileName();

			CXmlWriter writer = new CXmlWriter(tempFile, UTF8Encoding.UTF8);
			writer.Formatting = System.Xml.Formatting.Indented;
			writer.WriteStartDocument();
			// The conventions DTD is embedded as the internal subset of the doctype.
			writer.WriteDocType("lannenex:conventions", null, null, CDTD.ConventionsDTD(true));
			conventions.ToXML(writer);
			writer.WriteEndDocument();
			writer.Flush();
			writer.Close();

			File.Copy(tempFile, conventionsXmlFileName, true);
			File.Delete(tempFile);
		}

		public static CConventions LoadConventionsFromFile(string conventionsXmlFileName)
		{
			CConventions conventions = new CConventions();
			XmlDocument doc = new System.Xml.XmlDocument();
			// With no resolver, loading does not fetch external resources such as DTDs or
			// entities.
			doc.XmlResolver = null;
			doc.Load(conventionsXmlFileName);

			conventions.FromXML(new CXmlReader(), doc.DocumentElement);
			return conventions;
		}

		/// <summary>
		/// A default convention whose database naming is replaced by the import defaults, while
		/// every other part keeps its default values.
		/// </summary>
		public static CConvention DefaultImportConventions()
		{
			CConvention result = new CConvention();
			CDBNamingConventions.AssignDefaultImportConventions(result.DbNaming);
			return result;
		}
		#endregion Constructors
	}
}
