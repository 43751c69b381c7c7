using System;
using System.Collections.Generic;
using System.Xml;

namespace LANNENEX.Engine
{
    /// <summary>
    /// Also serves as IDataContext and IDataSource, but only as a definition: ValueOf always throws
    /// and GetDataSource returns the view itself.
    /// </summary>
    public class CView : CModelElement, IDataContext, IDataSource
    {
        /// <summary>
        /// These two counts snapshot ViewAttributes and Extenders at the last load or save;
        /// DirtyContainer(false) sets them and DirtyContainer(null) compares against them to notice
        /// children added or removed without going through a setter.
        /// </summary>
        private int       _nViewAttributes;
        private int       _nExtenders;

        /// <summary>
        /// Starts empty: FromXML treats a non-empty name as an already-read lannenex:name, and an
        /// empty one after the loop as missing.
        /// </summary>
        private String             m_name = String.Empty;
        /// <summary>
        /// Null means no DISTINCT setting, in which case ToXML writes no lannenex:distinct element.
        /// </summary>
        private bool?              m_distinct;
        /// <summary>
        /// Names the base entity the view reads from; it is matched by name in FromDependsOnEntity,
        /// OnRenameEntityEvent, AddAllAttributes and ToCopy.
        /// </summary>
        private String             m_entityName = String.Empty;
        private List<CExtendWith>  m_extenders = new List<CExtendWith>();
        private List<CViewAttribute> m_viewAttributes = new List<CViewAttribute>();
        private String             m_whereClause;
        private List<String>       m_groupBy = new List<String>();

        public override String ToString()
        {
            return Name;
        }

        public String Name
        {
            get { return m_name; }
            set { m_name = value; Dirty = true; }
        }

        public bool? Distinct
        {
            get { return m_distinct; }
            set { m_distinct = value; Dirty = true; }
        }

        public String EntityName
        {
            get { return m_entityName; }
            set { m_entityName = value; Dirty = true; }
        }

        /// <summary>
        /// Replacing a list marks the view dirty, but adding to or removing from it does not;
        /// IsDirty catches such changes to Extenders and ViewAttributes by comparing counts.
        /// </summary>
        public List<CExtendWith> Extenders
        {
            get { return m_extenders; }
            set { m_extenders = value; Dirty = true; }
        }

        public List<CViewAttribute> ViewAttributes
        {
            get { return m_viewAttributes; }
            set { m_viewAttributes = value; Dirty = true; }
        }

        public String WhereClause
        {
            get { return m_whereClause; }
            set { m_whereClause = value; Dirty = true; }
        }

        public List<String> GroupBy
        {
            get { return m_groupBy; }
            set { m_groupBy = value; Dirty = true; }
        }

        /// <summary>
        /// Reads the children of a lannenex:view element in any order, then requires lannenex:name
        /// and lannenex:entityName to have been present and non-empty. Repeated whereClause,
        /// groupBy or distinct elements overwrite earlier values, while each extendWith and
        /// viewAttribute element adds a new child. It ends by snapshotting the counts and clearing
        /// Dirty, because every setter used while loading sets it.
        /// </summary>
        public override void FromXML(CXmlReader reader, XmlNode node)
        {
            // Accepts only a lannenex:view element. Anything else aborts loading.
            if ((node.Name.CompareTo("lannenex:view") != 0) || (node.NodeType != XmlNodeType.Element))
                throw new CModelException(GetType().Name + ": node of wrong type: " + node.NodeType.ToString() + " " + node.Name);

            foreach (XmlNode child in node.ChildNodes)
            {
                // Text, comment and whitespace nodes are skipped.
                if (child.NodeType == XmlNodeType.Element)
                {
                    switch (child.Name)
                    {
                        case "lannenex:name":
                            // Relies on Name starting empty, so a second lannenex:name is rejected.
                            if (Name != String.Empty)
                                throw new CModelException(GetType().Name + ": multiple occurances of " + child.Name + " in " + node.Name + "!");
                            Name = child.InnerText;
                            break;

                        // Both element names set the same Distinct value; if both appear, the
                        // later one wins.
                        case "lannenex:mandatory":
                        case "lannenex:distinct":
                            Distinct = BoolInnerText(child);
                            break;

                        case "lannenex:entityName":
                            // Same duplicate rule as lannenex:name, relying on EntityName starting
                            // empty.
                            if (EntityName != String.Empty)
                                throw new CModelException(GetType().Name + ": multiple occurances of " + child.Name + " in " + node.Name + "!");
                            EntityName = child.InnerText;
                            break;
                            
                        case "lannenex:extendWith":
                        {
                            CExtendWith extendWith = new CExtendWith();

                            // The child is added to Extenders before it reads its own element, so
                            // it is already in the list while CExtendWith.FromXML runs and stays
                            // there if that call throws.
                            Extenders.Add(extendWith);
                            extendWith.FromXML(reader, child);
                            break;
                        }

                        case "lannenex:viewAttribute":
                        {
                            CViewAttribute viewAttribute = new CViewAttribute();

                            ViewAttributes.Add(viewAttribute);
                            viewAttribute.FromXML(reader, child);
                            break;
                        }

                        case "lannenex:whereClause":
                            WhereClause = child.InnerText;
                            break;

                        case "lannenex:groupBy":
                            // Replaces the whole list rather than appending to it.
                            GroupBy = ListFromInnerText(child);
                            break;

                        default:
                            // Unknown elements go to reader.Raise instead of throwing here, so
                            // whether loading stops is up to the reader.
                            reader.Raise(GetType().Name + ": unknown element " + child.Name + " in " + node.Name + "!");
                            break;
                    }
                }
            }

            if (Name == String.Empty)
                throw new CModelException(GetType().Name + ": element lannenex:name missing or empty");
            if (EntityName == String.Empty)
                throw new CModelException(GetType().Name + ": element lannenex:entityName missing or empty");

            DirtyContainer(false);
        }

