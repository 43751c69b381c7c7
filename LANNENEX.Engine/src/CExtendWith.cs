using System;
using System.Collections.Generic;
using System.Xml;

namespace LANNENEX.Engine
{
    /// <summary>
    /// This class implements a view extension
    /// </summary>
    public class CExtendWith : CModelElement
    {
        // private data members
        private string              m_name = string.Empty;
        /// <summary>
        /// Null, not empty, marks an absent reference for the four reference names, so FromXML can
        /// detect a repeated element and ToXML can omit one that was never read or set.
        /// </summary>
        private string              m_relationName = null;
        private string              m_nodeName = null;
        private string              m_specializationName = null;
        private string              m_viewName = null;
        private bool                m_mandatory = false;

        // published attributes of this class
        public string Name { get { return m_name; } set { m_name = value; Dirty = true; } }
        public string RelationName { get { return m_relationName; } set { m_relationName = value; Dirty = true; } }
        public string SpecializationName { get { return m_specializationName; } set { m_specializationName = value; Dirty = true; } }
        public string NodeName { get { return m_nodeName; } set { m_nodeName = value; Dirty = true; } }
        public string ViewName { get { return m_viewName; } set { m_viewName = value; Dirty = true; } }
        public bool Mandatory { get { return m_mandatory; } set { m_mandatory = value; Dirty = true; } }

        // suggest a name
        public string SuggestName(CModel model)
        {
            // The view name wins over the node name, and the entity's own name is only the
            // fallback; GetEntity throws when no relation, specialization or containing view
            // yields an entity.
            if(ViewName != null)
                return ViewName;
            if(RelationName != null && NodeName != null)
                return NodeName;
            return GetEntity(model).Name;
        }

        /// <summary>
        /// Read view extension from an XML node
        /// </summary>
        /// <param name="reader">XML reader</param>
        /// <param name="node">node to read from</param>
        /// <exception cref="CModelException"/>
        public override void FromXML(CXmlReader reader, XmlNode node)
        {
            // ensure it's an extendWith node
            if (node.Name.CompareTo("lannenex:extendWith") != 0 || node.NodeType != XmlNodeType.Element)
            {
                throw new CModelException(GetType().Name + ": node of wrong type: " + node.NodeType.ToString() + " " + node.Name);
            }

            // read all child nodes
            foreach (XmlNode childNode in node.ChildNodes)
            {
                if (childNode.NodeType == XmlNodeType.Element)
                {
                    switch (childNode.Name)
                    {
                        case "lannenex:name":                   // the extending entity's name
                            // Name starts empty rather than null, so a repeated lannenex:name is
                            // detected by comparing with the empty string.
                            if (Name != string.Empty)
                                throw new CModelException(GetType().Name + ": multiple occurances of " + childNode.Name + " in " + node.Name + "!");
                            Name = childNode.InnerText;
                            break;
                        case "lannenex:relationName":           // the name of a relation that has the extending entity as one entity
                            if (RelationName != null)
                                throw new CModelException(GetType().Name + ": multiple occurances of " + childNode.Name + " in " + node.Name + "!");
                            RelationName = childNode.InnerText;
                            break;
                        case "lannenex:specializationName":     // name of a specialization that should be extended
                            if (SpecializationName != null)
                                throw new CModelException(GetType().Name + ": multiple occurances of " + childNode.Name + " in " + node.Name + "!");
                            SpecializationName = childNode.InnerText;
                            break;
                        case "lannenex:nodeName":               // the relation's node name referring to it
                            if (NodeName != null)
                                throw new CModelException(GetType().Name + ": multiple occurances of " + childNode.Name + " in " + node.Name + "!");
                            NodeName = childNode.InnerText;
                            break;
                        case "lannenex:viewName":               // the name of a view that should be extended
                            if (ViewName != null)
                                throw new CModelException(GetType().Name + ": multiple occurances of " + childNode.Name + " in " + node.Name + "!");
                            ViewName = childNode.InnerText;
                            break;
                        // Mandatory has no duplicate check, so the last occurrence wins.
                        case "lannenex:mandatory":              // indicates whether the embracing view instance should be retained if extendWith-instance doesn't exist
                            Mandatory = BoolInnerText(childNode);
                            break;
                        default:
                            // Unknown elements are reported through the reader instead of thrown,
                            // so the rest of the element is still read.
                            reader.Raise(GetType().Name + ": unknown element " + childNode.Name + " in " + node.Name + "!");
                            break;
                    }
                }
            }

            // check name and extension (either relation and node names or specialization name must be given)
            if (Name == string.Empty)
                throw new CModelException(GetType().Name + ": element lannenex:name missing or empty");
            // Valid combinations are relation plus node, a specialization, or a view; a relation
            // name without a node name counts as no reference at all.
            if ((RelationName == null || NodeName == null) && (SpecializationName == null && ViewName == null))
                throw new CModelException(GetType().Name + ": element lannenex:extendWith doesn't refer to any relation (or specialization)!");

            // Dirty is reset last because every setter called while reading marks the element as
            // changed.
            Dirty = false;
        }

