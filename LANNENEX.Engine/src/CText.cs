using System;
using System.Collections.Generic;
using System.Xml;

namespace LANNENEX.Engine
{

    /// <summary>
    /// Fields are public and mutable; the rename handlers change name in place on the link objects
    /// held in Links.
    /// </summary>
    public class CTextLink
    {
        public ETextLink type;
        public string name;
    }

    public class CText : CModelElement
    {
        /// <summary>
        /// Each constructed text gets its own GUID until FromXML or ReassignID replaces it.
        /// </summary>
        private string                  m_textID = Guid.NewGuid().ToString();    // PK
        private string                  m_title = string.Empty;                 // optional title of text entry
        private string                  m_text = string.Empty;                  // the documentation as free form text
        private List<CTextLink>         m_links = new List<CTextLink>();       // links to Entity/View/Interface/Relation/Specialization

        public string TextID        { get { return m_textID; } }
        public string Title         { get { return m_title; } 
                                       set { m_title = value; Dirty = true; } }
        public string Text          { get { return m_text; } 
                                      set { m_text = value; Dirty = true; } }
        /// <summary>
        /// The setter stores the given list itself, not a copy.
        /// </summary>
        public List<CTextLink> Links { get { return m_links; }
                                       set { m_links = value; Dirty = true; } }

        public override void FromXML(CXmlReader reader, XmlNode node)
        {
            if (node.Name.CompareTo("lannenex:text") != 0
                || node.NodeType != XmlNodeType.Element)
                throw new CModelException(GetType().Name + ": node isn't a lannenex:text element!");
            // Links read here are appended to whatever Links already holds, because the list is
            // not cleared first.
            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.NodeType == XmlNodeType.Element)
                {
                    switch(child.Name)
                    {
                        case "lannenex:textID": 
                            // Written to the field directly, because TextID has no setter. A file
                            // without lannenex:textID keeps the GUID made at construction.
                            m_textID = child.InnerText; break;
                        case "lannenex:title": 
                            Title = child.InnerText; break;
                        case "lannenex:text": 
                            Text = child.InnerText; break;
                        case "lannenex:entityName": 
                            Links.Add(new CTextLink() { name = child.InnerText, type = ETextLink.Entity }); break;
                        case "lannenex:viewName": 
                            Links.Add(new CTextLink() { name = child.InnerText, type = ETextLink.View }); break;
                        case "lannenex:interfaceName": 
                            Links.Add(new CTextLink() { name = child.InnerText, type = ETextLink.Interface }); break;
                        case "lannenex:relationName": 
                            Links.Add(new CTextLink() { name = child.InnerText, type = ETextLink.Relation }); break;
                        case "lannenex:specializationName": 
                            Links.Add(new CTextLink() { name = child.InnerText, type = ETextLink.Specialization }); break;
                        default:
                            reader.Raise(GetType().Name + ": unknown element " + child.Name + " in " + node.Name + "!"); break;
                    }
                }
            }

