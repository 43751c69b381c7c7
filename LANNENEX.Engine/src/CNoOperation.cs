namespace LANNENEX.Engine
{
	/// <summary>
	/// The 'no operation' change
	/// </summary>
	public class CNoOperation : CEvolution
	{
		#region Miscellaneous
		public override string ToString()
		{
			return "No operation";
		}
		#endregion

		/// <summary>
		/// Accepts only a lannenex:noop element and throws otherwise; the base class reads the shared
		/// evolution content before the child loop runs.
		/// </summary>
		public override void FromXML(CXmlReader reader, System.Xml.XmlNode node)
		{
			if (node.Name.CompareTo("lannenex:noop") != 0 || node.NodeType != System.Xml.XmlNodeType.Element)
				throw new CModelException(GetType().Name + ": node isn't a lannenex:noop element!");
			base.FromXML(reader, node);

			foreach (System.Xml.XmlNode child in node.ChildNodes)
			{
				if (child.NodeType == System.Xml.XmlNodeType.Element)
				{
					switch (child.Name)
					{
						// Time stamp and sequence number are accepted here so they are not raised
						// as unknown.
						case "lannenex:timeStamp":
							break;
						case "lannenex:sequenceNumber":
							break;
						default:
							reader.Raise(GetType().Name + ": unknown element " + child.Name + " in " + node.Name + "!");
							break;
					}
				}
			}

			// A freshly loaded change counts as unmodified.
			Dirty = false;
		}

		public override void ToXML(CXmlWriter writer)
		{
			writer.WriteStartElement("lannenex:noop");
			base.ToXML(writer);

			writer.WriteEndElement();
			Dirty = false;
		}

		#region Constructors
		public CNoOperation()
			: base()
		{
		}

		public CNoOperation(CNewEntity copyFrom)
			: base(copyFrom)
		{
		}
		#endregion
	}
}