        /// <summary>
        /// Writes the elements in a fixed order: name, distinct when set, entityName, every view
        /// attribute, every extender, whereClause and groupBy. FromXML accepts them in any order.
        /// Afterwards the count snapshot is reset and Dirty cleared, so the saved state counts as
        /// clean.
        /// </summary>
        public override void ToXML(CXmlWriter writer)
        {
            writer.WriteStartElement("lannenex:view");
            writer.WriteElementString("lannenex:name", Name);
            if (Distinct.HasValue)
                writer.WriteElementString("lannenex:distinct", Distinct.ToString());
            writer.WriteElementString("lannenex:entityName", EntityName);
            foreach (CViewAttribute viewAttribute in ViewAttributes)
                viewAttribute.ToXML(writer);
            foreach (CExtendWith extendWith in Extenders)
                extendWith.ToXML(writer);
            writer.WriteElementString("lannenex:whereClause", WhereClause);
			WriteElementFromList(writer, "lannenex:groupBy", GroupBy);

			writer.WriteEndElement();

            DirtyContainer(false);
        }

        public override void ToDocument(CHtmlWriter writer)
        {
            CModelElement parent = writer.Parent;

            writer.Parent = this;

            writer.WriteLine("<div class=\"view\">");

            // Links to the anchor entity.<EntityName>.
            writer.WriteLine("<div class=\"viewDescription\">Returns data from entity <a href=\"#entity." + EntityName + "\">" + EntityName + "</a></div>");
            if ((WhereClause != null) && (WhereClause != String.Empty))
                writer.WriteLine("<div class=\"viewFilter\">Filtered by (<code>WHERE</code>): <code class=\"viewFilterCode\">" + writer.Encode(WhereClause) + "</code></div>");
            writer.WriteLine("<table cellpadding=\"0\" cellspacing=\"0\">");
			writer.WriteLine("<tr><td class=\"viewAttributesLabel\" colspan=2>Attributes</td></tr>");
            foreach (CViewAttribute viewAttribute in ViewAttributes)
            {
                writer.Write("<tr><td class=\"viewAttributeName\">" + viewAttribute.Name + "</td><td class=\"viewAttribute\">");
                viewAttribute.ToDocument(writer);
                writer.Write("</td></tr>");
            }
            writer.WriteLine("<tr><td class=\"viewExtendedByLabel\" colspan=2>Extended by (<code>joins</code>)</td></tr>");
            foreach (CExtendWith extendWith in Extenders)
            {
                writer.Write("<tr><td class=\"viewExtendedByName\">" + extendWith.Name + "</td><td class=\"viewExtendedBy\">");
                extendWith.ToDocument(writer);
                writer.Write("</td></tr>");
            }
            if (GroupBy.Count > 0)
            {
                writer.WriteLine("<tr><td class=\"viewGroupByLabel\" colspan=2>Result set is grouped by</td></tr>");
                writer.WriteLine("<tr><td colspan=2 class=\"viewGroupBy\" >");
                // Items are joined with a comma and a space, e.g. [Country, City] prints Country,
                // City.
                for (int i = 0; i < GroupBy.Count; i++)
                {
                    if (i != 0)
                        writer.Write(", ");
                    writer.Write(GroupBy[i]);
                }
                writer.Write("</td></tr>");
            }

			// Collects every published view that has an extender whose ViewName equals this view's
			// name. The dictionary lists each dependent view once even if it joins this view
			// through several extenders; the value text names this view.
			Dictionary<string, string> dependent = new Dictionary<string, string>();
            foreach (CView view in writer.Model.Publish.Views)
                foreach (CExtendWith extendedWith in view.Extenders)
                    if ((extendedWith.ViewName != null) && (extendedWith.ViewName.CompareTo(Name) == 0) && !dependent.ContainsKey(view.Name))
						dependent.Add(view.Name, "Is extended by view " + Name);
            if (dependent.Count > 0)
            {
				writer.WriteLine("<tr><td class=\"viewDependentLabel\"  colspan=2><b>Dependent views<b></td></tr>");
                foreach (KeyValuePair<string, string> item in dependent)
					writer.WriteLine("<tr><td class=\"viewDependentName\"><a href=\"#view." + item.Key + "\">" + item.Key + "</a></td><td class=\"viewDependentName\">" + item.Value + "</td></tr>");
            }

			// Collects interfaces with methods whose runtime type name is exactly CViewMethod and
			// whose ViewName equals this view's name. Method names are gathered per interface,
			// e.g. methods GetA and GetB in one interface give Method: GetA, GetB.
			Dictionary<string, string> dependentInterface = new Dictionary<string, string>();
            foreach (CInterface iface in writer.Model.Publish.Interfaces)
                foreach (CMethod method in iface.Methods)
                    if ((method.GetType().Name.CompareTo("CViewMethod") == 0) && (((CViewMethod)method).ViewName.CompareTo(Name) == 0))
                    {
                        if (!dependentInterface.ContainsKey(iface.Name))
                            dependentInterface.Add(iface.Name, "Method: " + method.Name);
                        else
							dependentInterface[iface.Name] = dependentInterface[iface.Name] + ", " + method.Name;
                    }
            if (dependentInterface.Count > 0)
            {
                writer.WriteLine("<tr><td class=\"viewDependentInterfaceLabel\" colspan=2>Dependent interfaces</td></tr>");
                foreach (KeyValuePair<string, string> item in dependentInterface)
					writer.WriteLine("<tr><td class=\"viewDependentInterfaceName\"><a href=\"#interface." + item.Key + "\">" + item.Key + "</a></td><td class=\"viewDependentInterface\">" + item.Value + "</td></tr>");
            }

            writer.WriteLine("</table>");

            writer.WriteLine("</div>");
            
            // The documentation block is rendered after the view's div is closed but while
            // writer.Parent still points at this view.
            writer.Model.Documentation.ToDocument(writer);
   
            writer.Parent = parent;
        }

