/*
 * Keeps the model's list of applications and loads and saves it as a lannenex:applications
 * element, handing each child to CApplication. It also creates, renames and deletes entries,
 * checking names against the list. Dirtiness combines each application's own flag with a stored
 * item count, so adding or removing entries marks the container dirty without any setter. Rename
 * and delete fire a model event before changing the name or the list.
 */
namespace LANNENEX.Engine
{
	using System;
	using System.Xml;
	using System.Collections.Generic;

	public class CApplications : CModelElement
	{
		public List<CApplication> Applications
		{
			get { return m_applications; }
			set { m_applications = value; Dirty = true; }
		}
		override
		public void FromXML(CXmlReader reader, XmlNode node)
		{
			if (node.Name.CompareTo("lannenex:applications") != 0 || node.NodeType != XmlNodeType.Element)
				throw new CModelException(GetType().Name + ": node of wrong type: " + node.NodeType.ToString() + " " + node.Name);

			foreach (XmlNode child in node.ChildNodes)
			{
				if (child.NodeType == XmlNodeType.Element)
				{
					switch (child.Name)
					{
						case "lannenex:application":
							{
								CApplication newApplication = new CApplication();
								// The application is added before it parses, so one whose FromXML
								// throws stays in the list.
								Applications.Add(newApplication);
								newApplication.FromXML(reader, child);
							}
							break;

						default:
							reader.Raise(GetType().Name + ": unknown element " + child.Name + " in " + node.Name + "!");
							break;
					}
				}
			}
			DirtyContainer(false);
		}
		override
		public void ToXML(CXmlWriter writer)
		{
			writer.WriteStartElement("lannenex:applications");
			foreach (CApplication application in Applications)
				application.ToXML(writer);
			writer.WriteEndElement();
			DirtyContainer(false);
		}
		override
		public void SendEvent(CModelEvent modelEvent)
		{
			foreach (CApplication application in Applications)
				application.OnEvent(modelEvent);
		}
		public string NewApplicationName(string wantedName)
		{
			// Candidates are the base, then base1, base2 and so on; with no wanted name and
			// Application and Application1 taken, the result is Application2.
			string newName = wantedName == null || wantedName == string.Empty ? "Application" : wantedName;
			int n = 0;
			while (Applications.Find((new CModelFinder(newName)).FindApplication) != null)
			{
				n += 1;
				newName = (wantedName == null || wantedName == string.Empty ? "Application" : wantedName) + n.ToString();
			}
			return newName;
		}
		public CApplication NewApplication(string wantedName)
		{
			CApplication application = new CApplication(NewApplicationName(wantedName));
			Applications.Add(application);
			return application;
		}
		public void RenameApplication(CModel model, CApplication application, string newApplicationName)
		{
			if (application != null)
			{
				if (Applications.Find((new CModelFinder(newApplicationName)).FindApplication) != null)
					throw new CModelException(GetType().Name + ": name collision, " + newApplicationName + " already exists!");
				// The event fires while the application still has its old name.
				model.FireEvent(new CRenameApplicationEvent(application, newApplicationName));
				application.Name = newApplicationName;
			}
		}
		public void DeleteApplication(CModel model, CApplication application)
		{
			if (application != null)
			{
				model.FireEvent(new CDeleteApplicationEvent(application));
				Applications.Remove(application);
			}
		}
		override
		public CModelElement GetParent(CModel model)
		{
			// A parent is set only when this instance is the model's Applications container;
			// otherwise the cached value, possibly null, is returned.
			if (m_parent == null && model.Applications == this)
			{
				m_parent = model;
				return m_parent;
			}
			return m_parent;
		}
		override
		public bool IsDirty()
		{
			foreach (CApplication application in Applications)
				if (application.IsDirty())
					return true;
			return DirtyContainer(null);
		}

		/// <summary>
		/// With null it only checks, setting Dirty when the count differs from the snapshot and
		/// never clearing it; with a value it retakes the snapshot and sets Dirty to that value.
		/// </summary>
		bool DirtyContainer(bool? dirty)
		{
			if (dirty == null)
			{
				if (_nApplications != Applications.Count)
					Dirty = true;
			}
			else
			{
				_nApplications = Applications.Count;
				Dirty = dirty ?? false;
			}
			return Dirty;
		}

		List<CApplication> m_applications = new List<CApplication>();
		int _nApplications;
	}
}
