#region Using directives

using System;
using System.Xml;


#endregion

namespace LANNENEX.Engine
{
	/// <summary>
	/// This class describes hints or explitcit modelling information about how a relation should be 
	/// interpreted when generating source code. See class CRelation for more details.
	/// </summary>
	public class CRelationHint : CModelElement
	{		
		#region Member attributes
		
		/// <summary>
		/// No initialiser, so a new hint takes the enum's zero value for both fields.
		/// </summary>
		ERelationDirection m_direction;
		ERelationAggregation m_aggregation;

		#endregion
		#region Properties
		
		public ERelationAggregation Aggregation
		{
			get
			{
				return m_aggregation;
			}
			set
			{
				m_aggregation = value;
				// Dirty is set even when the value does not change.
				Dirty = true;
			}
		}

		public ERelationDirection Direction
		{
			get
			{				
				return m_direction;		
			}
			set
			{
				m_direction = value;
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
			if(node.Name.CompareTo("lannenex:relationHint") != 0 || node.NodeType != XmlNodeType.Element)
				throw new CModelException(GetType().Name + ": node of wrong type: " + node.NodeType + " " + node.Name);

			foreach(XmlNode child in node.ChildNodes)
			{
				if(child.NodeType == XmlNodeType.Element)
				{
					switch(child.Name)
					{
						case "lannenex:direction":
							// Enum.Parse is case sensitive here and throws on an unknown name,
							// which ends the load.
							Direction = (ERelationDirection)Enum.Parse(typeof(ERelationDirection), child.InnerText);
							break;
						case "lannenex:aggregation":
							Aggregation = (ERelationAggregation)Enum.Parse(typeof(ERelationAggregation), child.InnerText);
							break;
						default:
							reader.Raise(GetType().Name + ": unknown element " + child.Name + " in " + node.Name + "!");
							break;
					}
				}
			}

			// Needed because the property setters above set Dirty to true while loading.
			Dirty = false;
		}

		/// <summary>
		/// Write information stored in properties to an XML writer
		/// </summary>
		/// <param name="writer">Xml writer to perform the writing operation</param>
		public override void ToXML(CXmlWriter writer)
		{
			// A bi-directional hint with no aggregation is not written at all. Loading a missing
			// hint must therefore leave those values, so they act as the default.
			if(Direction != ERelationDirection.Bi || Aggregation != ERelationAggregation.None)
			{
				writer.WriteStartElement("lannenex:relationHint");
			
				writer.WriteElementString("lannenex:direction", Direction.ToString());
				writer.WriteElementString("lannenex:aggregation", Aggregation.ToString());
			
				writer.WriteEndElement();
			}

			Dirty = false;
		}
		
		/// <summary>
		/// Get parent in a safe manner. If not in hierarchy, the parent will be added.
		/// </summary>
		/// <param name="model">Root of the model hierarchy</param>
		/// <returns>Parent if found</returns>
		public override CModelElement GetParent(CModel model)
		{
			if(m_parent == null)
			{
				// Returns null when no relation in the snapshot holds this hint, and the search
				// runs again on the next call.
				m_parent = model.Snapshot.Relations.Find(delegate(CRelation r) { return r.Hint == this; });
			}
			return m_parent;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Default constructor
		/// </summary>
		public CRelationHint()
		{

		}

		/// <summary>
		/// Copy constructor
		/// </summary>
		/// <param name="copy">Source</param>
		public CRelationHint(CRelationHint copy)
		{			
			// The setters mark the copy dirty.
			Direction = copy.Direction;
			Aggregation = copy.Aggregation;
		}


		/// <summary>
		/// Returns a hint displayed in the generate document. If the relation does not have implicit definition
		/// in a form of a hint, a default one is generated.
		/// </summary>
		/// <param name="relation">Reference to the contet of the hint</param>
		/// <returns>A textual hint</returns>
		public string Hint(CRelation relation)
		{
			if(relation != null && relation.Node1 != null && relation.Node2 != null)
			{
				// Only the two one-way directions set from and to. Any other non-Bi value leaves
				// both empty, so the text has blank names.
				if(Direction != ERelationDirection.Bi)
				{
					string from = string.Empty;
					string to = string.Empty;
					bool vector = false;
					string dsc = string.Empty;

					switch(Direction)
					{
						case ERelationDirection.Uni_1to2:
							from = relation.Node1.Name;
							to = relation.Node2.Name;
							vector = relation.Node2.IsVector();
							break;
						case ERelationDirection.Uni_2to1:
							from = relation.Node2.Name;
							to = relation.Node1.Name;
							vector = relation.Node1.IsVector();
							break;
					}

					switch(Aggregation)
					{
						case ERelationAggregation.None:
							dsc = @"{0} knows about {1}";
							break;
						case ERelationAggregation.Basic:
							// The article is taken from the target name; for example "Order" with
							// target "Item" gives "Order has an Item reference".
							dsc = vector?@"{0} has list of {1} references":@"{0} has " + AAn(to) + " {1} reference";
							break;
						case ERelationAggregation.Composite:
							dsc = vector?@"{0} has list of {1}":@"{0} has " + AAn(to) + " {1}";
							break;
						case ERelationAggregation.Inheritance:
							// An inheritance relation whose target is a vector has no description,
							// so it shows "n/a".
							dsc = vector?@"n/a":@"{0} inherits {1}";
							break;
					} //switch Aggregation

					return string.Format(dsc, from, to);
				}
				else
				{
					return"Bi-directional";
				}
			}
			else
			{
				return "n/a";
			}
		}

		static string AAn(string entity)
		{
			// Looks only at the first letter, so "user" gets "an". An empty name throws
			// IndexOutOfRangeException.
			if("aeiou".IndexOf(entity.ToLower()[0]) != -1)
				return	"an";
			else
				return	"a";
		}


		#endregion
		#region Document implementation
		/// <summary>
		/// Write information stored in properties to a document
		/// </summary>
		/// <param name="writer">Document to perform the writing operation</param>
		public override void ToDocument(CHtmlWriter writer)
		{
			// Writes nothing when the writer's parent is not a relation.
			if(writer.Parent is CRelation)
				writer.Write(writer.Encode(Hint(writer.Parent as CRelation)));
		}
		#endregion
	}
}