        /// <summary>
        /// Removes every extender that joins through the deleted relation. Each pass searches
        /// Extenders again from the start instead of iterating over it, because the list changes
        /// inside the loop; the loop ends once Find returns null. For each match the text tags are
        /// updated first, then the delete event is fired, then the extender is removed.
        /// </summary>
        protected override void OnDeleteRelationEvent(CModelEvent modelEvent)
        {
            CRelation relation = (CRelation)((CDeleteRelationEvent)modelEvent).Element;
            CExtendWith extendWith = Extenders.Find(new CModelFinder(relation.Name).FindExtendWithByRelation);

            while (extendWith != null)
            {
                TrySetText(ETTVStackOperation.DeleteObject, extendWith.Name, null, null);
                // Firing before Remove keeps the extender in Extenders, so if the event reaches
                // this view, OnDeleteExtendWithEvent, which looks it up by reference, can still
                // find it and drop the view attributes built on it.
                modelEvent.Model.FireEvent(new CDeleteExtendWithEvent(extendWith));
                Extenders.Remove(extendWith);
                extendWith = Extenders.Find(new CModelFinder(relation.Name).FindExtendWithByRelation);
            }
        }

        /// <summary>
        /// Same find, fire and remove loop as OnDeleteRelationEvent, for extenders that join
        /// through the deleted specialization.
        /// </summary>
        protected override void OnDeleteSpecializationEvent(CModelEvent modelEvent)
        {
            CSpecialization specialization = (CSpecialization)((CDeleteSpecializationEvent)modelEvent).Element;
            CExtendWith extendWith = Extenders.Find(new CModelFinder(specialization.Name).FindExtendWithBySpecialization);

            while (extendWith != null)
            {
                TrySetText(ETTVStackOperation.DeleteObject, extendWith.Name, null, null);
                modelEvent.Model.FireEvent(new CDeleteExtendWithEvent(extendWith));
                Extenders.Remove(extendWith);
                extendWith = Extenders.Find(new CModelFinder(specialization.Name).FindExtendWithBySpecialization);
            }
        }

        /// <summary>
        /// Handles deletion of one of this view's extenders, matched by reference, so an event for
        /// another view's extender finds nothing here. The view attributes taken from that extender
        /// are removed one by one, each announced before removal. The extender itself is not
        /// removed here; the methods in this class that fire this event remove it afterwards.
        /// </summary>
        protected override void OnDeleteExtendWithEvent(CModelEvent modelEvent)
        {
            CDeleteExtendWithEvent deletedExtendWith = (CDeleteExtendWithEvent)modelEvent;

            CExtendWith extendWith = Extenders.Find(new CModelFinderByRef(modelEvent.Element).FindExtendWith);

            if (extendWith != null)
            {
                TrySetText(ETTVStackOperation.DeleteObject, extendWith.Name, null, null);
                CViewAttribute viewAttribute = ViewAttributes.Find(new CViewAttributeFinder(modelEvent.Model, this, extendWith).FindByExtendWith);

                while (viewAttribute != null)
                {
                    modelEvent.Model.FireEvent(new CDeleteViewAttributeEvent(viewAttribute));
                    ViewAttributes.Remove(viewAttribute);
                    viewAttribute = ViewAttributes.Find(new CViewAttributeFinder(modelEvent.Model, this, extendWith).FindByExtendWith);
                }
            }
        }

        /// <summary>
        /// When another view is deleted, removes every extender whose remote view has that name,
        /// using the same find, fire and remove loop.
        /// </summary>
        protected override void OnDeleteViewEvent(CModelEvent modelEvent)
        {
            CDeleteViewEvent deletedView = (CDeleteViewEvent)modelEvent;
            CView view = (CView)modelEvent.Element;
            CExtendWith extendWith = Extenders.Find(new CModelFinder(view.Name).FindExtendWithByRemoteView);

            while (extendWith != null)
            {
                TrySetText(ETTVStackOperation.DeleteObject, extendWith.Name, null, null);
                modelEvent.Model.FireEvent(new CDeleteExtendWithEvent(extendWith));
                Extenders.Remove(extendWith);
                extendWith = Extenders.Find(new CModelFinder(view.Name).FindExtendWithByRemoteView);
            }
        }

        /// <summary>
        /// Acts only when the deleted attribute's entity is this view's base entity or is joined by
        /// an extender that references the entity rather than a view. The text tag is removed with
        /// no object name for base-entity attributes, otherwise under the name of the first
        /// extender joining that entity. Then every view attribute the finder ties to the deleted
        /// attribute is removed and announced.
        /// </summary>
        protected override void OnDeleteAttributeEvent(CModelEvent modelEvent)
        {
            CDeleteAttributeEvent deleteAttributeEvent = (CDeleteAttributeEvent)modelEvent;
            CAttribute attribute = (CAttribute)deleteAttributeEvent.Element;

            if (ViewDependsOnEntity(modelEvent.Model, deleteAttributeEvent.Parent as CEntity))
            {
                if (FromDependsOnEntity(modelEvent.Model, deleteAttributeEvent.Parent as CEntity))
                    TrySetText(ETTVStackOperation.DeleteTag, null, attribute.Name, null);
                else
                    TrySetText(ETTVStackOperation.DeleteTag, ExtendWithDependingOnEntity(modelEvent.Model, deleteAttributeEvent.Parent as CEntity), attribute.Name, null);

                CViewAttribute viewAttribute = ViewAttributes.Find(new CViewAttributeFinder(modelEvent.Model, this, attribute).FindByAttribute);

                while (viewAttribute != null)
                {
                    modelEvent.Model.FireEvent(new CDeleteViewAttributeEvent(viewAttribute));
                    ViewAttributes.Remove(viewAttribute);
                    viewAttribute = ViewAttributes.Find(new CViewAttributeFinder(modelEvent.Model, this, attribute).FindByAttribute);
                }
            }
        }

