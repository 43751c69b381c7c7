/*
 * Holds the model's diagrams, loading and saving them as the lannenex:presentation element and
 * forwarding model events to each diagram. Rename and delete fire a model event before changing
 * the diagram or the list. Dirty tracking combines each diagram's own flag with a diagram count
 * saved at the last load or save. Because of that count, diagrams added to or removed from the
 * list directly still make the container report dirty.
 */
using System;
using System.Xml;
using System.Collections.Generic;

namespace LANNENEX.Engine
{
	public class CPresentation : CModelElement
	{
		/// <summary>
		/// Diagram count at the last load or save, which DirtyContainer(null) compares against the
		/// current count.
		/// </summary>
		private int _nDiagrams = 0;
		private List<CDiagram> m_diagrams = new List<CDiagram>();

		public List<CDiagram> Diagrams
		{
			get
			{
				return m_diagrams;
			}
			set
			{
				m_diagrams = value;
				Dirty = true;
			}
		}

		override public void FromXML(CXmlReader reader, XmlNode node)
		{
			if ((node.Name.CompareTo("lannenex:presentation") != 0) || (node.NodeType != XmlNodeType.Element))
				throw new CModelException(GetType().Name + ": node isn't a lannenex:presentation element!");

			foreach (XmlNode childNode in node.ChildNodes)
			{
				if (childNode.NodeType == XmlNodeType.Element)
				{
					switch (childNode.Name)
					{
						case "lannenex:diagram":
							{
								CDiagram diagram = new CDiagram();
								Diagrams.Add(diagram);
								diagram.FromXML(reader, childNode);
								break;
							}

						default:
							reader.Raise(GetType().Name + ": unknown element " + childNode.Name + " in " + node.Name + "!");
							break;
					}
				}
			}

			// Snapshots the loaded count and clears Dirty, so the additions above do not count as
			// changes.
			DirtyContainer(false);
		}

		override public void ToXML(CXmlWriter writer)
		{
			writer.WriteStartElement("lannenex:presentation");

			foreach (CDiagram Diagram in Diagrams)
			{
				Diagram.ToXML(writer);
			}

			writer.WriteEndElement();

			DirtyContainer(false);
		}

		public override void SendEvent(CModelEvent modelEvent)
		{
			foreach (CDiagram diagram in Diagrams)
			{
				diagram.OnEvent(modelEvent);
			}
		}

		public void RenameDiagram(CModel model, string diagramName, string newDiagramName)
		{
			RenameDiagram(model, Diagrams.Find(new CModelFinder(diagramName).FindDiagram), newDiagramName);
		}

		public void RenameDiagram(CModel model, CDiagram diagram, string newDiagramName)
		{
			if (diagram != null)
			{
				if (Diagrams.Find(new CModelFinder(newDiagramName).FindDiagram) != null)
				{
					throw new CModelException(GetType().Name + ": name collision, " + newDiagramName + " already exists!");
				}

				// The event is fired before the rename, so handlers receive the diagram still
				// under its old name along with the new one.
				model.FireEvent(new CRenameDiagramEvent(diagram, newDiagramName));
				diagram.Name = newDiagramName;
			}
		}

		public void DeleteDiagram(CModel model, string diagramName)
		{
			DeleteDiagram(model, Diagrams.Find(new CModelFinder(diagramName).FindDiagram));
		}

		public void DeleteDiagram(CModel model, CDiagram diagram)
		{
			if (diagram != null)
			{
				model.FireEvent(new CDeleteDiagramEvent(diagram));
				Diagrams.Remove(diagram);
			}
		}

		public string NewDiagramName(string wantedName)
		{
			// An invalid wanted name falls back to "Diagram". Counting starts at 1, so with "Main"
			// and "Main1" already taken, "Main" becomes "Main2".
			string newName = !IsValidName(wantedName) ? "Diagram" : wantedName;
			int counter = 0;
			while (Diagrams.Find(new CModelFinder(newName).FindDiagram) != null)
			{
				counter++;
				newName = (!IsValidName(wantedName) ? "Diagram" : wantedName) + counter.ToString();
			}
			return newName;
		}

		public override bool IsDirty()
		{
			foreach (CDiagram diagram in Diagrams)
			{
				if (diagram.IsDirty())
				{
					return true;
				}
			}
			return DirtyContainer(null);
		}

		/// <summary>
		/// A null argument only queries, and can only raise Dirty when the count differs. A value
		/// sets Dirty and records the current count.
		/// </summary>
		private bool DirtyContainer(bool? dirty)
		{
			if (dirty == null)
			{
				if (_nDiagrams != Diagrams.Count)
				{
					Dirty = true;
				}
			}
			else
			{
				_nDiagrams = Diagrams.Count;
				Dirty = dirty == null ? false : dirty.Value;
			}
			return Dirty;
		}

		public override CModelElement GetParent(CModel model)
		{
			// The parent is set lazily, and to the model only when this object is the model's
			// Presentation; otherwise the stored parent is returned unchanged.
			if (m_parent == null && ((object)model.Presentation == (object)this))
			{
				m_parent = model;
				return m_parent;
			}
			else
			{
				return m_parent;
			}
		}
	}
}
