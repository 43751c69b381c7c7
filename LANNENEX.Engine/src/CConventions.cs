/*
 * Keeps a list of conventions and the name of the default one, and reads and writes them as a
 * lannenex:conventions element.
 */
using System.Xml;
using System.Collections.Generic;

namespace LANNENEX.Engine
{
	public class CConventions : CModelElement
	{
		public List<CConvention> List
		{
			get => m_conventions;
            set => m_conventions = value;
        }

		/// <summary>
		/// The name of the default convention. It stays null until it is set or read from a
		/// lannenex:defaultNaming element.
		/// </summary>
		string m_defaultConvention;

		public string Default
		{
			get => m_defaultConvention;
            set => m_defaultConvention = value;
        }

		private System.Collections.Generic.List<CConvention> m_conventions = new List<CConvention>();

		public override void FromXML(CXmlReader reader, XmlNode node)
		{
			// Any child element other than lannenex:defaultNaming is read as a convention, so a
			// different element makes CConvention.FromXML throw.
			if (node.NodeType == XmlNodeType.Element && node.Name == "lannenex:conventions")
				foreach (XmlNode n in node.ChildNodes)
					if (n.NodeType == XmlNodeType.Element && n.Name == "lannenex:defaultNaming")
						m_defaultConvention = n.InnerText;
					else
					{
						// Each convention is appended, so loading into a non-empty instance keeps
						// the earlier entries.
						CConvention c = new CConvention();
						c.FromXML(reader, n);
						m_conventions.Add(c);
					}
		}

		public override void ToXML(CXmlWriter writer)
		{
			writer.WriteStartElement("lannenex", "conventions", "http://www.selvoro/ns/lannenex/");
			// Null or empty is not written, so a file read back leaves Default unset.
			if (!string.IsNullOrEmpty(Default))
				writer.WriteElementString("lannenex:defaultNaming", Default);
			foreach (CConvention c in List)
				c.ToXML(writer);
		}

        #region Navigation methods

        public override CModelElement GetParent(CModel model)
		{
			throw new System.NotImplementedException();
		}

		#endregion

		public CConventions()
			: base()
		{
		}

		/// <summary>
		/// The array's convention objects themselves are added to the list, not copies of them.
		/// </summary>
		public CConventions(CConvention[] conventions)
			: this()
		{
			m_conventions.AddRange(conventions);
		}
	}

}