        /// <summary>
        /// Acts only when this view joins the view that owns the deleted attribute. First it
        /// removes this view's attributes that mirror the deleted one; if the deleted attribute was
        /// the owning view's ID column, every extender joining that view is removed too, each with
        /// its text tag deleted and its own delete event fired.
        /// </summary>
        protected override void OnDeleteViewAttributeEvent(CModelEvent modelEvent)
        {
            CDeleteViewAttributeEvent deleteViewAttributeEvent = (CDeleteViewAttributeEvent)modelEvent;
            CViewAttribute viewAttribute = (CViewAttribute)modelEvent.Element;

            if (ViewDependsOnView(modelEvent.Model, deleteViewAttributeEvent.Parent as CView))
            {
                CViewAttribute dependendViewAttribute = ViewAttributes.Find(new CViewAttributeFinder(modelEvent.Model, this, viewAttribute).FindByViewAttribute);

                while (dependendViewAttribute != null)
                {
                    modelEvent.Model.FireEvent(new CDeleteViewAttributeEvent(dependendViewAttribute));
                    ViewAttributes.Remove(dependendViewAttribute);
                    dependendViewAttribute = ViewAttributes.Find(new CViewAttributeFinder(modelEvent.Model, this, viewAttribute).FindByViewAttribute);
                }

                // DeleteViewAttribute fires the event before removing the attribute from its view,
                // so GetIDAttribute on the owning view can still return the attribute being
                // deleted.
                if (viewAttribute == ((CView)deleteViewAttributeEvent.Parent).GetIDAttribute(modelEvent.Model))
                {
                    CExtendWith removeWith = Extenders.Find(new CModelFinder(((CView)deleteViewAttributeEvent.Parent).Name).FindExtendWithByRemoteView);

                    while (removeWith != null)
                    {
                        TrySetText(ETTVStackOperation.DeleteObject, removeWith.Name, null, null);
                        modelEvent.Model.FireEvent(new CDeleteExtendWithEvent(removeWith));
                        Extenders.Remove(removeWith);
                        removeWith = Extenders.Find(new CModelFinder(((CView)deleteViewAttributeEvent.Parent).Name).FindExtendWithByRemoteView);
                    }
                }
            }
        }

        /// <summary>
        /// Only EntityName is updated here, through its setter, which marks the view dirty.
        /// </summary>
        protected override void OnRenameEntityEvent(CModelEvent modelEvent)
        {
            CRenameEntityEvent renameEntityEvent = (CRenameEntityEvent)modelEvent;

            if (((CEntity)renameEntityEvent.Element).Name.CompareTo(EntityName) == 0)
                EntityName = renameEntityEvent.NewName;
        }

        /// <summary>
        /// Renames the attribute's text tag, scoped as in OnDeleteAttributeEvent: no object name
        /// for base-entity attributes, otherwise the first extender that joins the entity.
        /// </summary>
        protected override void OnRenameAttributeEvent(CModelEvent modelEvent)
        {
            CRenameAttributeEvent renameAttributeEvent = (CRenameAttributeEvent)modelEvent;
            CAttribute attribute = (CAttribute)renameAttributeEvent.Element;

            if (ViewDependsOnEntity(modelEvent.Model, renameAttributeEvent.Parent as CEntity))
                if (FromDependsOnEntity(modelEvent.Model, renameAttributeEvent.Parent as CEntity))
                    TrySetText(ETTVStackOperation.RenameTag, null, attribute.Name, renameAttributeEvent.NewName);
                else
                    TrySetText(ETTVStackOperation.RenameTag, ExtendWithDependingOnEntity(modelEvent.Model, renameAttributeEvent.Parent as CEntity), attribute.Name, renameAttributeEvent.NewName);
        }

        /// <summary>
        /// viewAttribute.Name still holds the old name, because RenameViewAttribute fires this
        /// event before assigning the new one.
        /// </summary>
        protected override void OnRenameViewAttributeEvent(CModelEvent modelEvent)
        {
            CRenameViewAttributeEvent renameViewAttributeEvent = (CRenameViewAttributeEvent)modelEvent;
            CViewAttribute viewAttribute = (CViewAttribute)modelEvent.Element;

            if (ViewDependsOnView(modelEvent.Model, renameViewAttributeEvent.Parent as CView))
                TrySetText(ETTVStackOperation.RenameTag, ExtendWithDependingOnView(modelEvent.Model, renameViewAttributeEvent.Parent as CView), viewAttribute.Name, renameViewAttributeEvent.NewName);
        }

        /// <summary>
        /// extendWith.Name still holds the old name here, since RenameExtendWith fires the event
        /// before assigning the new one.
        /// </summary>
        protected override void OnRenameExtendWithEvent(CModelEvent modelEvent)
        {
            CRenameExtendWithEvent renameExtendWithEvent = (CRenameExtendWithEvent)modelEvent;
            CExtendWith extendWith = Extenders.Find(new CModelFinderByRef(renameExtendWithEvent.Element).FindExtendWith);

            if (extendWith != null)
                TrySetText(ETTVStackOperation.RenameObject, extendWith.Name, null, renameExtendWithEvent.NewName);
        }

