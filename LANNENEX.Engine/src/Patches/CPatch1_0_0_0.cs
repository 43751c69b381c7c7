using System.Collections.Generic;

namespace LANNENEX.Engine.Patches
{
	public struct SExtendInfo
	{
		public bool _hasID;
		public string _extendWithName;
		public bool _isView;

		public SExtendInfo(bool hasID, string extendWithName, bool isView)
		{
			_hasID = hasID;
			_extendWithName = extendWithName;
			_isView = isView;
		}
	}


	public class CPatch1_0_0_0 : CPatchBase
	{
		public CPatch1_0_0_0() : base("1.0.0.0")
		{ }

		public override bool NeedsPatching(string modelEngineVersion, string currentEngineVersion)
		{
			return base.NeedsPatching(modelEngineVersion, currentEngineVersion);
		}

		public override void PreLoadPatch(System.Xml.XmlDocument document)
		{
			// Runs first so views get their ID attributes before view method returns are
			// rewritten.
			AddViewReturnIDs(document);
			ChangeParameterExtendWithRelations(document);
		}

		public override void PostLoadPatch(CModel model)
		{
			base.PostLoadPatch(model);
		}

		protected void ChangeParameterExtendWithRelations(System.Xml.XmlDocument document)
		{
			System.Xml.XmlNamespaceManager manager = Manager(document);

			foreach (System.Xml.XmlNode viewMethodNode in document.SelectNodes("//lannenex:viewMethod", manager))
			{
				// Only view methods that name a view are rewritten; others keep their return
				// elements.
				if (viewMethodNode.SelectSingleNode("./lannenex:viewName", manager) == null)
					continue;

				//this is a view with multiple representation
				//let's fix the relations
				foreach (System.Xml.XmlNode returnNode in viewMethodNode.SelectNodes("./lannenex:returnSet/lannenex:return", manager))
				{
					System.Xml.XmlNode idNode = returnNode.SelectSingleNode("./lannenex:isID", manager);
					System.Xml.XmlNode extendWithNode = returnNode.SelectSingleNode("./lannenex:extendWithName", manager);

					//replace the isID and the extendWithName elements by an attributeName element
					//holding the ID of the extend with
					if ((idNode != null) && (extendWithNode != null))
					{
						System.Xml.XmlElement attrNode = document.CreateElement("lannenex:attributeName", manager.LookupNamespace("lannenex"));
						// The new attribute name is the extend-with name plus "ID", e.g.
						// "Customer" becomes "CustomerID".
						attrNode.InnerText = extendWithNode.InnerText + "ID";

						// The replacement takes the isID element's place, so element order is
						// kept.
						returnNode.ReplaceChild(attrNode, idNode);
						returnNode.RemoveChild(extendWithNode);

					}
				}
			}
		}

		protected void AddViewReturnIDs(System.Xml.XmlDocument document)
		{
			System.Xml.XmlNamespaceManager manager = Manager(document);

			//first we will need to insert a return ID attribute in all the view
			foreach (System.Xml.XmlNode viewNode in document.SelectNodes("//lannenex:view", manager))
			{
				//determine the extendWith that does not have return ID defined
				List<SExtendInfo> lstInfo = new List<SExtendInfo>();
				// The entry for the view itself, with a null extend-with name, is checked first.
				lstInfo.Add(GetExtendInfo(manager, viewNode, null));
				foreach (System.Xml.XmlNode extendWithNode in viewNode.SelectNodes("./lannenex:extendWith", manager))
				{
					lstInfo.Add(GetExtendInfo(manager, viewNode, extendWithNode));
				}

				foreach (SExtendInfo info in lstInfo)
				{
					if (!info._hasID)
						InsertIDNode(manager, document, viewNode, info);
				}
			}
		}

