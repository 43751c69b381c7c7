/*
 * Describes one column of an index as a reference to exactly one of an attribute, a relation or a
 * specialization, with an optional foreign key name and a sort order, and loads and writes it as a
 * lannenex:indexColumn element. Null marks a reference as absent, which both the duplicate checks
 * in FromXML and the null tests in ToXML rely on. CIndexFinder wraps a name so its methods can
 * serve as List.Find predicates over indexes and columns, each one skipping deleted elements.
 */
using System;
using System.Xml;

namespace LANNENEX.Engine
{
	public class CIndexColumn : CDataModelElement
	{
		#region data members
		/// <summary>
		/// All reference names start as null rather than empty, so an element read with empty text
		/// still counts as present.
		/// </summary>
		private string m_attributeName = null;
		private string m_relationName = null;
		private string m_specializationName = null;
		private string m_fkName = null;
		private EColumnSortOrder m_orderBy;
		#endregion

		/// <summary>
		/// default constructor
		/// </summary>
		public CIndexColumn()
		{
		}

		/// <summary>
		/// copy constructor
		/// </summary>
		public CIndexColumn(CIndexColumn copy)
		{
			CopyFrom(copy);
		}

		public void CopyFrom(CIndexColumn copy)
		{
			AttributeName = copy.AttributeName;
			RelationName = copy.RelationName;
			SpecializationName = copy.SpecializationName;
			FkName = copy.FkName;
			OrderBy = copy.OrderBy;
			Deleted = copy.Deleted;
		}

		/// <summary>
		/// Builds a copy of source with its attribute and foreign key names replaced, nulls
		/// included; CIndex uses it to preview a column's name.
		/// </summary>
		public CIndexColumn(CIndexColumn source, string attributeName, string fkName)
			:this(source)
		{
			AttributeName = attributeName;
			FkName = fkName;
		}

		#region CModelElement ((de-)serialization)
		public override void FromXML(CXmlReader reader, XmlNode node)
		{
			if (node.Name.CompareTo("lannenex:indexColumn") != 0 ||
				node.NodeType != XmlNodeType.Element)
			{
				throw new CModelException(GetType().Name + ": node of wrong type: " +
							    node.NodeType.ToString() + " " + node.Name);
			}

			foreach (XmlNode element in node.ChildNodes)
			{
				if (element.NodeType == XmlNodeType.Element)
				{
					switch (element.Name)
					{
						case "lannenex:attributeName":
						{
							if (AttributeName != null)
							{
								throw new CModelException(GetType().Name + ": multiple occurances of " + element.Name + " in " + node.Name + "!");
							}
							AttributeName = element.InnerText;
							break;
						}
						case "lannenex:relationName":
						{
							if (RelationName != null)
							{
								throw new CModelException(GetType().Name + ": multiple occurances of " + element.Name + " in " + node.Name + "!");
							}
							RelationName = element.InnerText;
							break;
						}
						case "lannenex:specializationName":
						{
							if (SpecializationName != null)
							{
								throw new CModelException(GetType().Name + ": multiple occurances of " + element.Name + " in " + node.Name + "!");
							}
							SpecializationName = element.InnerText;
							break;
						}
						case "lannenex:fkName":
						{
							if (FkName != null)
							{
								throw new CModelException(GetType().Name + ": multiple occurances of " + element.Name + " in " + node.Name + "!");
							}
							FkName = element.InnerText;
							break;
						}
						case "lannenex:orderBy":
						{
							string order = element.InnerText;

							// The sort order is read case-insensitively; "asc"/"ascending" and
							// "desc"/"descending" are accepted, anything else throws. If the
							// element is absent, OrderBy keeps the enum's default value.
							if ((order.ToLower().CompareTo("asc") == 0) ||
								(order.ToLower().CompareTo("ascending") == 0))
							{
								OrderBy = EColumnSortOrder.ASC;
							}
							else
							if ((order.ToLower().CompareTo("desc") == 0) ||
								(order.ToLower().CompareTo("descending") == 0))
							{
								OrderBy = EColumnSortOrder.DESC;
							}
							else
							{
								throw new CModelException(GetType().Name + ": element " + element.Name +
									" of " + node.Name + " has undefined value '" + order + "'!");
							}
							break;
						}
						default:
						{
							reader.Raise(GetType().Name + ": unknown element " + element.Name + " in " + node.Name + "!");
							break;
						}
					}
				}
			}

			// ensure the occurance of a single column reference
			if ((AttributeName == null) && (RelationName == null) && (SpecializationName == null))
			{
				throw new CModelException(GetType().Name + ": index column not specified!");
			}
			if (((AttributeName != null) && ((RelationName != null) || (SpecializationName != null))) ||
				((RelationName != null) && (SpecializationName != null)))
			{
				throw new CModelException(GetType().Name + ": index column multiply specified!");
			}
			// The setters raised Dirty while loading, so the column is marked clean.
			Dirty = false;
		}

