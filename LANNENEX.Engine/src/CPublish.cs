/*
 * Holds the model's published views and interfaces, loading and saving them under the
 * lannenex:publish element and forwarding model events to every view and interface. Deleting an
 * entity removes each view built on it. Delete and rename fire a model event before the list or
 * name changes, and rename rejects a name already in use. The New* helpers generate unique names
 * with a numeric suffix and add the new object to its list. Dirty state combines each child's flag
 * with the view and interface counts saved at the last load or save.
 */
using System;
using System.Xml;
using System.Collections.Generic;

namespace LANNENEX.Engine
{
	public class CPublish : CModelElement
	{
		/// <summary>
		/// Counts at the last load or save, used by DirtyContainer(null) to notice added or removed
		/// children.
		/// </summary>
		private int _nViews = 0;
		private int _nInterfaces = 0;
		private List<CView> m_views = new List<CView>();
		private List<CInterface> m_interfaces = new List<CInterface>();

		public List<CView> Views
		{
			get
			{
				return m_views;
			}
			set
			{
				m_views = value;
				Dirty = true;
			}
		}

		public List<CInterface> Interfaces
		{
			get
			{
				return m_interfaces;
			}
			set
			{
				m_interfaces = value;
				Dirty = true;
			}
		}

		override public void FromXML(CXmlReader reader, XmlNode node)
		{
			if ((node.Name.CompareTo("lannenex:publish") != 0) || (node.NodeType != XmlNodeType.Element))
				throw new CModelException(GetType().Name + ": node of wrong type: " + node.NodeType + " " + node.Name);

			foreach (XmlNode childNode in node.ChildNodes)
			{
				if (childNode.NodeType == XmlNodeType.Element)
				{
					switch (childNode.Name)
					{
						case "lannenex:view":
							{
								CView view = new CView();
								Views.Add(view);
								view.FromXML(reader, childNode);
								break;
							}

						case "lannenex:interface":
							{
								CInterface interf = new CInterface();
								Interfaces.Add(interf);
								interf.FromXML(reader, childNode);
								break;
							}

						default:
							reader.Raise(GetType().Name + ": unknown element " + childNode.Name + " in " + node.Name + "!");
							break;
					}
				}
			}

			// Records the loaded counts and clears Dirty, so the additions above do not count as
			// changes.
			DirtyContainer(false);
		}

		override public void ToXML(CXmlWriter writer)
		{
			writer.WriteStartElement("lannenex:publish");

			foreach (CView view in Views)
			{
				view.ToXML(writer);
			}

			foreach (CInterface interf in Interfaces)
			{
				interf.ToXML(writer);
			}

			writer.WriteEndElement();

			DirtyContainer(false);
		}

		/// <summary>
		/// Removes every view based on the deleted entity, firing a delete event for each before
		/// removal. The search is repeated after each removal until none is left.
		/// </summary>
		protected override void OnDeleteEntityEvent(CModelEvent modelEvent)
		{
			CEntity entity = (CEntity)((CDeleteEntityEvent)modelEvent).Element;
			CView view = Views.Find(new CModelFinder(entity.Name).FindViewByEntity);
			while (view != null)
			{
				modelEvent.Model.FireEvent(new CDeleteViewEvent(view));
				Views.Remove(view);
				view = Views.Find(new CModelFinder(entity.Name).FindViewByEntity);
			}
		}

		/// <summary>
		/// Views receive the event before interfaces.
		/// </summary>
		public override void SendEvent(CModelEvent modelEvent)
		{
			foreach (CView view in Views)
			{
				view.OnEvent(modelEvent);
			}

			foreach (CInterface interf in Interfaces)
			{
				interf.OnEvent(modelEvent);
			}
		}

		public void DeleteView(CModel model, string viewName)
		{
			DeleteView(model, Views.Find(new CModelFinder(viewName).FindView));
		}

		public void DeleteView(CModel model, CView view)
		{
			if (view != null)
			{
				model.FireEvent(new CDeleteViewEvent(view));
				Views.Remove(view);
			}
		}

		public void RenameView(CModel model, string viewName, string newViewName)
		{
			RenameView(model, Views.Find(new CModelFinder(viewName).FindView), newViewName);
		}

		public void RenameView(CModel model, CView view, string newViewName)
		{
			if (view != null)
			{
				// The collision check runs before the event fires, so a rejected rename leaves
				// listeners untouched.
				if (Views.Find(new CModelFinder(newViewName).FindView) != null)
				{
					throw new CModelException(GetType().Name + ": name collision, " + newViewName + " already exists!");
				}

				// Fired before the rename, so handlers still see the view under its old name.
				model.FireEvent(new CRenameViewEvent(view, newViewName));
				view.Name = newViewName;
			}
		}

		public void DeleteInterface(CModel model, string interfaceName)
		{
			DeleteInterface(model, Interfaces.Find(new CModelFinder(interfaceName).FindInterface));
		}