		/// <summary>
		/// Reports whether the view, or one of its extend-withs, already has an ID attribute.
		/// </summary>
		protected SExtendInfo GetExtendInfo(System.Xml.XmlNamespaceManager manager, System.Xml.XmlNode viewNode, System.Xml.XmlNode extendWithNode)
		{
			bool hasID = false;
			string curEW = null;
			bool isView = false;

			//determine if this return node is defined
			//is it the node itself?
			if (extendWithNode != null)
			{
				// Assumes every extendWith element has a name child; without one this throws.
				curEW = extendWithNode.SelectSingleNode("./lannenex:name", manager).InnerText;
				isView = extendWithNode.SelectSingleNode("./lannenex:viewName", manager) != null;

				// The name is pasted into the XPath unescaped, so a name holding an apostrophe
				// breaks the query.
				foreach (System.Xml.XmlNode attrNode in viewNode.SelectNodes("./lannenex:viewAttribute[lannenex:extendWithName='" + curEW + "']", manager))
				{
					//a non-view has the id when there is no attribute name, a view when it is 'ID'
					if ((!isView && (attrNode.SelectSingleNode("./lannenex:attributeName", manager) == null)) ||
						(isView && (attrNode.SelectSingleNode("./lannenex:attributeName[.='ID']", manager) != null)))
					{
						hasID = true;
						break;
					}
				}
			}
			else
			{
				//the node itself
				foreach (System.Xml.XmlNode attrNode in viewNode.SelectNodes("./lannenex:viewAttribute", manager))
				{
					//if it has extendWithName or attribute name
					//we do not consider this return node
					if ((attrNode.SelectSingleNode("./lannenex:extendWithName", manager) == null)
						&& (attrNode.SelectSingleNode("./lannenex:attributeName", manager) == null))
					{
						// An attribute with neither an extendWithName nor an attributeName is the
						// view's own ID.
						hasID = true;
						break;
					}
				}
			}

			return new SExtendInfo(hasID, curEW, isView);
		}



		/// <summary>
		/// Adds an ID viewAttribute where GetExtendInfo found none; if no anchor element exists,
		/// nothing is inserted.
		/// </summary>
		protected void InsertIDNode(System.Xml.XmlNamespaceManager manager, System.Xml.XmlDocument document, System.Xml.XmlNode viewNode, SExtendInfo info)
		{
			if (info._extendWithName == null)
			{
				//after the name element
				System.Xml.XmlNode firstNode = viewNode.SelectSingleNode("./lannenex:name", manager);
				if (firstNode != null)
				{
					viewNode.InsertAfter(NewIDAttr(document, null, null), firstNode);
				}
			}
			else
			{
				//an extend with or a view jump
				System.Xml.XmlNode insertNode = viewNode.SelectSingleNode("./lannenex:viewAttribute[lannenex:extendWithName='" + info._extendWithName + "']", manager);
				if (insertNode != null)
				{
					//insert before this node
					viewNode.InsertBefore(NewIDAttr(document, info._extendWithName, info._isView ? "ID" : null), insertNode);
				}
				else
				{
					//insert before the first extend with node
					insertNode = viewNode.SelectSingleNode("./lannenex:extendWith", manager);
					if (insertNode != null)
					{
						viewNode.InsertBefore(NewIDAttr(document, info._extendWithName, info._isView ? "ID" : null), insertNode);
					}
				}
			}
		}

		protected System.Xml.XmlNode NewIDAttr(System.Xml.XmlDocument document, string extendWithName, string attributeName)
		{
			string ns = Manager(document).LookupNamespace("lannenex");
			System.Xml.XmlElement newAttribute = document.CreateElement("lannenex:viewAttribute", ns);
			System.Xml.XmlElement nameNode = document.CreateElement("lannenex:name", ns);

			// A null extend-with name gives the view's own "ID"; otherwise e.g. "OrderID".
			nameNode.InnerText = (extendWithName != null ? extendWithName : "") + "ID";
			newAttribute.AppendChild(nameNode);

			if (extendWithName != null)
			{
				System.Xml.XmlElement extendWithNameNode = document.CreateElement("lannenex:extendWithName", ns);
				extendWithNameNode.InnerText = extendWithName;
				newAttribute.InsertAfter(extendWithNameNode, nameNode);

				if (attributeName != null)
				{
					System.Xml.XmlElement attrNode = document.CreateElement("lannenex:attributeName", ns);
					attrNode.InnerText = attributeName;
					newAttribute.InsertAfter(attrNode, extendWithNameNode);
				}
			}

			return newAttribute;
		}
	}
}
