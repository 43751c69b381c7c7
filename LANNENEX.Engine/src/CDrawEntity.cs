using System;
using System.Collections.Generic;
using System.Xml;
namespace LANNENEX.Engine
{
	/// <summary>
	/// drawable entity
	/// </summary>
	public class CDrawEntity : CDraw
	{
		private string    m_entityName    = string.Empty;
		/// <summary>
		/// Null means not set; ToXML then omits the element so the value stays undecided in the
		/// file.
		/// </summary>
		private bool?     m_showAttributes     = null;
		private bool?     m_showAttributeDetails= null;
		private bool?     m_showIndexes    = null;

		/// <summary>
		/// Name of the entity in this drawable element
		/// </summary>
		public string EntityName
		{
			// getter
			get { return m_entityName; }
			// setter
			set
			{
				m_entityName = value;
				this.Dirty = true;
			}
		}
		/// <summary>
		/// Are attributes shown
		/// </summary>
		public bool? ShowAttributes
		{
			// getter
			get { return m_showAttributes; }
			// setter
			set
			{
				m_showAttributes = value;
				this.Dirty = true;
			}
		}
		/// <summary>
		/// Show details (datatype and default) for each attribute
		/// </summary>
		public bool? ShowAttributeDetails
		{
			// getter
			get { return m_showAttributeDetails; }
			// setter
			set
			{
				m_showAttributeDetails = value;
				this.Dirty = true;
			}
		}
		/// <summary>
		/// are the indexes of this entity drawn
		/// </summary>
		public bool? ShowIndexes
		{
			// getter
			get { return m_showIndexes; }
			// setter
			set
			{
				m_showIndexes = value;
				this.Dirty = true;
			}
		}

		/// <summary>
		/// Construct this object from an XML DOM node
		/// </summary>
		/// <param name="reader">the reader to be used for callbacks</param>
		/// <param name="node">the DOM node to parse and construct from</param>
		public override void FromXML(CXmlReader reader, XmlNode node)
		{
			if (            node.Name.CompareTo("lannenex:drawEntity") != 0
				|| node.NodeType         != XmlNodeType.Element
				)
			{
				throw new CModelException(base.GetType().Name+
											 ": node isn't a lannenex:drawEntity element!"
											 );
			}

			//parse subelements
			foreach (XmlNode parse in node.ChildNodes)
			{
				if (parse.NodeType == XmlNodeType.Element)
				{
					switch (parse.Name)
					{
						case "lannenex:entityName":
							if (this.EntityName != string.Empty)
							{
								throw new CModelException(base.GetType().Name+
									": multiple occurances of "+parse.Name+
									" in "+node.Name+"!"
									);
							}
							this.EntityName = parse.InnerText;
							break;

						case "lannenex:showAttributes":
							this.ShowAttributes = BoolInnerText(parse);
							break;

						case "lannenex:showAttributeDetails":
							this.ShowAttributeDetails = BoolInnerText(parse);
							break;

						case "lannenex:showIndexes":
							this.ShowIndexes = BoolInnerText(parse);
							break;

						default:
							// Unrecognized children go to CDraw, which reads bounding box and
							// color and reports anything else.
							base.FromXML(reader, parse);
							break;
					}
				}
			}

			//check mandatory properties
			if (this.EntityName == string.Empty)
			{
				throw new CModelException(base.GetType().Name+
					": element lannenex:entityName missing or empty"
					);
			}

			this.Dirty = false;
		}