        /// <summary>
        /// Write model to an XML stream
        /// </summary>
        /// <param name="writer">stream to write to</param>
        public override void ToXML(CXmlWriter writer)
        {
            writer.WriteStartElement("lannenex:extendWith");
            // Name is always written, while absent reference names are skipped so that a reload
            // restores them as null.
            writer.WriteElementString("lannenex:name", Name);
            if (RelationName != null)
                writer.WriteElementString("lannenex:relationName", RelationName);
            if (NodeName != null)
                writer.WriteElementString("lannenex:nodeName", NodeName);
            if (SpecializationName != null)
                writer.WriteElementString("lannenex:specializationName", SpecializationName);
            if (ViewName != null)
                writer.WriteElementString("lannenex:viewName", ViewName);
            // Boolean.ToString writes "True" or "False", which BoolInnerText must accept when the
            // file is read back.
            writer.WriteElementString("lannenex:mandatory", Mandatory.ToString());
            writer.WriteEndElement();

            Dirty = false;
        }

        /// <summary>
        /// Write model to a HTML stream
        /// </summary>
        /// <param name="writer">stream to write to</param>
        public override void ToDocument(CHtmlWriter writer)
        {
            // A mandatory extension is documented as an inner join, an optional one as a left
            // outer join.
            if (Mandatory)
                writer.WriteLine("<b>Mandatory</b> (<code>JOIN</code>)<br/>");
            else
                writer.WriteLine("<b>Optional</b> (<code>LEFT OUTER JOIN</code>)<br/>");
            if (ViewName != null)
            {
                writer.Write("References view <a href=\"#view." + ViewName + "\">" + ViewName + "</a>");
                if (RelationName != null && NodeName != null)
                    writer.WriteLine(" using node " + NodeName + " of relation " + RelationName);
            }
            else
            {
                // GetEntity can throw here when no reference resolves, which aborts the
                // documentation output.
                CEntity refEntity = GetEntity(writer.Model);
                if (refEntity != null)
                {
                    writer.Write("References entity <a href=\"#entity." + refEntity.Name + "\">" + refEntity.Name + "</a>");
                    if (RelationName != null && NodeName != null)
                        writer.WriteLine(" using node " + NodeName + " of relation " + RelationName);
                    else if (SpecializationName != null)
                        writer.WriteLine(" using specialization " + SpecializationName);
                }
            }
        }

        /// <summary>
        /// Relink this extended attribute if the relation node has been replaced entirely but kepts its name
        /// </summary>
        /// <param name="modelEvent">an RelinkNodeEvent instance</param>
        protected override void OnRelinkNodeEvent(CModelEvent modelEvent)
        {
            CRelinkNodeEvent evnt = (CRelinkNodeEvent)modelEvent;
            CNode node = (CNode)evnt.Element;
            CRelation relation = evnt.Model.Snapshot.Relations.Find(new CModelFinderByRef(node).FindRelationByNode);

            // NodeName and the relation found by node are checked for null first, so an extension
            // that refers only to a view or a specialization is skipped here.
            if (NodeName != null && relation != null &&
                NodeName.CompareTo(node.Name) == 0 &&
                relation.Name.CompareTo(RelationName) == 0)
            {
                // The relink event is fired before ViewName is cleared, so its listeners still see
                // the old reference.
                modelEvent.Model.FireEvent(new CRelinkExtendWithEvent(this, evnt.NewEntity));
                ViewName = null;
            }
        }