		public void DeleteInterface(CModel model, CInterface interf)
		{
			if (interf != null)
			{
				model.FireEvent(new CDeleteInterfaceEvent(interf));
				Interfaces.Remove(interf);
			}
		}

		public void RenameInterface(CModel model, string interfaceName, string newInterfaceName)
		{
			RenameInterface(model, Interfaces.Find(new CModelFinder(interfaceName).FindInterface), newInterfaceName);
		}

		public void RenameInterface(CModel model, CInterface interf, string newInterfaceName)
		{
			if (interf != null)
			{
				if (Interfaces.Find(new CModelFinder(newInterfaceName).FindInterface) != null)
				{
					throw new CModelException(GetType().Name + ": name collision, " + newInterfaceName + " already exists!");
				}

				model.FireEvent(new CRenameInterfaceEvent(interf, newInterfaceName));
				interf.Name = newInterfaceName;
			}
		}

		public string NewInterfaceName(string wantedName)
		{
			string newName = !IsValidName(wantedName) ? "Interface" : wantedName;
			int counter = 0;
			while (Interfaces.Find(new CModelFinder(newName).FindInterface) != null)
			{
				counter++;
				newName = (!IsValidName(wantedName) ? "Interface" : wantedName) + counter.ToString();
			}
			return newName;
		}

		public string NewViewName(string wantedName)
		{
			// Example: wantedName "Order" with "Order" already present yields "Order1"; an invalid
			// wanted name starts from "View".
			string newName = !IsValidName(wantedName) ? "View" : wantedName;
			int counter = 0;
			while (Views.Find(new CModelFinder(newName).FindView) != null)
			{
				counter++;
				newName = (!IsValidName(wantedName) ? "View" : wantedName) + counter.ToString();
			}
			return newName;
		}

		/// <summary>
		/// Names the view after the entity itself and fills it with all of the entity's attributes,
		/// whereas NewViewForEntity uses a "V" prefix and only the ID attribute.
		/// </summary>
		public CView NewViewForEntityIncludingAttributes(CModel model, CEntity entity)
		{
			CView view = new CView();
			view.EntityName = entity.Name;
			view.Name = NewViewName(view.EntityName);
			view.AddAllFromAttributes(model);
			Views.Add(view);
			return view;
		}

		public CView NewViewForEntity(CModel model, CEntity entity)
		{
			CView view = new CView();
			view.EntityName = entity.Name;
			// Example: entity "Order" gives "VOrder", or "VOrder1" if that name is taken.
			view.Name = NewViewName("V" + view.EntityName);
			view.AddIDAttribute(model, null);
			Views.Add(view);
			return view;
		}

		public CInterface NewInterfaceForEntity(CModel model, CEntity entity)
		{
			CInterface newInterface = new CInterface();
			// The interface is given a unique "I"-prefixed name and added to the list before
			// ImplementEntity fills it.
			newInterface.Name = NewInterfaceName("I" + entity.Name);
			Interfaces.Add(newInterface);
			newInterface.ImplementEntity(model, entity);
			return newInterface;
		}

		public CInterface NewInterfaceForView(CModel model, CView view)
		{
			CInterface newInterface = new CInterface();
			newInterface.Name = NewInterfaceName("I" + view.Name);
			Interfaces.Add(newInterface);
			newInterface.AddViewMethod(model, view);
			return newInterface;
		}

		public void UpdateAllInterfaces(CModel model)
		{
			foreach (CInterface interf in Interfaces)
			{
				interf.UpdateAllMethods(model);
			}
		}

		/// <summary>
		/// Any dirty view or interface makes the whole container dirty; otherwise the saved counts
		/// decide.
		/// </summary>
		public override bool IsDirty()
		{
			foreach (CView view in Views)
			{
				if (view.IsDirty())
				{
					return true;
				}
			}

			foreach (CInterface interf in Interfaces)
			{
				if (interf.IsDirty())
				{
					return true;
				}
			}
			return DirtyContainer(null);
		}

		override public CModelElement GetParent(CModel model)
		{
			if (m_parent == null && ((object)model.Publish == (object)this))
			{
				m_parent = model;
				return m_parent;
			}
			else
			{
				return m_parent;
			}
		}

		/// <summary>
		/// A null argument only queries, and sets Dirty when either count changed. A value sets
		/// Dirty and records both counts.
		/// </summary>
		private bool DirtyContainer(bool? dirty)
		{
			if (dirty == null)
			{
				if (_nViews != Views.Count ||
					_nInterfaces != Interfaces.Count)
				{
					Dirty = true;
				}
			}
			else
			{
				_nViews = Views.Count;
				_nInterfaces = Interfaces.Count;
				Dirty = dirty == null ? false : dirty.Value;
			}
			return Dirty;
		}
	}
}
