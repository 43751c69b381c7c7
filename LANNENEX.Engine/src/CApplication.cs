/*
 * Holds one application entry as three strings: a required name, plus an optional time stamp and
 * an optional ajax value. It reads and writes them as a lannenex:application XML element. Every
 * setter marks the element dirty, and both FromXML and ToXML reset it to clean.
 */
namespace LANNENEX.Engine
{
	using System;
	using System.Xml;

	public class CApplication : CModelElement
	{
		/// <summary>
		/// Both stay null until set, so FromXML treats a non-null value as a second occurrence of
		/// that element.
		/// </summary>
		string
			m_timeStamp,
			m_ajax;

		public CApplication(string name)
		{
			m_name = name;
		}
		public CApplication()
		{
		}
		public string Name
		{
			get { return m_name; }
			set { m_name = value; Dirty = true; }
		}
		public string TimeStamp
		{
			get { return m_timeStamp; }
			set { m_timeStamp = value; Dirty = true; }
		}
		public string Ajax
		{
			get { return m_ajax; }
			set { m_ajax = value; Dirty = true; }
		}
		override
		public void FromXML(CXmlReader reader, XmlNode node)
		{
			if (node.Name.CompareTo("lannenex:application") != 0 || node.NodeType != XmlNodeType.Element)
				throw new CModelException(GetType().Name + ": node of wrong type: " + node.NodeType.ToString() + " " + node.Name);

			foreach (XmlNode child in node.ChildNodes)
			{
				// Text, whitespace and comment children fail this check and are skipped.
				if (child.NodeType == XmlNodeType.Element)
				{
					switch (child.Name)
					{
						case "lannenex:name":
							// Name starts as the empty string, so a non-empty value here means
							// lannenex:name was already read.
							if (Name != string.Empty)
								throw new CModelException(GetType().Name + ": multiple occurances of " + child.Name + " in " + node.Name + "!");
							Name = child.InnerText;
							break;

						case "lannenex:timeStamp":
							if (TimeStamp != null)
								throw new CModelException(GetType().Name + ": multiple occurances of " + child.Name + " in " + node.Name + "!");
							TimeStamp = child.InnerText;
							break;

						case "lannenex:ajax":
							if (Ajax != null)
								throw new CModelException(GetType().Name + ": multiple occurances of " + child.Name + " in " + node.Name + "!");
							Ajax = child.InnerText;
							break;

						default:
							// Unknown children go to reader.Raise instead of throwing here, so the
							// reader decides what follows.
							reader.Raise(GetType().Name + ": unknown element " + child.Name + " in " + node.Name + "!");
							break;
					}
				}
			}
			// A lannenex:name with empty text leaves Name empty and fails here, just as a missing
			// one does.
			if (Name == string.Empty)
				throw new CModelException(GetType().Name + ": element lannenex:name missing or empty");
			// The setters above marked the element dirty, so a freshly read element is reset here.
			Dirty = false;
		}
		override
		public void ToXML(CXmlWriter writer)
		{
			writer.WriteStartElement("lannenex:application");
			writer.WriteElementString("lannenex:name", Name);
			// Without a stored stamp, the current local time is written in the sortable invariant
			// pattern yyyy-MM-ddTHH:mm:ss, while TimeStamp itself stays null.
			writer.WriteElementString("lannenex:timeStamp", TimeStamp ?? DateTime.Now.ToString("s", System.Globalization.CultureInfo.InvariantCulture));
			if (Ajax != null)
				writer.WriteElementString("lannenex:ajax", Ajax);
			writer.WriteEndElement();
			Dirty = false;
		}
		override
		public CModelElement GetParent(CModel model)
		{
			// The model from the first call is cached and returned later whatever model is passed.
			if (m_parent == null)
				m_parent = model;
			return m_parent;
		}
		override
		public string ToString()
		{
			return Name;
		}

		string
			m_name = string.Empty;
	}
}