        /// <summary>
        /// When one of this view's extenders is pointed at another entity, keeps only that
        /// extender's view attributes whose AttributeName also exists in the new entity. Attributes
        /// with a null AttributeName, which is how AddIDAttribute records an entity join's ID
        /// column, are always dropped. FindAll returns a separate list, so removing from
        /// ViewAttributes while walking it backwards does not disturb the walk.
        /// </summary>
        protected override void OnRelinkExtendWithEvent(CModelEvent modelEvent)
        {
            CRelinkExtendWithEvent relinkExtendWithEvent = (CRelinkExtendWithEvent)modelEvent;
            CExtendWith extendWith = Extenders.Find(new CModelFinderByRef(modelEvent.Element).FindExtendWith);

            if (extendWith != null)
            {
                // The new entity is looked up by name in the model snapshot.
                CEntity newEntity = relinkExtendWithEvent.Model.Snapshot.Entities.Find(new CModelFinder(relinkExtendWithEvent.NewEntity).FindEntity);
                List<CViewAttribute> viewAttributes = ViewAttributes.FindAll(new CViewAttributeFinder(modelEvent.Model, this, extendWith).FindByExtendWith);
                
                for (int i = viewAttributes.Count - 1; i >= 0; i--)
                    if ((viewAttributes[i].AttributeName == null) || (newEntity.Attributes.Find(new CModelFinder(viewAttributes[i].AttributeName).FindAttribute) == null))
                    {
                        TrySetText(ETTVStackOperation.DeleteTag, extendWith.Name, viewAttributes[i].AttributeName, null);
                        modelEvent.Model.FireEvent(new CDeleteViewAttributeEvent(viewAttributes[i]));
                        ViewAttributes.Remove(viewAttributes[i]);
                    }
            }
        }

        /// <summary>
        /// Passes the event to every extender first and then to every view attribute.
        /// </summary>
        public override void SendEvent(CModelEvent modelEvent)
        {
            foreach (CExtendWith extendWith in Extenders)
                extendWith.OnEvent(modelEvent);

            foreach (CViewAttribute viewAttribute in ViewAttributes)
                viewAttribute.OnEvent(modelEvent);
        }

        /// <summary>
        /// Looks the extender up by name and delegates; an unknown name yields null, which the
        /// other overload ignores.
        /// </summary>
        public void DeleteExtendWith(CModel model, String extendWithName)
        {
            DeleteExtendWith(model, Extenders.Find(new CModelFinder(extendWithName).FindExtendWith));
        }

        /// <summary>
        /// Fires the delete event before removing, so a handler such as OnDeleteExtendWithEvent can
        /// still find the extender and drop its view attributes.
        /// </summary>
        public void DeleteExtendWith(CModel model, CExtendWith extendWith)
        {
            if (extendWith != null)
            {
                model.FireEvent(new CDeleteExtendWithEvent(extendWith));
                Extenders.Remove(extendWith);
            }
        }

        public void RenameExtendWith(CModel model, String extendWithName, String newExtendWithName)
        {
            RenameExtendWith(model, Extenders.Find(new CModelFinder(extendWithName).FindExtendWith), newExtendWithName);
        }

        /// <summary>
        /// Renaming to the current name does nothing, because the collision lookup then returns the
        /// extender itself; another extender already using the name causes a CModelException.
        /// Example: renaming Join1 to Join2 throws when Join2 exists, and renaming Join1 to Join1
        /// changes nothing. The event is fired before the name changes so handlers still see the
        /// old one.
        /// </summary>
        public void RenameExtendWith(CModel model, CExtendWith extendWith, String newExtendWithName)
        {
            if (extendWith != null)
            {
                CExtendWith collision = Extenders.Find(new CModelFinder(newExtendWithName).FindExtendWith);

                if (collision != extendWith)
                {
                    if (collision != null)
                        throw new CModelException(GetType().Name + ": name collision, " + newExtendWithName + " already exists!");

                    model.FireEvent(new CRenameExtendWithEvent(extendWith, newExtendWithName));
                    extendWith.Name = newExtendWithName;
                }
            }
        }

        public void DeleteViewAttribute(CModel model, String viewAttributeName)
        {
            DeleteViewAttribute(model, ViewAttributes.Find(new CModelFinder(viewAttributeName).FindViewAttribute));
        }

        public void DeleteViewAttribute(CModel model, CViewAttribute viewAttribute)
        {
            if (viewAttribute != null)
            {
                model.FireEvent(new CDeleteViewAttributeEvent(viewAttribute));
                ViewAttributes.Remove(viewAttribute);
            }
        }

        public void RenameViewAttribute(CModel model, String viewAttributeName, String newViewAttributeName)
        {
            RenameViewAttribute(model, ViewAttributes.Find(new CModelFinder(viewAttributeName).FindViewAttribute), newViewAttributeName);
        }

        /// <summary>
        /// Same rules as RenameExtendWith, applied to view attributes.
        /// </summary>
        public void RenameViewAttribute(CModel model, CViewAttribute viewAttribute, String newViewAttributeName)
        {
            if (viewAttribute != null)
            {
                CViewAttribute collision = ViewAttributes.Find(new CModelFinder(newViewAttributeName).FindViewAttribute);

                if (collision != viewAttribute)
                {
                    if (collision != null)
                        throw new CModelException(GetType().Name + ": name collision, " + newViewAttributeName + " already exists!");

                    model.FireEvent(new CRenameViewAttributeEvent(viewAttribute, newViewAttributeName));
                    viewAttribute.Name = newViewAttributeName;
                }
            }
        }

        /// <summary>
        /// Starts from wantedName if IsValidName accepts it, otherwise from the new attribute's
        /// suggestion, or Attribute when no attribute is given, then appends 1, 2, and so on until
        /// no other view attribute has the name. A match with newViewAttribute itself does not
        /// count, so an attribute may keep its current name. Each retry builds from the base again:
        /// with Price and Price1 taken by other attributes, a wanted Price yields Price2, not
        /// Price12.
        /// </summary>
        public String NewViewAttributeName(CModel model, CViewAttribute newViewAttribute, String wantedName)
        {
            // The suggestion depends on whether AttributeNameIsLocal reports the attribute's
            // source as local to this view.
            String suggestion = (newViewAttribute != null) ? newViewAttribute.SuggestName(newViewAttribute.AttributeNameIsLocal(model, this)) : "Attribute";
            String newName = (IsValidName(wantedName) ? wantedName : suggestion);
            int i = 0;

            for (CViewAttribute res = ViewAttributes.Find(new CModelFinder(newName).FindViewAttribute); (res != null) && (res != newViewAttribute); res = ViewAttributes.Find(new CModelFinder(newName).FindViewAttribute))
            {
                i++;
                newName = (IsValidName(wantedName) ? wantedName : suggestion) + i.ToString();
            }
            return newName;
        }