        /// <summary>
        /// This view's extended view has been renamed !
        /// </summary>
        /// <param name="modelEvent">an RenameEntityEvent instance</param>
        protected override void OnRenameEntityEvent(CModelEvent modelEvent)
        {
            CRenameEntityEvent evnt = (CRenameEntityEvent)modelEvent;
            CEntity entity = (CEntity)evnt.Element;
            // Only an extension that takes its name from the entity itself, through neither a view
            // nor a node, follows the entity rename.
            if (entity == TryGetEntity(modelEvent.Model) &&
                Name.CompareTo(entity.Name) == 0 &&
                ViewName == null &&
                NodeName == null)
            {
                // The rename event is fired before Name changes, so its listeners still see the
                // old name.
                modelEvent.Model.FireEvent(new CRenameExtendWithEvent(this, evnt.NewName));
                Name = evnt.NewName;
            }
        }

        /// <summary>
        /// Rename an extension using a specialization
        /// </summary>
        /// <param name="modelEvent">an RenameSpecializationEvent instance</param>
        protected override void OnRenameSpecializationEvent(CModelEvent modelEvent)
        {
            if (SpecializationName != null)
            {
                CRenameSpecializationEvent evnt = (CRenameSpecializationEvent)modelEvent;
                CSpecialization specialization = (CSpecialization)evnt.Element;
                if (SpecializationName.CompareTo(specialization.Name) == 0)
                    SpecializationName = evnt.NewName;
            }
        }

        /// <summary>
        /// Rename the relation referred to this extended view
        /// </summary>
        /// <param name="modelEvent">an RenameRelationEvent instance</param>
        protected override void OnRenameRelationEvent(CModelEvent modelEvent)
        {
            // Only extensions that go through a relation node care about relation renames.
            if (NodeName != null && RelationName != null)
            {
                CRenameRelationEvent evnt = (CRenameRelationEvent)modelEvent;
                CRelation relation = (CRelation)evnt.Element;
                if (RelationName.CompareTo(relation.Name) == 0)
                    RelationName = evnt.NewName;
            }
        }

        /// <summary>
        /// Rename the node referred to this extended view
        /// </summary>
        /// <param name="modelEvent">an RenameNodeEvent instance</param>
        protected override void OnRenameNodeEvent(CModelEvent modelEvent)
        {
            if (NodeName != null && RelationName != null)
            {
                CRenameNodeEvent evnt = (CRenameNodeEvent)modelEvent;
                CNode node = (CNode)evnt.Element;
                CRelation relation = (CRelation)evnt.Parent;
                if (NodeName.CompareTo(node.Name) == 0 &&
                    relation.Name.CompareTo(RelationName) == 0)
                {
                    // The extension's name follows the node only while it still equals the node
                    // name and no view name takes precedence, matching SuggestName.
                    if (Name.CompareTo(NodeName) == 0 && ViewName == null)
                    {
                        modelEvent.Model.FireEvent(new CRenameExtendWithEvent(this, evnt.NewName));
                        Name = evnt.NewName;
                    }
                    // The node reference is renamed even when the extension's own name was chosen
                    // freely.
                    NodeName = evnt.NewName;
                }
            }
        }

        /// <summary>
        /// Rename the view referred to by this extended view
        /// </summary>
        /// <param name="modelEvent">an RenameViewEvent instance</param>
        protected override void OnRenameViewEvent(CModelEvent modelEvent)
        {
            if (ViewName != null)
            {
                CRenameViewEvent evnt = (CRenameViewEvent)modelEvent;
                CView view = (CView)evnt.Element;
                if (ViewName.CompareTo(view.Name) == 0)
                {
                    // The name follows only when it still equals the view name, so a name chosen
                    // freely is kept.
                    if (Name.CompareTo(ViewName) == 0)
                    {
                        modelEvent.Model.FireEvent(new CRenameExtendWithEvent(this, evnt.NewName));
                        Name = evnt.NewName;
                    }
                    ViewName = evnt.NewName;
                }
            }
        }

