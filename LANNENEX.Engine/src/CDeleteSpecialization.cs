using System;
using System.Xml;
namespace LANNENEX.Engine
{
	/// <summary>
	/// A change event for deleting a specialization
	/// </summary>
	public class CDeleteSpecialization : CEvolution
	{
		private string m_specializationName = string.Empty;
		/// <summary>
		/// Name of the specialization to be deleted
		/// </summary>
		public string SpecializationName
		{
			// getter
			get { return m_specializationName; }
			// set
			set
			{
				m_specializationName = value;
				this.Dirty = true;
			}
		}
		/// <summary>
		/// Construct this evolution from XML
		/// </summary>
		/// <param name="reader">the XML reader</param>
		/// <param name="node">the DOM node to process</param>
		public override void FromXML(CXmlReader reader, XmlNode node)
		{
			// Only a lannenex:deleteSpecialization element is accepted; any other name or node type
			// aborts the load before base parsing.
			if (            node.Name.CompareTo("lannenex:deleteSpecialization") != 0
				|| node.NodeType         != XmlNodeType.Element
				)
			{
				throw new CModelException(base.GetType().Name+": node of wrong type: "
					                      +node.NodeType.ToString()+" "+node.Name
					                      );
			}

			//parse the base element, do replacement of tags if needed
			base.FromXML(reader, node);

			//parse subelements		
			foreach (XmlNode parse in node.ChildNodes)
			{
				if (parse.NodeType == XmlNodeType.Element)
				{
					// Sequence number and time stamp are skipped here because base.FromXML has
					// already read them from the same node.
					switch (parse.Name)
					{
						case "lannenex:sequenceNumber":
							break;

						case "lannenex:timeStamp":
							break;

						case "lannenex:specializationName":
							// A second lannenex:specializationName is an error; this relies on the
							// name starting out empty, so it also throws if the property was set
							// before loading.
							if (this.SpecializationName != string.Empty)
							{
								throw new CModelException(base.GetType().Name+
									": multiple occurances of "+parse.Name+
									" in "+node.Name+"!"
									);
							}
							this.SpecializationName = parse.InnerText;
							break;

						// Unknown children are reported through the reader instead of thrown, so
						// the rest of the element still loads.
						default:
							reader.Raise(base.GetType().Name+": unknown element "+
								parse.Name+" in "+node.Name+"!"
								);
							break;
					}
				}
			}

			//check mandatory properties
			if (this.SpecializationName == string.Empty)
			{
				throw new CModelException(base.GetType().Name+
					": element lannenex:specializationName missing or empty"
					);
			}

			// Loading went through the setter, which marked the object dirty; freshly read state
			// is reset to clean.
			this.Dirty = false;
		}

		/// <summary>
		/// Write this at the current file position of the stream
		/// setting Dirty back to false
		/// </summary>
		public override void ToXML(CXmlWriter writer)
		{
			writer.WriteStartElement("lannenex:deleteSpecialization");
			// Base fields are written before the specialization name, which keeps the child order
			// that FromXML reads.
			base.ToXML(writer);

			writer.WriteElementString("lannenex:specializationName", this.SpecializationName);

			writer.WriteEndElement();

			this.Dirty = false;
		}
		/// <summary>
		/// evolve a model to right after this event with change
		/// </summary>
		public override void Evolve(CModel modelBeforeChange)
		{
			CSpecialization spec;

			// The lookup is done by name in the snapshot, so a rename between recording and replay
			// makes Evolve throw.
			spec = modelBeforeChange.Snapshot.Specializations.Find(
				new CModelFinder(this.SpecializationName).FindSpecialization
				);

			if (spec == null)
			{
				throw new CModelException(base.GetType().Name+": specialization "+
					this.SpecializationName+" not found!"
					);
			}

			//tell the model a spec is to be deleted
			modelBeforeChange.FireEvent(new CDeleteSpecializationEvent(spec));

			// The specialization is only flagged, not removed from the snapshot list.
			spec.Deleted = true;
		}
		/// <summary>
		/// the string lexed to represent a event
		/// </summary>
		public override string ToString()
		{
			return "Delete specialization " + this.SpecializationName;
		}
		/// <summary>
		/// ctor
		/// </summary>
		public CDeleteSpecialization()
		{
		}

		/// <summary>
		/// ctor
		/// </summary>
		public CDeleteSpecialization(CDeleteSpecialization copyFrom)
			: base(copyFrom as CEvolution)
		{
			// Going through the setter leaves the copy marked dirty.
			this.SpecializationName = copyFrom.SpecializationName;
		}
	}
}