        /// <summary>
        /// Same scheme as NewViewAttributeName for extenders, with ViewExt as the fallback base,
        /// giving ViewExt, ViewExt1, ViewExt2 and so on.
        /// </summary>
        public String NewExtendWithName(CModel model, CExtendWith newExtendWith, String wantedName)
        {
            String suggestion = (newExtendWith != null) ? newExtendWith.SuggestName(model) : "ViewExt";
            String newName = (IsValidName(wantedName) ? wantedName : suggestion);
            int i = 0;

            for (CExtendWith res = Extenders.Find(new CModelFinder(newName).FindExtendWith); (res != null) && (res != newExtendWith); res = Extenders.Find(new CModelFinder(newName).FindExtendWith))
            {
                i++;
                newName = (IsValidName(wantedName) ? wantedName : suggestion) + i.ToString();
            }
            return newName;
        }
        
        /// <summary>
        /// True when the entity is the base entity or is joined by an extender that references an
        /// entity rather than a view.
        /// </summary>
        private bool ViewDependsOnEntity(CModel model, CEntity entity)
        {
            return (FromDependsOnEntity(model, entity) || (ExtendWithDependingOnEntity(model, entity) != null));
        }

        /// <summary>
        /// True when any extender joins the given view by name.
        /// </summary>
        private bool ViewDependsOnView(CModel model, CView view)
        {
            return (ExtendWithDependingOnView(model, view) != null);
        }

        private bool FromDependsOnEntity(CModel model, CEntity entity)
        {
            // String.CompareTo is a culture-sensitive comparison; 0 means the names compare equal.
            if (EntityName.CompareTo(entity.Name) == 0)
                return true;
            return false;
        }

        /// <summary>
        /// Considers only extenders with a null ViewName, compares their entity by reference
        /// through GetEntity, and returns only the first match's name, or null.
        /// </summary>
        private String ExtendWithDependingOnEntity(CModel model, CEntity entity)
        {
            foreach (CExtendWith extendWith in Extenders)
                if ((extendWith.ViewName == null) && (extendWith.GetEntity(model) == entity))
                    return extendWith.Name;
            return null;
        }

        /// <summary>
        /// Considers only extenders with a ViewName and returns the first whose ViewName equals the
        /// view's name, or null.
        /// </summary>
        private String ExtendWithDependingOnView(CModel model, CView view)
        {
            foreach (CExtendWith extendWith in Extenders)
                if ((extendWith.ViewName != null) && (extendWith.ViewName.CompareTo(view.Name) == 0))
                    return extendWith.Name;
            return null;
        }

        /// <summary>
        /// Scans all published views, this one included, for an extender that joins this view by
        /// name.
        /// </summary>
        public List<CView> ViewsDependingOnThisView(CModel model)
        {
            return model.Publish.Views.FindAll(v => v.ViewDependsOnView(model, this));
        }

        /// <summary>
        /// A null extender stands for the base entity, so this adds the ID column and every
        /// non-deleted, non-blob attribute of EntityName.
        /// </summary>
        public void AddAllFromAttributes(CModel model)
        {
            AddAllAttributes(model, null);
        }

        /// <summary>
        /// Adds a mandatory join through the named specialization, allowed only when the
        /// specialization's SubEntity is this view's base entity. The new extender gets its
        /// references before NewExtendWithName runs, because that method asks it for a name
        /// suggestion, and it joins Extenders only after it is named.
        /// </summary>
        public CExtendWith ExtendWithSpecialization(CModel model, String specializationName)
        {
            CSpecialization specialization = model.Snapshot.Specializations.Find(new CModelFinder(specializationName).FindSpecialization);

            if (specialization == null)
                throw new CModelException(GetType().Name + ": specialization '" + specializationName + "' not found in model!");
            if (specialization.SubEntity.CompareTo(EntityName) != 0)
                throw new CModelException(GetType().Name + ": specialization '" + specializationName + "' can't extend view from '" + EntityName + "'!");

            CExtendWith extendWith = new CExtendWith();
            extendWith.SpecializationName = specialization.Name;
            extendWith.Name = NewExtendWithName(model, extendWith, null);
            extendWith.Mandatory = true;

            Extenders.Add(extendWith);

            return extendWith;
        }

        /// <summary>
        /// Same as ExtendWithSpecialization, but the join also records a view to read through in
        /// ViewName.
        /// </summary>
        public CExtendWith ExtendWithSpecializationView(CModel model, String specializationName, String viewName)
        {
            CSpecialization specialization = model.Snapshot.Specializations.Find(new CModelFinder(specializationName).FindSpecialization);

            if (specialization == null)
                throw new CModelException(GetType().Name + ": specialization '" + specializationName + "' not found in model!");
            if (specialization.SubEntity.CompareTo(EntityName) != 0)
                throw new CModelException(GetType().Name + ": specialization '" + specializationName + "' can't extend view from '" + EntityName + "'!");

            CExtendWith extendWith = new CExtendWith();
            extendWith.SpecializationName = specializationName;
            extendWith.ViewName = viewName;
            extendWith.Name = NewExtendWithName(model, extendWith, null);
            extendWith.Mandatory = true;

            Extenders.Add(extendWith);

            return extendWith;
        }