		public override void ToXML(CXmlWriter writer)
		{
			writer.WriteStartElement("lannenex:indexColumn");
			if (AttributeName != null)
			{
				writer.WriteElementString("lannenex:attributeName",
											AttributeName);
			}
			if (RelationName != null)
			{
				writer.WriteElementString("lannenex:relationName",
											RelationName);
			}
			if (SpecializationName != null)
			{
				writer.WriteElementString("lannenex:specializationName",
											SpecializationName);
			}
			if (FkName != null)
			{
				writer.WriteElementString("lannenex:fkName",
											FkName);
			}
			// The enum name is written, which the case-insensitive parse in FromXML reads back.
			writer.WriteElementString("lannenex:orderBy",
										OrderBy.ToString());
			writer.WriteEndElement(); // lannenex:indexColumn
			Dirty = false;
		}
		#endregion

		#region public access
		//============================ Attributes ==============================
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

		//============================ Relations ==============================
		public string RelationName
		{
			get
			{
				return m_relationName;
			}
			set
			{
				m_relationName = value;
				Dirty = true;
			}
		}

		//============================ Specializations ==============================
		public string SpecializationName
		{
			get
			{
				return m_specializationName;
			}
			set
			{
				m_specializationName = value;
				Dirty = true;
			}
		}

		public string FkName
		{
			get
			{
				return m_fkName;
			}
			set
			{
				m_fkName = value;
				Dirty = true;
			}
		}

		public EColumnSortOrder OrderBy
		{
			get
			{
				return m_orderBy;
			}
			set
			{
				m_orderBy = value;
				Dirty = true;
			}
		}
		#endregion

		#region count index column names
		/// <summary>
		/// A missing part counts as empty; e.g. attribute "Id" with no FkName gives "Id", and a
		/// relation column with FkName "Owner" gives "Owner". The relation and specialization names
		/// never take part.
		/// </summary>
		public string Name()
		{
			return (AttributeName ?? String.Empty) + (FkName ?? String.Empty);
		}
		#endregion

		#region CModelElement (miscellaneous)
		/// <summary>
		/// Searches every index of every entity for this exact instance and caches the owning
		/// index; a cached parent is returned without searching.
		/// </summary>
		public override CModelElement GetParent(CModel model)
		{
			if (m_parent == null)
			{
				foreach (CEntity entity in model.Snapshot.Entities)
				{
					foreach (CIndex index in entity.Indexes)
					{
						if (index.Columns.Find(
							// anonymous predicate: find the index instance containing this index column instance
							delegate(CIndexColumn c) { return c == this; }) != null)
						{
							m_parent = index;
							return m_parent;

						}
					}
				}
			}
			return m_parent;
		}
		#endregion
	}

	/// <summary>
	/// Holds the name given at construction; each method is shaped as a predicate for List.Find.
	/// </summary>
	public class CIndexFinder
	{
		string m_name = String.Empty;

		public CIndexFinder()
		{
		}

		public CIndexFinder(string name)
		{
			m_name = name;
		}

		#region Indeces
		/// <summary>
		/// Matches a live index by exact name.
		/// </summary>
		public bool FindIndex(CIndex cmp)
		{
			return(!cmp.Deleted && (cmp.Name.CompareTo(m_name) == 0));
		}
		#endregion Indeces

		#region IndexColumns
		public bool FindIndexColumnByAttribute(CIndexColumn cmp)      
		{
			return(!cmp.Deleted && (cmp.AttributeName != null) && 
				(cmp.AttributeName.CompareTo(m_name) == 0));
		}

		public bool FindIndexColumnByRelation(CIndexColumn cmp)       
		{
			return(!cmp.Deleted && 
				(cmp.RelationName != null) && (cmp.RelationName.CompareTo(m_name) == 0));
		}

		public bool FindIndexColumnBySpecialization(CIndexColumn cmp) 
		{
			return(!cmp.Deleted && 
				(cmp.SpecializationName != null) && (cmp.SpecializationName.CompareTo(m_name) == 0));
		}

		/// <summary>
		/// An index matches when it is live and holds a live column referencing the name.
		/// </summary>
		public bool FindIndexByAttribute(CIndex cmp)      
		{
			return(!cmp.Deleted && (cmp.Columns.Find(
				new CIndexFinder(m_name).FindIndexColumnByAttribute) != null));
		}

		public bool FindIndexByRelation(CIndex cmp)       
		{
			return(!cmp.Deleted && (cmp.Columns.Find(
				new CIndexFinder(m_name).FindIndexColumnByRelation) != null));
		}

		public bool FindIndexBySpecialization(CIndex cmp) 
		{
			return(!cmp.Deleted && (cmp.Columns.Find(
				new CIndexFinder(m_name).FindIndexColumnBySpecialization) != null));
		}
		#endregion IndexColumns
	}
}
