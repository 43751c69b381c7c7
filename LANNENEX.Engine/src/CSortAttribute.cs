#region Using statements

using System;
using System.Xml;
using System.Collections.Generic;


#endregion

namespace LANNENEX.Engine
{
	/// <summary>
	/// This class defines an event in the evolution of a model.
	/// </summary>
	public class CSortAttribute : CEvolution
	{
		#region Constants
		/// <summary>
		/// First place
		/// </summary>
		public const int PLACE_FIRST = 0;
		/// <summary>
		/// Last place
		/// </summary>
		public const int PLACE_AT_THE_END = -1;
		/// <summary>
		/// The empty string means "not yet read"; FromXML relies on this to find duplicates and
		/// missing elements.
		/// </summary>
		string m_entityName = string.Empty;
		string m_attributeName = string.Empty;
		/// <summary>
		/// -1 means append to the end; any other value is an insert index.
		/// </summary>
		int m_newPosition = PLACE_AT_THE_END;
		#endregion
		#region Properties
		
		/// <summary>
		/// The entity that will change
		/// </summary>
		public string EntityName
		{
			get
			{
				return m_entityName;
			}
			set
			{
				m_entityName = value;
				Dirty = true;
			}
		}

		/// <summary>
		/// The attribute that will change position
		/// </summary>
		public string AttributeName
		{
			get
			{
				return m_attributeName;
			}
			set
			{
				m_attributeName = value;
				Dirty = true;
			}
		}

		/// <summary>
		/// The new ordinal number of the attribute
		/// </summary>
		public int NewPosition
		{
			get
			{
				return m_newPosition;
			}
			set
			{
				m_newPosition = value;
				Dirty = true;
			}
		}
		#endregion
		#region Overridden implementation
		/// <summary>
		/// Fiill this instance with data from XML
		/// </summary>
		/// <param name="reader">Reader to perform the creation, including exception handling</param>
		/// <param name="node">Xml node defining the model element</param>
		public override void FromXML(CXmlReader reader, XmlNode node)
		{
			if(node.Name.CompareTo("lannenex:sortAttribute") != 0 || node.NodeType != XmlNodeType.Element)
				throw new CModelException(this.GetType().Name+": node of wrong type: "+node.NodeType.ToString()+" "+node.Name);
			
			// The base class reads the shared evolution data, which is why the sequence and time
			// stamp elements are skipped below.
			base.FromXML(reader, node);
			
			foreach(XmlNode c in node.ChildNodes)
				if(c.NodeType == XmlNodeType.Element)
					switch(c.Name)
					{
						case "lannenex:sequenceNumber":
							break;
						case "lannenex:timeStamp":
							break;
						case "lannenex:entityName":
							// Only works on a fresh instance; an instance that was already filled
							// throws on the first entity name.
							if(this.EntityName != string.Empty)
								throw new CModelException(this.GetType().Name+": multiple occurances of "+c.Name+" in "+node.Name+"!");
							this.EntityName = c.InnerText;
							break;
						case "lannenex:attributeName":
							if(this.AttributeName != string.Empty)
								throw new CModelException(this.GetType().Name+": multiple occurances of "+c.Name+" in "+node.Name+"!");
							this.AttributeName = c.InnerText;
							break;
						case "lannenex:newPosition":
							// A repeated position is not rejected; the last value read is kept.
							this.NewPosition = IntInnerText(c);
							break;
						default:
							reader.Raise(this.GetType().Name+": unknown element "+c.Name+" in "+node.Name+"!");
							break;
					}
			if(this.EntityName == string.Empty)
				throw new CModelException(this.GetType().Name+": element lannenex:entityName missing or empty");
			if(this.AttributeName == string.Empty)
				throw new CModelException(this.GetType().Name+": element lannenex:attributeName missing or empty");
			
			this.Dirty = false;
		}

		/// <summary>
		/// Write information stored in properties to an XML writer
		/// </summary>
		/// <param name="writer">Xml writer to perform the writing operation</param>
		public override void ToXML(CXmlWriter writer)
		{
			writer.WriteStartElement("lannenex:sortAttribute");
			base.ToXML(writer);
			
			writer.WriteElementString("lannenex:entityName", this.EntityName);
			writer.WriteElementString("lannenex:attributeName", this.AttributeName);
			writer.WriteElementString("lannenex:newPosition", this.NewPosition.ToString());
			
			writer.WriteEndElement();
			this.Dirty = false;
		}
		#endregion
		#region Constructors and methods

		/// <summary>
		/// Default constructor
		/// </summary>
		public CSortAttribute()
		{

		}

		/// <summary>
		/// Copy constructor
		/// </summary>
		/// <param name="copyFrom">Source</param>
		public CSortAttribute(CSortAttribute copyFrom) : base(copyFrom)
		{
			this.EntityName		= copyFrom.EntityName;
			this.AttributeName	= copyFrom.AttributeName;
			this.NewPosition	= copyFrom.NewPosition;
		}

		/// <summary>
		/// Executes an evolution on a model
		/// </summary>
		/// <param name="modelBeforeChange">Model to change</param>
		public override void Evolve(CModel modelBeforeChange)
		{
			// Throws rather than skipping, so an evolution that cannot be applied stops the run.
			CEntity entity = modelBeforeChange.Snapshot.Entities.Find(new CModelFinder(this.EntityName).FindEntity);
			if(entity == null)
				throw new CModelException(this.GetType().Name+": entity "+this.EntityName+" not found!");
			
			CAttribute attribute = entity.Attributes.Find(new CModelFinder(this.AttributeName).FindAttribute);
			if(attribute == null)
				throw new CModelException(this.GetType().Name+": attribute "+this.AttributeName+" not found in entity "+this.EntityName+"!");

			// Cache deleted
			List<CAttribute> deleted = entity.Attributes.FindAll(
				delegate(CAttribute attr)
				{
					return attr.Deleted;
				}
			);
			// Deleted attributes are taken out first so that NewPosition counts only live
			// attributes. For example, with live [a,b,c], deleted [x] and c moved to 0, the result
			// is [c,a,b,x].
			deleted.ForEach(
				delegate(CAttribute attr)
				{
					entity.Attributes.Remove(attr);
				}
			);

			// Removed before inserting, so the index applies to the list without the moved
			// attribute.
			entity.Attributes.Remove(attribute);
			deleted.Remove(attribute);

			// Only -1 appends. Any other value must lie between 0 and the remaining live count, or
			// Insert throws ArgumentOutOfRangeException.
			if(NewPosition == -1)
			{
				entity.Attributes.Add(attribute);
			}
			else
			{
				// Deleted attributes other than the moved one end up after every live one. A moved
				// deleted attribute is taken out of the cache, so it is added only once.
				entity.Attributes.Insert(NewPosition, attribute);
			}

			// Update list of deleted
			entity.Attributes.AddRange(deleted);
		}

		/// <summary>
		/// Generates a string representing the evolution
		/// </summary>
		/// <returns>String representation</returns>
		public override string ToString()
		{
			return "Sort attribute "+EntityName+"."+AttributeName;
		}
		#endregion
	}
}