        /// <summary>
        /// Adds a join along one node of a relation. The check rejects the node when the opposite
        /// end of the relation is an entity other than EntityName. Example: for a relation with
        /// Node1 owner on Person and Node2 car on Car, a view on Person may extend with node car,
        /// since Node1's entity is Person. Unlike the specialization joins, Mandatory is not set
        /// here.
        /// </summary>
        public CExtendWith ExtendWithNode(CModel model, String relationName, String nodeName)
        {
            CRelation relation = model.Snapshot.Relations.Find(new CModelFinder(relationName).FindRelation);

            if (relation == null)
                throw new CModelException(GetType().Name + ": relation '" + relationName + "' not found in model!");
            if ((((relation.Node1.Name.CompareTo(nodeName) == 0) && (relation.Node2.EntityName.CompareTo(EntityName) != 0)) ||
                ((relation.Node2.Name.CompareTo(nodeName) == 0) && (relation.Node1.EntityName.CompareTo(EntityName) != 0))))
                throw new CModelException(GetType().Name + ": node '" + nodeName + "' in relation '" + relationName + "' can't extend view from '" + EntityName + "'!");

            CExtendWith extendWith = new CExtendWith();
            extendWith.RelationName = relationName;
            extendWith.NodeName = nodeName;
            extendWith.Name = NewExtendWithName(model, extendWith, null);

            Extenders.Add(extendWith);

            return extendWith;
        }

        /// <summary>
        /// Same as ExtendWithNode, additionally recording the view to join through.
        /// </summary>
        public CExtendWith ExtendWithNodeView(CModel model, String relationName, String nodeName, String viewName)
        {
            CRelation relation = model.Snapshot.Relations.Find(new CModelFinder(relationName).FindRelation);

            if (relation == null)
                throw new CModelException(GetType().Name + ": relation '" + relationName + "' not found in model!");
            if ((((relation.Node1.Name.CompareTo(nodeName) == 0) && (relation.Node2.EntityName.CompareTo(EntityName) != 0)) ||
                ((relation.Node2.Name.CompareTo(nodeName) == 0) && (relation.Node1.EntityName.CompareTo(EntityName) != 0))))
                throw new CModelException(GetType().Name + ": node '" + nodeName + "' in relation '" + relationName + "' can't extend view from '" + EntityName + "'!");

            CExtendWith extendWith = new CExtendWith();
            extendWith.RelationName = relationName;
            extendWith.NodeName = nodeName;
            extendWith.ViewName = viewName;
            extendWith.Name = NewExtendWithName(model, extendWith, null);

            Extenders.Add(extendWith);

            return extendWith;
        }

        /// <summary>
        /// Fills in columns for the base entity, when extendWith is null, or for one extender. For
        /// an entity join it adds the ID column and every non-deleted, non-blob attribute; for a
        /// view join it checks that the remote view is based on the extender's entity and mirrors
        /// each remote view attribute by name, its ID column included if it has one. AddAttribute
        /// skips duplicates, so a repeated call adds only what is missing.
        /// </summary>
        public void AddAllAttributes(CModel model, CExtendWith extendWith)
        {
            CEntity entity = (extendWith != null) ? extendWith.GetEntity(model) : model.Snapshot.Entities.Find(new CModelFinder(EntityName).FindEntity);

            if (entity != null)
            {
                if ((extendWith == null) || (extendWith.ViewName == null))
                {
                    AddIDAttribute(model, extendWith);
                    foreach (CAttribute attribute in entity.Attributes)
                        if (!attribute.Deleted && (attribute.DataType != EDataType.dtBlob))
                            AddAttribute(model, extendWith, attribute.Name);
                }
                else
                {
                    CView remoteView = model.Publish.Views.Find(new CModelFinder(extendWith.ViewName).FindView);

                    if (remoteView.EntityName.CompareTo(entity.Name) != 0)
                        throw new CModelException(GetType().Name + ": view '" + extendWith.ViewName + "' not based on related entity '" + entity.Name + "'!");

                    foreach (CViewAttribute viewAttribute in remoteView.ViewAttributes)
                        AddAttribute(model, extendWith, viewAttribute.Name);
                }
            }
        }

        /// <summary>
        /// Moves a view attribute to another extender and returns its resulting name. Whether the
        /// name was generated is decided before ExtendWithName changes, by comparing it with the
        /// suggestion for the old source; only such names are regenerated for the new source, and
        /// custom names are kept.
        /// </summary>
        public String ChangeViewAttributeExtendWith(CModel model, CViewAttribute viewAttribute, CExtendWith newExtendWith)
        {
            bool autoName = (viewAttribute.Name.CompareTo(viewAttribute.SuggestName(viewAttribute.AttributeNameIsLocal(model,this))) == 0);
            viewAttribute.ExtendWithName = newExtendWith.Name;
            if (autoName)
                RenameViewAttribute(model, viewAttribute, NewViewAttributeName(model, viewAttribute, null));
            return viewAttribute.Name;
        }

        /// <summary>
        /// Checks that the attribute exists in the joined view or, for an entity join, in the
        /// entity and is not deleted, then adds or returns the matching column. The extender must
        /// not be null, since its ViewName is read first.
        /// </summary>
        public CViewAttribute AddSingleAttribute(CModel model, CExtendWith extendWith, String attributeName)
        {
            if (extendWith.ViewName != null)
            {
                if (model.Publish.Views.Find(new CModelFinder(extendWith.ViewName).FindView).ViewAttributes.Find(new CModelFinder(attributeName).FindViewAttribute) == null)
                    throw new CModelException(GetType().Name + ": attribute '" + attributeName + "' not found in view '" + extendWith.ViewName + "'!");
            }
            else
            {
                CEntity entity = extendWith.GetEntity(model);
                CAttribute attribute = entity.Attributes.Find(new CModelFinder(attributeName).FindAttribute);
                if ((attribute == null) || (attribute.Deleted))
                    throw new CModelException(GetType().Name + ": attribute '" + attributeName + "' not found in entity '" + entity.Name + "'!");
            }
            return AddAttribute(model, extendWith, attributeName);
        }

        /// <summary>
        /// Adds a base-entity column by attribute name, without the existence check that
        /// AddSingleAttribute makes.
        /// </summary>
        public CViewAttribute AddFromAttribute(CModel model, String attributeName)
        {
            return AddAttribute(model, null, attributeName);
        }