        /// <summary>
        /// Try get entity used befor commit to avoid breaking change events to crash
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public CEntity TryGetEntity(CModel model)
        {
            // GetEntity throws when nothing resolves, which happens while the model is still being
            // edited and not yet committed; null is returned instead.
            try
            {
                return GetEntity(model);
            }
            catch (CModelException)
            {
                return null;
            }
        }

        /// <summary>
        /// Get entity by traversing a relation / specialziation (!!! used also after commit)
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public CEntity GetEntity(CModel model)
        {
            // search specified relation and node
            if (RelationName != null && NodeName != null)
            {
                // The node name has to match one of the two ends of the relation; if neither
                // matches, control falls through to the exception.
                CRelation relation = model.Snapshot.Relations.Find(new CModelFinder(RelationName).FindRelation);
                if (relation != null && relation.Node1.Name.CompareTo(NodeName) == 0)
                    return model.Snapshot.Entities.Find(new CModelFinder(relation.Node1.EntityName).FindEntity);
                if (relation != null && relation.Node2.Name.CompareTo(NodeName) == 0)
                    return model.Snapshot.Entities.Find(new CModelFinder(relation.Node2.EntityName).FindEntity);
            }
            // search specified specialization
            else if (SpecializationName != null)
            {
                // A specialization resolves to its super entity.
                CSpecialization specialization = model.Snapshot.Specializations.Find(new CModelFinder(SpecializationName).FindSpecialization);
                if (specialization != null)
                    return model.Snapshot.Entities.Find(new CModelFinder(specialization.SuperEntity).FindEntity);
            }
            // search containing view
            else
            {
                // find the extending model element en return it's entity
                CView view = model.Publish.Views.Find(new CModelFinderByRef(this).FindViewByExtendWith);
                if (view != null)
                {
                    return model.Snapshot.Entities.Find(new CModelFinder(view.EntityName).FindEntity);
                }
            }

            // no adequate entity was found, this must not occur once the model is commited !
            throw new CModelException(GetType().Name + ": no extending entity defined!");
        }

        /// <summary>
        /// Try geting view befor commit to avoid breaking change events to crash
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public CView TryGetView(CModel model)
        {
            try
            {
                // GetView throws only when ViewName is null; a view name that finds no view yields
                // null without an exception.
                return GetView(model);
            }
            catch (CModelException)
            {
                return null;
            }
        }

        /// <summary>
        /// get view (!!! used also after comit)
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public CView GetView(CModel model)
        {
            // ckeck if it refers to a view
            if (ViewName != null)
            {
                // return view
                return model.Publish.Views.Find(new CModelFinder(ViewName).FindView);
            }

            // no adequate entity was found, this must not occur once the model is commited !
            throw new CModelException(GetType().Name + ": no extending view defined!");
        }

        /// <summary>
        /// get view attributes (!!! used also after comit)
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public List<CViewAttribute> GetViewAttributes(CModel model)
        {
            // ckeck if it refers to a view
            if (ViewName != null)
            {
                // return view's attrbiutes
                return model.Publish.Views.Find(new CModelFinder(ViewName).FindView).ViewAttributes;
                
            }

            // no adequate entity was found, this must not occur once the model is commited !
            throw new CModelException(GetType().Name + ": no view attributes, no extending view defined!");
        }

        /// <summary>
        /// get name of the id attribute defined either in the referred entity or view
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string GetIDAttributeName(CModel model)
        {
            // if referring to a view, search view for id attribute usage
            if (ViewName != null)
            {
                // When the view has no ID attribute, lookup falls back to the entity behind the
                // extension.
                CView destView = TryGetView(model);
                if (destView != null)
                {
                    CViewAttribute viewID = destView.GetIDAttribute(model);
                    if (viewID != null)
                        return viewID.Name;
                }
            }

            // get the referred entity
            CEntity destEntity = TryGetEntity(model);
            if (destEntity != null)
                return destEntity.IDName;

            // Returned as the literal attribute name when neither a view nor an entity gives one.
            return "Unknown";
        }