            // The setters used above marked the text dirty; clearing here marks a loaded text as
            // unchanged.
            Dirty = false;
        }

        public override void ToXML(CXmlWriter writer)
        {
            writer.WriteStartElement("lannenex:text");
            writer.WriteElementString("lannenex:textID", this.TextID);
            writer.WriteElementString("lannenex:title", this.Title);
            writer.WriteElementString("lannenex:text", this.Text);
            // A link whose type is not one of these five cases writes no element.
            foreach (CTextLink link in Links)
            {
                switch(link.type)
                {
                    case ETextLink.Entity: writer.WriteElementString("lannenex:entityName", link.name); break;
                    case ETextLink.View: writer.WriteElementString("lannenex:viewName", link.name); break;
                    case ETextLink.Interface: writer.WriteElementString("lannenex:interfaceName", link.name); break;
                    case ETextLink.Relation: writer.WriteElementString("lannenex:relationName", link.name); break;
                    case ETextLink.Specialization: writer.WriteElementString("lannenex:specializationName", link.name); break;
                }
            }
            writer.WriteEndElement();

            Dirty = false;
        }

        /// <summary>
        /// Encoding runs before the replacements, so the inserted &lt;br/&gt; and &amp;nbsp; are
        /// not escaped; "\r" is dropped so "\r\n" gives one break. Example: "a b\r\nc" becomes
        /// "a&amp;nbsp;b&lt;br/&gt;c".
        /// </summary>
        public override void ToDocument(CHtmlWriter writer)
        {
            // Format text with line linefeeds
            string txt = System.Net.WebUtility.HtmlEncode(this.Text).Replace("\r","").Replace("\n","<br/>").Replace(" ","&nbsp;");
            writer.Write("<div class=\"text\">" + txt + "</div>");
        }

        /// <summary>
        /// Compares links with the entity's Name as it is when the handler runs and writes NewName
        /// into each match; the view, interface, relation and specialization handlers below follow
        /// the same pattern for their own link type.
        /// </summary>
        protected override void OnRenameEntityEvent(CModelEvent modelEvent)
        {
            CRenameEntityEvent reEvent = (CRenameEntityEvent)modelEvent;
            CEntity ent = (CEntity)reEvent.Element;
            Links.ForEach( delegate(CTextLink tl) { if(tl.type == ETextLink.Entity && tl.name == ent.Name) tl.name = reEvent.NewName; } );
        }

        protected override void OnRenameViewEvent(CModelEvent modelEvent)
        {
            CRenameViewEvent reEvent = (CRenameViewEvent)modelEvent;
            CView view = (CView)reEvent.Element;
            Links.ForEach(delegate(CTextLink tl) { if (tl.type == ETextLink.View && tl.name == view.Name) tl.name = reEvent.NewName; });
        }

        protected override void OnRenameInterfaceEvent(CModelEvent modelEvent)
        {
            CRenameInterfaceEvent reEvent = (CRenameInterfaceEvent)modelEvent;
            CInterface interf = (CInterface)reEvent.Element;
            Links.ForEach(delegate(CTextLink tl) { if (tl.type == ETextLink.Interface && tl.name == interf.Name) tl.name = reEvent.NewName; });
        }

        protected override void OnRenameRelationEvent(CModelEvent modelEvent)
        {
            CRenameRelationEvent reEvent = (CRenameRelationEvent)modelEvent;
            CRelation relation = (CRelation)reEvent.Element;
            Links.ForEach(delegate(CTextLink tl) { if (tl.type == ETextLink.Relation && tl.name == relation.Name) tl.name = reEvent.NewName; });
        }

        protected override void OnRenameSpecializationEvent(CModelEvent modelEvent)
        {
            CRenameSpecializationEvent reEvent = (CRenameSpecializationEvent)modelEvent;
            CSpecialization specialization = (CSpecialization)reEvent.Element;
            Links.ForEach(delegate(CTextLink tl) { if (tl.type == ETextLink.Specialization && tl.name == specialization.Name) tl.name = reEvent.NewName; });
        }

        /// <summary>
        /// FindAll returns a new list, so removing from Links inside the loop does not change the
        /// list being enumerated; the other delete handlers work the same way.
        /// </summary>
        protected override void OnDeleteEntityEvent(CModelEvent modelEvent)
        {
            CDeleteEntityEvent deEvent = (CDeleteEntityEvent)modelEvent;
            CEntity entity = (CEntity)deEvent.Element;
            foreach (CTextLink tl in Links.FindAll(delegate(CTextLink tlf) { return tlf.type == ETextLink.Entity && tlf.name == entity.Name; }))
                Links.Remove(tl);
        }

        protected override void OnDeleteViewEvent(CModelEvent modelEvent)
        {
            CDeleteViewEvent deEvent = (CDeleteViewEvent)modelEvent;
            CView view = (CView)deEvent.Element;
            foreach (CTextLink tl in Links.FindAll(delegate(CTextLink tlf) { return tlf.type == ETextLink.View && tlf.name == view.Name; }))
                Links.Remove(tl);
        }

        protected override void OnDeleteInterfaceEvent(CModelEvent modelEvent)
        {
            CDeleteInterfaceEvent deEvent = (CDeleteInterfaceEvent)modelEvent;
            CInterface interf = (CInterface)deEvent.Element;
            foreach (CTextLink tl in Links.FindAll(delegate(CTextLink tlf) { return tlf.type == ETextLink.Interface && tlf.name == interf.Name; }))
                Links.Remove(tl);
        }

        protected override void OnDeleteRelationEvent(CModelEvent modelEvent)
        {
            CDeleteRelationEvent deEvent = (CDeleteRelationEvent)modelEvent;
            CRelation relation = (CRelation)deEvent.Element;
            foreach (CTextLink tl in Links.FindAll(delegate(CTextLink tlf) { return tlf.type == ETextLink.Relation && tlf.name == relation.Name; }))
                Links.Remove(tl);
        }

        protected override void OnDeleteSpecializationEvent(CModelEvent modelEvent)
        {
            CDeleteSpecializationEvent deEvent = (CDeleteSpecializationEvent)modelEvent;
            CSpecialization specialization = (CSpecialization)deEvent.Element;
            foreach (CTextLink tl in Links.FindAll(delegate(CTextLink tlf) { return tlf.type == ETextLink.Specialization && tlf.name == specialization.Name; }))
                Links.Remove(tl);
        }

        /// <summary>
        /// Only the name is compared, not the link's type, so any link whose name equals the
        /// element's name counts; an element of an unlisted type returns false.
        /// </summary>
        public bool IsRelated(CModelElement element)
        {
            foreach (CTextLink tl in this.Links)
            {
                if (element is CDrawEntity && (element as CDrawEntity).EntityName == tl.name ||
                    element is CEntity && (element as CEntity).Name == tl.name ||
                    element is CDrawView && (element as CDrawView).ViewName == tl.name ||
                    element is CView && (element as CView).Name == tl.name ||
                    element is CDrawInterface && (element as CDrawInterface).InterfaceName == tl.name ||
                    element is CInterface && (element as CInterface).Name == tl.name ||
                    element is CRelation && (element as CRelation).Name == tl.name ||
                    element is CSpecialization && (element as CSpecialization).Name == tl.name)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Draw elements are linked through the name they carry (EntityName, ViewName,
        /// InterfaceName) with the matching link type; an unlisted element type adds nothing but
        /// still marks the text dirty.
        /// </summary>
        public void Relate(CModelElement element)
        {
            if (!IsRelated(element))
            {
                if (element is CDrawEntity)
                    this.Links.Add(new CTextLink() { type = ETextLink.Entity, name = (element as CDrawEntity).EntityName });
                else if (element is CEntity)
                    this.Links.Add(new CTextLink() { type = ETextLink.Entity, name = (element as CEntity).Name });
                else if (element is CDrawView)
                    this.Links.Add(new CTextLink() { type = ETextLink.View, name = (element as CDrawView).ViewName });
                else if (element is CView)
                    this.Links.Add(new CTextLink() { type = ETextLink.View, name = (element as CView).Name });
                else if (element is CDrawInterface)
                    this.Links.Add(new CTextLink() { type = ETextLink.Interface, name = (element as CDrawInterface).InterfaceName });
                else if (element is CInterface)
                    this.Links.Add(new CTextLink() { type = ETextLink.Interface, name = (element as CInterface).Name });
                else if (element is CRelation)
                    this.Links.Add(new CTextLink() { type = ETextLink.Relation, name = (element as CRelation).Name });
                else if (element is CSpecialization)
                    this.Links.Add(new CTextLink() { type = ETextLink.Specialization, name = (element as CSpecialization).Name });
                this.Dirty = true;
            }
        }

        /// <summary>
        /// Removes only the first link that matches by name; returning right after Remove stops the
        /// foreach from moving on over the changed list, and Dirty is set only when a link was
        /// removed.
        /// </summary>
        public void Unrelate(CModelElement element)
        {
            foreach (CTextLink tl in this.Links)
            {
                if (element is CDrawEntity && (element as CDrawEntity).EntityName == tl.name ||
                    element is CEntity && (element as CEntity).Name == tl.name ||
                    element is CDrawView && (element as CDrawView).ViewName == tl.name ||
                    element is CView && (element as CView).Name == tl.name ||
                    element is CDrawInterface && (element as CDrawInterface).InterfaceName == tl.name ||
                    element is CInterface && (element as CInterface).Name == tl.name ||
                    element is CRelation && (element as CRelation).Name == tl.name ||
                    element is CSpecialization && (element as CSpecialization).Name == tl.name)
                {
                    this.Links.Remove(tl);
                    this.Dirty = true;
                    return;
                }
            }
        }

        /// <summary>
        /// Dirty is set even when the list was already empty.
        /// </summary>
        public void UnrelateAll()
        {
            while (this.Links.Count > 0)
                this.Links.RemoveAt(0);
            this.Dirty = true;
        }

        /// <summary>
        /// Entities and relations are looked up in the snapshot and views and interfaces in the
        /// publish part, and names with no match are skipped. Linked elements go through their own
        /// ToCopy before this text is added.
        /// </summary>
        public override void ToCopy(CModel model, List<CModelElement> copyList)
        {
            this.Links.ForEach(
                delegate(CTextLink tl)
                {
                    if (tl.type == ETextLink.Entity)
                    {
                        CEntity entity = model.Snapshot.Entities.Find(new CModelFinder(tl.name).FindEntity);
                        if (entity != null)
                            entity.ToCopy(model, copyList);
                    }
                    else if (tl.type == ETextLink.View)
                    {
                        CView view = model.Publish.Views.Find(new CModelFinder(tl.name).FindView);
                        if (view != null)
                            view.ToCopy(model, copyList);
                    }
                    else if (tl.type == ETextLink.Interface)
                    {
                        CInterface interfc = model.Publish.Interfaces.Find(new CModelFinder(tl.name).FindInterface);
                        if (interfc != null)
                            interfc.ToCopy(model, copyList);
                    }
                    else if (tl.type == ETextLink.Relation)
                    {
                        CRelation relation = model.Snapshot.Relations.Find(new CModelFinder(tl.name).FindRelation);
                        if (relation != null)
                            relation.ToCopy(model, copyList);
                    }
                }
            );
            this.AddToCopy(copyList, this);
        }

        /// <summary>
        /// The old ID is kept so that every diagram draw element found by it can be handed this
        /// text through SetText after the GUID changes.
        /// </summary>
        public void ReassignID(CModel model)
        {
            string textID = this.TextID;
            this.m_textID = Guid.NewGuid().ToString();
            this.Dirty = true;
            foreach (CDiagram diagram in model.Presentation.Diagrams)
            {
                foreach (CDrawText draw in diagram.DrawElements.FindAll(new CModelFinder(textID).FindDrawByText))
                    draw.SetText(this);
            }
        }
        /// <summary>
        /// Cached after the first successful lookup in model.Documentation.Texts with a
        /// CModelFinderByRef built on this text; while not found it stays null and the lookup
        /// repeats.
        /// </summary>
        public override CModelElement GetParent(CModel model)
        {
            if (m_parent == null)
                m_parent = model.Documentation.Texts.Find(new CModelFinderByRef(this).FindText);
            return m_parent;
        }
    }
}