        /// <summary>
        /// For a view join the remote view's ID attribute name is used; otherwise the ID column is
        /// stored with a null AttributeName.
        /// </summary>
        public CViewAttribute AddIDAttribute(CModel model, CExtendWith extendWith)
        {
            if ((extendWith != null) && (extendWith.ViewName != null))
                return AddAttribute(model, extendWith, extendWith.GetIDAttributeName(model));
            return AddAttribute(model, extendWith, null);
        }

        /// <summary>
        /// OnDeleteViewAttributeEvent calls this on the owning view to tell whether a deleted
        /// attribute was its ID column.
        /// </summary>
        public CViewAttribute GetIDAttribute(CModel model)
        {
            return ViewAttributes.Find(new CModelFinder((String)null).FindViewIDAttribute);
        }
        
        /// <summary>
        /// Returns an existing column when one has the same extender name and attribute name, where
        /// null matches only null on each side, so repeated calls never duplicate a column.
        /// Otherwise it creates one, names it with NewViewAttributeName before it is in the list,
        /// and appends it. Example: two calls with (null, Price) return the same object, while
        /// (Join1, Price) creates a second column, named Price1 if its suggestion is Price.
        /// </summary>
        public CViewAttribute AddAttribute(CModel model, CExtendWith extendWith, String attributeName)
        {
            foreach (CViewAttribute viewAttribute in ViewAttributes)
                if (((extendWith == null) && (viewAttribute.ExtendWithName == null)) ||
                    ((extendWith != null) && (viewAttribute.ExtendWithName != null) && (viewAttribute.ExtendWithName.CompareTo(extendWith.Name) == 0)))
                    if (((attributeName == null) && (viewAttribute.AttributeName == null)) ||
                        ((attributeName != null) && (viewAttribute.AttributeName != null) && (viewAttribute.AttributeName.CompareTo(attributeName) == 0)))
                        return viewAttribute;

            CViewAttribute newViewAttribute = new CViewAttribute();

            newViewAttribute.ExtendWithName = (extendWith != null) ? extendWith.Name : null;
            newViewAttribute.AttributeName = attributeName;
            newViewAttribute.Name = NewViewAttributeName(model, newViewAttribute, null);
            ViewAttributes.Add(newViewAttribute);

            return newViewAttribute;
        }

        /// <summary>
        /// Orders views by name with String.CompareTo, in the form a Comparison delegate for
        /// List&lt;CView&gt;.Sort expects.
        /// </summary>
        public static int CompareByName(CView left, CView right)
        {
            return left.Name.CompareTo(right.Name);
        }

        /// <summary>
        /// Returns the cached parent; if none is cached yet and this exact object is among the
        /// published views, it caches and returns model.Publish, otherwise the result stays null.
        /// </summary>
        public override CModelElement GetParent(CModel model)
        {
            if ((m_parent == null) && (model.Publish.Views.Find(v => (v == this)) != null))
            {
                m_parent = model.Publish;
                return m_parent;
            }
            return m_parent;
        }

        /// <summary>
        /// Reports dirty if any view attribute or extender is, before looking at the view's own
        /// state; DirtyContainer(null) then adds the count comparison. Once that sets Dirty it
        /// stays set until the next load or save.
        /// </summary>
        public override bool IsDirty()
        {
            foreach (CViewAttribute viewAttribute in ViewAttributes)
                if (viewAttribute.IsDirty())
                    return true;
            foreach (CExtendWith extendWith in Extenders)
                if (extendWith.IsDirty())
                    return true;
            return DirtyContainer(null);
        }

        /// <summary>
        /// With null, only compares the current counts with the snapshot and may set Dirty to true,
        /// never to false. With a value, records the current counts as the new snapshot and sets
        /// Dirty to that value, as FromXML and ToXML do with false. Returns Dirty in both cases.
        /// </summary>
        private bool DirtyContainer(bool? dirty)
        {
            if (dirty == null)
            {
                if ((_nExtenders != Extenders.Count) || (_nViewAttributes != ViewAttributes.Count))
                    Dirty = true;
            }
            else
            {
                _nExtenders = Extenders.Count;
                _nViewAttributes = ViewAttributes.Count;
                Dirty = (bool)dirty;
            }
            return Dirty;
        }

        public EDataType ValueType
        {
            // Always dtUnknown; ValueOf below refuses every call.
            get { return EDataType.dtUnknown; }
        }

        public String ValueOf(String instanceID)
        {
            // Throws for every instance ID, null included.
            throw new CModelInstanceException(GetType().Name + ": a view definition has no instances!");
        }

        public bool AggregatedValue()
        {
            return false;
        }
        
        public IDataSource GetDataSource(String[] dataSourcePath)
        {
            // Ignores the path, even a null or empty one, and returns the view itself.
            return this;
        }
        
		/// <summary>
		/// Wraps the operation, object name, attribute name and new name in an STTVStackItem and
		/// hands it to TryExecute on a new CTextTagsInView for this view. The handlers pass null
		/// for names an operation does not use, e.g. DeleteObject passes only the extender name.
		/// </summary>
		public void TrySetText(ETTVStackOperation op, string objectName, string attributeName, string newName)
        {
            new CTextTagsInView(this).TryExecute(new STTVStackItem(op, objectName, attributeName, newName));
        }

        /// <summary>
        /// Does nothing when the base entity is not in the snapshot. Otherwise it adds the base
        /// entity first, then each extender, and the view last, so what the view depends on comes
        /// before it in copyList.
        /// </summary>
        public override void ToCopy(CModel model, List<CModelElement> copyList)
        {
            CEntity entity = model.Snapshot.Entities.Find(new CModelFinder(EntityName).FindEntity);

            if (entity != null)
            {
                entity.ToCopy(model, copyList);
                foreach (CExtendWith extendWith in Extenders)
                    extendWith.ToCopy(model, copyList);
                AddToCopy(copyList, this);
            }
        }
    }
}