        /// <summary>
        /// Return the entity that is source of either the specified attribute or the
        /// most top-level entity in case of no specified attribute
        /// </summary>
        /// <param name="model">the to be used model</param>
        /// <param name="attributeName">the attribute to find the source entity for or null for the top-level entity</param>
        /// <returns>the entity</returns>
        public CEntity SourceEntity(CModel model, string attributeName)
        {
            if (ViewName != null)
            {
                CView view = GetView(model);
                // A null attribute name asks for the view's own entity; otherwise the search
                // follows the named view attribute down its chain.
                if (attributeName == null)
                    return model.Snapshot.Entities.Find(new CModelFinder(view.EntityName).FindEntity);
                else
                    return view.ViewAttributes.Find(new CModelFinder(attributeName).FindViewAttribute).SourceEntity(model, view);
            }
            else
                return GetEntity(model);
        }

        /// <summary>
        /// Return the entity mandatoryness of either the specified attribute or the most top-level entity in case of no specified attribute in conjunction with this extension
        /// </summary>
        /// <param name="model">the to be used model</param>
        /// <param name="attributeName">the attribute to find the source entity for or null for the top-level entity</param>
        /// <returns>true in case of mandatory</returns>
        public bool SourceEntityMandatory(CModel model, string attributeName)
        {
            // An optional extension makes everything reached through it optional, so deeper
            // attributes are checked only when this one is mandatory.
            if (!Mandatory)
                return false;
            else if (ViewName != null)
            {
                CView view = GetView(model);
                if (attributeName == null)
                    return Mandatory;
                else
                    return view.ViewAttributes.Find(new CModelFinder(attributeName).FindViewAttribute).SourceEntityMandatory(model, view);
            }
            else
                return Mandatory;
        }

        /// <summary>
        /// Find the source of a view attribute
        /// </summary>
        /// <param name="model"></param>
        /// <param name="attributeName">viewattribute to get source attribute for</param>
        /// <returns></returns>
        public CAttribute SourceAttribute(CModel model, string attributeName)
        {
            // only for existing attributes might a corresponding attribute in the entity or view exist, we ignore ids here (special)
            if (attributeName != null)
            {
                // in case extending a view, it's attribute can be followed
                if (ViewName != null)
                {
                    CView view = GetView(model);
                    // An unknown attribute name gives a null from Find and then a
                    // NullReferenceException on this call.
                    return view.ViewAttributes.Find(new CModelFinder(attributeName).FindViewAttribute).SourceAttribute(model, view);
                }

                // or the extended entity's one, if not
                else
                {
                    CEntity entity = GetEntity(model);
                    // Returns null when the entity has no attribute of that name.
                    return entity.Attributes.Find(new CModelFinder(attributeName).FindAttribute);
                }
            }

            // no input / no output
            return null;
        }

        /// <summary>
        /// Include this extending dependency's copy dependencies
        /// </summary>
        /// <param name="model"></param>
        /// <param name="copyList"></param>
        public override void ToCopy(CModel model, List<CModelElement> copyList)
        {
            // The referenced relation and view are added to the copy list so that a copy of this
            // element still resolves its references.
            if (!string.IsNullOrEmpty(RelationName))
                model.Snapshot.Relations.Find(new CModelFinder(RelationName).FindRelation).ToCopy(model, copyList);
            if (!string.IsNullOrEmpty(ViewName))
                GetView(model).ToCopy(model, copyList);
        }

        /// <summary>
        /// The owning view is searched once by reference and then cached; if no view holds this
        /// element, null is returned and the search repeats on the next call.
        /// </summary>
        public override CModelElement GetParent(CModel model)
        {
            if (m_parent == null)
            {
                foreach (CView view in model.Publish.Views)
                {
                    if (view.Extenders.Find(new CModelFinderByRef(this).FindExtendWith) != null)
                    {
                        m_parent = view;
                        return m_parent;
                    }
                }
            }
            return m_parent;
        }
    }
}