		/// <summary>
		/// Write this at the current file position of the stream
		/// setting Dirty back to false
		/// </summary>
		public override void ToXML(CXmlWriter writer)
		{
			writer.WriteStartElement("lannenex:drawEntity");
			writer.WriteElementString("lannenex:entityName", this.EntityName);
			if (ShowAttributes != null)
			{
				writer.WriteElementString("lannenex:showAttributes", ShowAttributes.ToString());
			}
			if (ShowAttributeDetails != null)
			{
				writer.WriteElementString("lannenex:showAttributeDetails", ShowAttributeDetails.ToString());
			}
			if (ShowIndexes != null)
			{
				writer.WriteElementString("lannenex:showIndexes", ShowIndexes.ToString());
			}
			// Shared bounding box and color are written after the entity settings but inside the
			// lannenex:drawEntity element.
			base.ToXML(writer);
			writer.WriteEndElement();
			this.Dirty = false;
		}
		/// <summary>
		/// Write a document representation of this element to writer
		/// </summary>
    	public override void ToDocument(CHtmlWriter writer)
    	{
    		CEntity entity = writer.Model.Snapshot.Entities.Find(
    		        new CModelFinder(EntityName).FindEntity
    		        );
    		if (entity != null)
    		{
    			entity.ToDocument(writer);
    		}
    	}

		/// <summary>
		/// handle entity renaming
		/// </summary>
		protected override void OnRenameEntityEvent(CModelEvent modelEvent)
		{
			CRenameEntityEvent e = (CRenameEntityEvent)modelEvent;

			// Compares against the old name held by the entity, so only draws of the renamed
			// entity follow the new name.
			if ((e.Element as CEntity).Name.CompareTo(EntityName) == 0)
			{
				this.EntityName = e.NewName;
			}
		}
    	
    	/// <summary>
    	/// Duplicate an entity and display it
    	/// </summary>
    	public CDrawEntity Duplicate(CModel model, CDiagram diagram)
    	{
			CEntity entity = model.Snapshot.Entities.Find(
								new CModelFinder(this.EntityName).FindEntity
    		                    );
			if (entity == null)
			{
				throw new CModelException(base.GetType().Name+
					": Failed to duplicate entity '"+EntityName+"'!"
				    );
			}

			// The new entity comes from CNewEntity; its name, not this draw's name, is used for
			// the new draw.
			CNewEntity newEnt     = new CNewEntity(model, entity);
			CDrawEntity newDEntity= new CDrawEntity();

			newDEntity.EntityName = newEnt.Entity.Name;
			// Bounding box and colors are new instances made from this draw's, so the duplicate
			// does not share them with the original.
			newDEntity.BoundingBox= new CBoundingBox(this.BoundingBox);
			newDEntity.Colors     = new CColor(this.Colors);
			newDEntity.ShowAttributes     = this.ShowAttributes;
			newDEntity.ShowAttributeDetails     = this.ShowAttributeDetails;
			newDEntity.ShowIndexes     = this.ShowIndexes;
			
			// A null diagram returns the draw without placing it anywhere.
			if (diagram != null)
			{
				diagram.DrawElements.Add(newDEntity);
			}

			return newDEntity;
    	}
    	
        /// <summary>
        /// Copy entity, and add this draw obj.
        /// </summary>
    	public override void ToCopy(CModel model, List<CModelElement> copyList)
	    {
			CEntity entity = model.Snapshot.Entities.Find(
								new CModelFinder(this.EntityName).FindEntity
    		                    );
    		// A draw whose entity is missing is not copied at all, so a copy never holds a draw
    		// without its entity.
    		if (entity != null)
    		{
    			entity.ToCopy(model, copyList);
    			AddToCopy(copyList, this);
    		}
	    }

		/// <summary>
		/// default ctor
		/// </summary>
		public CDrawEntity():this(DefaultStyle())
		{
		}
		
		
		/// <summary>
		/// default ctor with a style convention init
		/// </summary>
		public CDrawEntity(CEntityStyleConvention style) : base(style??DefaultStyle())
		{
    		// The base call saw the default already; the null fallback is repeated here because
    		// the parameter itself is still null.
    		style                 = style ?? DefaultStyle();
    		// ShowAttributes is not taken from the style and stays null.
    		m_showAttributeDetails= style.ShowDetails;
    		m_showIndexes         = style.ShowIndexes;
		}
		
		/// <summary>
		/// Return a default StyleConvention
		/// </summary>
		protected static CEntityStyleConvention DefaultStyle()
		{
			// A new conventions object is built on every call, so defaults come from
			// CStyleConventions each time.
			return new CStyleConventions().Entity;
		}
	}
}
