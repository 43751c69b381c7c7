using System;
using System.Collections.Generic;
using System.Xml;

namespace LANNENEX.Engine {
    public class CInterface : CModelElement {

        #region Properties

        /// <summary>
        /// Each setter sets Dirty. Calls like Methods.Add change the list without passing through a
        /// setter, so IsDirty also compares the method count through DirtyContainer.
        /// </summary>
        public string Name {
            get { return m_name; }
            set { m_name = value; Dirty = true; }
        }

        /// <summary>
        /// Replacing the whole list marks the interface dirty. Adding or removing items is only
        /// noticed later, when IsDirty finds the count differs from the recorded one.
        /// </summary>
        public List<CMethod> Methods {
            get { return m_methods; }
            set { m_methods = value; Dirty = true; }
        }

        public bool IsPrivate {
            get { return m_isPrivate; }
            set { m_isPrivate = value; Dirty = true; }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Fills this instance from the node and appends parsed methods to the existing list
        /// without clearing it. If Name is already set when this is called, the first lannenex:name
        /// element throws as a duplicate.
        /// </summary>
        public override void FromXML(CXmlReader reader, XmlNode node) {
            // Both the prefixed element name and the node type must match; otherwise it throws
            // before any state is touched.
            if (node.Name.CompareTo("lannenex:interface") != 0 || node.NodeType != XmlNodeType.Element) {
                throw new CModelException(GetType().Name + ": node of wrong type: " + node.NodeType.ToString() + " " + node.Name);
            }

            foreach (XmlNode childNode in node.ChildNodes) {
                // Text, whitespace and comment children are skipped without any report.
                if (childNode.NodeType == XmlNodeType.Element) {

                    string nodeName = childNode.Name;
                    switch (nodeName) {

                        case "lannenex:name":
                            // Name starts as the empty string, so a non-empty name means a
                            // lannenex:name element was already read; an empty lannenex:name element gets
                            // past this check and is caught by the final check after the loop.
                            if (Name != String.Empty) {
                                throw new CModelException(GetType().Name + ": multiple occurances of " +
                                    childNode.Name + " in " + node.Name + "!");
                            }
                            Name = childNode.InnerText;
                            break;

                        case "lannenex:method":
                            #region Method
                            {
                                // name starts empty so it can act as the 'already read' marker.
                                // description starts null so a missing description differs from an
                                // empty one; an empty description element still sets "", and a
                                // second description element then throws.
                                string name = string.Empty;
                                string description = null;
                                bool userManaged = false;
                                bool isPrivate = false;
                                CMethod method = null;
                                foreach (XmlNode subChildNode in childNode.ChildNodes) {
                                    if (subChildNode.NodeType == XmlNodeType.Element) {
                                        nodeName = subChildNode.Name;
                                        switch (nodeName) {

                                            case "lannenex:name":
                                                // An empty lannenex:name element leaves name empty,
                                                // so a second name element gets past this check.
                                                if (name != String.Empty) {
                                                    throw new CModelException(GetType().Name + ": multiple occurances of " +
                                                        subChildNode.Name + " in " + childNode.Name + "!");
                                                }
                                                name = subChildNode.InnerText;
                                                break;
                                            case "lannenex:description":
                                                if (description != null) {
                                                    throw new CModelException(GetType().Name + ": multiple occurances of " +
                                                        subChildNode.Name + " in " + childNode.Name + "!");
                                                }
                                                description = subChildNode.InnerText;
                                                break;
                                            // The two flags have no duplicate check; when an
                                            // element repeats, the last one wins.
                                            case "lannenex:userManaged":
                                                userManaged = BoolInnerText(subChildNode);
                                                break;
                                            case "lannenex:isPrivate":
                                                isPrivate = BoolInnerText(subChildNode);
                                                break;

                                            case "lannenex:entityMethod":
                                            case "lannenex:viewMethod":
                                            case "lannenex:relationMethod":
                                            case "lannenex:customMethod":
                                            case "lannenex:composedMethod":

                                                // A second kind element in the same lannenex:method
                                                // throws here, after the first one has already been
                                                // added to Methods.
                                                if (method != null) {
                                                    throw new CModelException(GetType().Name + ": multiple occurances of " +
                                                        subChildNode.Name + " in " + childNode.Name + "!");
                                                }
                                                // This catches both a missing name and a name
                                                // element that comes after the kind element, because
                                                // the name is read in document order.
                                                if (name == string.Empty) {
                                                    throw new CModelException(GetType().Name +
                                                        ": element lannenex:name missing or empty in lannenex:method!");
                                                }
                                                // The five branches match the five case labels one
                                                // to one, so method is assigned by the end of this
                                                // chain.
                                                if (subChildNode.Name.CompareTo("lannenex:entityMethod") == 0) {
                                                    method = new CEntityMethod();
                                                }
                                                else if (subChildNode.Name.CompareTo("lannenex:viewMethod") == 0) {
                                                    method = new CViewMethod();
                                                }
                                                else if (subChildNode.Name.CompareTo("lannenex:relationMethod") == 0) {
                                                    method = new CRelationMethod();
                                                }
                                                else if (subChildNode.Name.CompareTo("lannenex:customMethod") == 0) {
                                                    method = new CCustomMethod();
                                                }
                                                else if (subChildNode.Name.CompareTo("lannenex:composedMethod") == 0) {
                                                    method = new CComposedMethod();
                                                }
                                                // The common fields are collected from sibling
                                                // elements and applied before the method's own
                                                // FromXML runs, so lannenex:name must appear before the
                                                // specific method element inside lannenex:method; a name
                                                // that follows it is rejected as missing.
                                                method.Name        = name;
                                                method.Description = description;
                                                method.UserManaged = userManaged;
                                                method.IsPrivate   = isPrivate;
                                                // The method is added to the list before its own
                                                // FromXML runs. If that parse throws, the partly
                                                // read method is already in Methods.
                                                Methods.Add(method);
                                                method.FromXML(reader, subChildNode);
                                                break;
                                            default:
                                                // Unknown elements inside lannenex:method go to
                                                // reader.Raise instead of throwing directly.
                                                reader.Raise(GetType().Name + ": unknown element " + subChildNode.Name + " in " + childNode.Name + "!");
                                                break;
                                        }
                                    }
                                }
                                // Each lannenex:method must contain exactly one of the five method
                                // kinds; zero throws here, and a second one throws inside the
                                // loop.
                                if (method == null) {
                                    throw new CModelException(GetType().Name + ": no method specification found in lannenex:method!");
                                }
                            }
                            #endregion
                            break;


                        // lannenex:isPrivate is read wherever it sits among the children; ToXML writes
                        // it after all methods.
                        case "lannenex:isPrivate":
                            // No duplicate check here either; the last lannenex:isPrivate read
                            // sets the flag.
                            IsPrivate = BoolInnerText(childNode);
                            break;
                        default:
                            // Unknown direct children of the interface are reported the same way
                            // as unknown ones inside a method.
                            reader.Raise(GetType().Name + ": unknown element " + childNode.Name + " in " + node.Name + "!");
                            break;
                    }
                }
            }
            // The name is required. This one check covers both a missing lannenex:name and an
            // empty one.
            if (Name == String.Empty) {
                throw new CModelException(GetType().Name + ": element lannenex:name missing or empty");
            }
            // Records the loaded method count and clears Dirty, so freshly loaded content counts
            // as unchanged.
            DirtyContainer(false);
        }

        /// <summary>
        /// Writes the order FromXML expects. The interface name comes first. Each method's name
        /// comes before its optional fields and its kind element. The interface's isPrivate comes
        /// last. A null description and false flags are omitted, and reading restores them as null
        /// and false.
        /// </summary>
        public override void ToXML(CXmlWriter writer) {
            writer.WriteStartElement("lannenex:interface");
            writer.WriteElementString("lannenex:name", Name);
            foreach (CMethod method in Methods) {
                writer.WriteStartElement("lannenex:method");

                // The name must be written before method.ToXML writes the kind element, because
                // FromXML rejects a kind element that has no name before it.
                writer.WriteElementString("lannenex:name", method.Name);
                if (method.Description != null) {
                    writer.WriteElementString("lannenex:description", method.Description);
                }
                if (method.UserManaged) {
                    writer.WriteElementString("lannenex:userManaged", method.UserManaged.ToString());
                }
                if (method.IsPrivate) {
                    writer.WriteElementString("lannenex:isPrivate", method.IsPrivate.ToString());
                }

                // The method writes its own kind-specific element inside the lannenex:method
                // wrapper opened above.
                method.ToXML(writer);
                writer.WriteEndElement();
            }
            if (IsPrivate) {
                writer.WriteElementString("lannenex:isPrivate", IsPrivate.ToString());
            }
            writer.WriteEndElement();
            // Saving also records the current count and clears Dirty, as loading does.
            DirtyContainer(false);
        }

        public override void ToDocument(CHtmlWriter writer) {
            // writer.Parent is switched to this interface while its methods render and is restored
            // at the end, so nested output sees this interface as its container.
            CModelElement oldParent = writer.Parent;
            writer.Parent = this;
            writer.WriteLine("<div class=\"interface\">");
            if (IsPrivate) {
                writer.WriteLine("<div class=\"interfacePrivate\">This interface is <span class=\"interfacePrivateFlag\">private</span></div>");
            }
            writer.WriteLine("<table cellpadding=\"0\" cellspacing=\"0\">");
            writer.WriteLine("<tr><td class=\"interfaceMethodsLabel\" colspan=2>Methods</td></tr>");
            foreach (CMethod method in Methods) {
                // Each method becomes one table row: its name in the first cell and its own
                // rendered content in the second.
                writer.Write("<tr><td class=\"interfaceMethodName\">" + method.Name + "</td><td class=\"interfaceMethod\">");
                method.ToDocument(writer);
                writer.Write("</td></tr>");
            }
            writer.WriteLine("</table>");
            // The documentation rendered here comes from the writer's model, not from this
            // interface, and is placed inside the interface div.
            writer.Model.Documentation.ToDocument(writer);
            writer.WriteLine("</div>");
            writer.Parent = oldParent;
        }

        /// <summary>
        /// Adds this interface first, then each method in list order, each method adding its own
        /// parts.
        /// </summary>
        public override void ToCopy(CModel model, List<CModelElement> copyList) {
            AddToCopy(copyList, this);
            foreach (CMethod method in Methods) {
                method.ToCopy(model, copyList);
            }
        }

        /// <summary>
        /// Any dirty method makes the interface dirty. Otherwise the answer comes from the count
        /// comparison in DirtyContainer.
        /// </summary>
        public override bool IsDirty() {
            foreach (CMethod method in Methods) {
                if (method.IsDirty()) return true;
            }
            // Example: loaded with 3 methods, then AddCustomMethod runs, so the count is 4, not 3,
            // and Dirty becomes true. Removing one again does not clear it; only a later FromXML
            // or ToXML does.
            return DirtyContainer();
        }

        /// <summary>
        /// Looks up the parent lazily and caches it. Only model.Publish.Interfaces is searched, by
        /// reference. If no match is found, the field stays null and the search runs again on the
        /// next call.
        /// </summary>
        public override CModelElement GetParent(CModel model) {
            if (m_parent == null) {
                if (model.Publish.Interfaces.Find(i => i == this) != null) {
                    m_parent = model.Publish;
                }
            }
            return m_parent;
        }

        /// <summary>
        /// Forwards the event to every method in the list, in order.
        /// </summary>
        public override void SendEvent(CModelEvent modelEvent) {
            foreach (CMethod method in Methods) {
                method.OnEvent(modelEvent);
            }
        }

        #region Model events
        /// <summary>
        /// Removes every entity method bound to the deleted entity's name. Find restarts from the
        /// front after each Remove, so the list is never changed during an enumeration. The delete
        /// event fires while the method is still in the list.
        /// </summary>
        protected override void OnDeleteEntityEvent(CModelEvent modelEvent) {
            CDeleteEntityEvent deleteEvent = (CDeleteEntityEvent)modelEvent;
            CEntity entity = (CEntity)deleteEvent.Element;
            CEntityMethod method = (CEntityMethod)Methods.Find(new CModelFinder(entity.Name).FindMethodByEntity);
            while (method != null) {
                modelEvent.Model.FireEvent(new CDeleteMethodEvent(method));
                Methods.Remove(method);
                method = (CEntityMethod)Methods.Find(new CModelFinder(entity.Name).FindMethodByEntity);
            }
        }

        /// <summary>
        /// Same loop as for entities, matching view methods by the deleted view's name.
        /// </summary>
        protected override void OnDeleteViewEvent(CModelEvent modelEvent) {
            CDeleteViewEvent deleteEvent = (CDeleteViewEvent)modelEvent;
            CView view = (CView)deleteEvent.Element;
            CViewMethod method = (CViewMethod)Methods.Find(new CModelFinder(view.Name).FindMethodByView);
            while (method != null) {
                modelEvent.Model.FireEvent(new CDeleteMethodEvent(method));
                Methods.Remove(method);
                method = (CViewMethod)Methods.Find(new CModelFinder(view.Name).FindMethodByView);
            }
        }

        /// <summary>
        /// Same loop again, matching relation methods by the deleted relation's name.
        /// </summary>
        protected override void OnDeleteRelationEvent(CModelEvent modelEvent) {
            CDeleteRelationEvent deleteEvent = (CDeleteRelationEvent)modelEvent;
            CRelation relation = (CRelation)deleteEvent.Element;
            CRelationMethod method = (CRelationMethod)Methods.Find(new CModelFinder(relation.Name).FindMethodByRelation);
            while (method != null) {
                modelEvent.Model.FireEvent(new CDeleteMethodEvent(method));
                Methods.Remove(method);
                method = (CRelationMethod)Methods.Find(new CModelFinder(relation.Name).FindMethodByRelation);
            }
        }

        /// <summary>
        /// Acts only when the relation is an entity now but would stop being one under the new
        /// cardinalities. In that case every relation method on it is removed, the same rule
        /// AddRelationMethod enforces when adding.
        /// </summary>
        protected override void OnChangeCardinality(CModelEvent modelEvent) {
            CChangeCardinality changeEvent = (CChangeCardinality)modelEvent;
            CRelation relation = (CRelation)changeEvent.Element;
            if (relation.IsAnEntity()) {
                // Tests a copy of the relation with the new cardinalities so the original is left
                // unchanged. NewCardinality[0] goes to Node1 and [1] goes to Node2.
                CRelation newRelation = new CRelation(relation);
                newRelation.Node1.Cardinality = changeEvent.NewCardinality[0];
                newRelation.Node2.Cardinality = changeEvent.NewCardinality[1];
                if (!newRelation.IsAnEntity()) {
                    CRelationMethod method = (CRelationMethod)Methods.Find(new CModelFinder(relation.Name).FindMethodByRelation);
                    while (method != null) {
                        modelEvent.Model.FireEvent(new CDeleteMethodEvent(method));
                        Methods.Remove(method);
                        method = (CRelationMethod)Methods.Find(new CModelFinder(relation.Name).FindMethodByRelation);
                    }
                }
            }
        }
        #endregion

        #endregion

        #region Methods (interface)

        /// <summary>
        /// Removes only the first method found with that name; an unknown name does nothing. The
        /// delete event fires before removal.
        /// </summary>
        public void DeleteMethod(CModel model, string methodName) {
            CMethod method = Methods.Find(new CModelFinder(methodName).FindMethod);
            if (method != null) {
                model.FireEvent(new CDeleteMethodEvent(method));
                Methods.Remove(method);
            }
        }

        /// <summary>
        /// The rename event fires while the method still has its old name. newMethodName is applied
        /// as given, without going through NewMethodName.
        /// </summary>
        public void RenameMethod(CModel model, string methodName, string newMethodName) {
            CMethod method = Methods.Find(new CModelFinder(methodName).FindMethod);
            if (method != null) {
                model.FireEvent(new CRenameMethodEvent(method, newMethodName));
                method.Name = newMethodName;
            }
        }

        /// <summary>
        /// Example: wantedName "Get" is valid and "Get" and "Get1" exist, so suffix 1 finds "Get1"
        /// taken and suffix 2 returns "Get2". A name that IsValidName rejects falls back to
        /// "Method", "Method1", and so on.
        /// </summary>
        public string NewMethodName(string wantedName) {
            string name = IsValidName(wantedName) ? wantedName : "Method";
            int suffix = 0;
            while (Methods.Find(new CModelFinder(name).FindMethod) != null) {
                ++suffix;
                name = (IsValidName(wantedName) ? wantedName : "Method") + suffix;
            }
            return name;
        }

        public bool NameIsFree(string wantedName) {
            // True only when NewMethodName returns the name unchanged, meaning it passes
            // IsValidName and no method has it yet.
            return wantedName == NewMethodName(wantedName);
        }

        /// <summary>
        /// All the work is delegated to a CImplementEntity object built for this interface and
        /// entity.
        /// </summary>
        public void ImplementEntity(CModel model, CEntity entity) {
            new CImplementEntity(model, this, entity).Implement();
        }

        /// <summary>
        /// Named "CustomMethod", or "CustomMethod1" and so on if taken, and appended to the end of
        /// the list.
        /// </summary>
        public CCustomMethod AddCustomMethod(CModel model) {
            CCustomMethod method = new CCustomMethod();
            method.Name = NewMethodName("CustomMethod");
            Methods.Add(method);
            return method;
        }

        /// <summary>
        /// EntityName and Operation are set first, then the parameters are added. The name is
        /// chosen last, from SuggestName made unique by NewMethodName.
        /// </summary>
        public CEntityMethod AddEntityMethod(CModel model, EOperation operation, CEntity entity) {
            CEntityMethod method = new CEntityMethod();
            method.EntityName = entity.Name;
            method.Operation = operation;
            method.AddAllMethodParameters(model);
            method.Name = NewMethodName(method.SuggestName(model));
            Methods.Add(method);
            return method;
        }

        /// <summary>
        /// Deleted entities or attributes throw, with the entity checked first. Only the one given
        /// attribute becomes a parameter, unlike AddEntityMethod, which adds them all.
        /// </summary>
        public CEntityMethod AddLargeAttributeMethod(CModel model, CEntity entity, EOperation operation, CAttribute attribute) {
            if (entity.Deleted) {
                throw new CModelException(GetType().Name + ": attempt to add large attribute method for deleted entity '" + entity.Name + "'!");
            }
            else if (attribute.Deleted) {
                throw new CModelException(GetType().Name + ": attempt to add large attribute method for deleted attribute '" + attribute.Name + "' in entity '" + entity.Name + "'!");
            }
            CEntityMethod method = new CEntityMethod();
            method.EntityName = entity.Name;
            method.Operation = operation;
            method.AddSpecificMethodParameters(model, new CAttribute[] { attribute });
            method.Name = NewMethodName(method.SuggestName(model));
            Methods.Add(method);
            return method;
        }

        /// <summary>
        /// A relation that is not an entity throws here. OnChangeCardinality applies the same rule,
        /// removing relation methods once a relation stops being an entity.
        /// </summary>
        public CRelationMethod AddRelationMethod(CModel model, EOperation operation, CRelation relation) {
            if (relation.Deleted) {
                throw new CModelException(GetType().Name + ": attempt to add methods for deleted relation '" + relation.Name + "'!");
            }
            else if (!relation.IsAnEntity()) {
                throw new CModelException(GetType().Name + ": can only add a method for symmetric relations and many-to-many relations!");
            }
            CRelationMethod method = new CRelationMethod();
            method.RelationName = relation.Name;
            method.Operation = operation;
            method.AddAllMethodParameters(model);
            method.Name = NewMethodName(method.SuggestName(model));
            Methods.Add(method);
            return method;
        }

        public CViewMethod AddViewMethod(CModel model, CView view) {
            CViewMethod method = new CViewMethod();
            method.ViewName = view.Name;
            method.AddAllMethodParameters(model);
            method.Name = NewMethodName(method.SuggestName(model));
            Methods.Add(method);
            return method;
        }

        /// <summary>
        /// Creates an empty composition with an input dataset named "In" and an output named "Out".
        /// A null or empty name falls back to "Orchestration" before NewMethodName makes it unique.
        /// </summary>
        public CComposedMethod AddComposedMethod(CModel model, string name) {
            CComposedMethod method = new CComposedMethod();
            method.Composition = new CComposition();
            method.Composition.Input = new CDataset();
            method.Composition.Input.Name = "In";
            method.Composition.Output = new CDataset();
            method.Composition.Output.Name = "Out";
            Methods.Add(method);
            method.Name = NewMethodName(String.IsNullOrEmpty(name) ? "Orchestration" : name);
            return method;
        }

        /// <summary>
        /// Chooses the copy target by exact runtime type, so an unlisted subclass falls through to
        /// a plain CMethod copy. Example: copying "Get" when "Get" exists adds "Get1".
        /// </summary>
        public CMethod AddCopyOfMethod(CModel model, CMethod method) {
            CMethod newMethod;
            if (method.GetType() == typeof(CComposedMethod)) {
                newMethod = (method as CComposedMethod).CopyTo(new CComposedMethod());
            }
            else if (method.GetType() == typeof(CCustomMethod)) {
                newMethod = (method as CCustomMethod).CopyTo(new CCustomMethod());
            }
            else if (method.GetType() == typeof(CEntityMethod)) {
                newMethod = (method as CEntityMethod).CopyTo(new CEntityMethod());
            }
            else if (method.GetType() == typeof(CRelationMethod)) {
                newMethod = (method as CRelationMethod).CopyTo(new CRelationMethod());
            }
            else if (method.GetType() == typeof(CViewMethod)) {
                newMethod = (method as CViewMethod).CopyTo(new CViewMethod());
            }
            else {
                newMethod = method.CopyTo(new CMethod());
            }
            newMethod.Name = NewMethodName(newMethod.Name);
            Methods.Add(newMethod);
            return newMethod;
        }

        /// <summary>
        /// Lists each entity or view that at least one method is bound to, once each, with entities
        /// before views for All. Entities come from the snapshot and skip deleted ones; views come
        /// from the published model. Interface throws, and any other type gives an empty array.
        /// </summary>
        public SRelatedObject[] GetRelatedObjects(CModel model, EObjectType objectType) {
            List<SRelatedObject> related = new List<SRelatedObject>();
            if (objectType == EObjectType.Entity || objectType == EObjectType.All) {
                foreach (CEntity entity in model.Snapshot.Entities) {
                    if (!entity.Deleted && Methods.Exists(new CModelFinder(entity.Name).FindMethodByEntity)) {
                        var se = new SRelatedObject();
                        se.type = EObjectType.Entity;
                        se.name = entity.Name;
                        related.Add(se);
                    }
                }
            }
            if (objectType == EObjectType.View || objectType == EObjectType.All) {
                foreach (CView view in model.Publish.Views) {
                    if (Methods.Exists(new CModelFinder(view.Name).FindMethodByView)) {
                        var se = new SRelatedObject();
                        se.type = EObjectType.View;
                        se.name = view.Name;
                        related.Add(se);
                    }
                }
            }
            if (objectType == EObjectType.Interface) {
                throw new CModelException(GetType().Name + ": An interface cannot be related to another interface!");
            }
            return related.ToArray();
        }

        /// <summary>
        /// True if any method is bound to the entity's name; the entity's Deleted flag is not
        /// checked here.
        /// </summary>
        public bool IsImplemented(CModel model, CEntity entity) {
            return Methods.Exists(new CModelFinder(entity.Name).FindMethodByEntity);
        }

        public bool IsImplemented(CModel model, CView view) {
            return Methods.Exists(new CModelFinder(view.Name).FindMethodByView);
        }

        /// <summary>
        /// A null or deleted entity does nothing. Otherwise the methods bound to the entity are
        /// refreshed, except user-managed ones, and then CImplementEntity runs for it.
        /// </summary>
        public void Implement(CModel model, CEntity entity) {
            if (entity != null && !entity.Deleted) {
                List<CMethod> implMethods = Methods.FindAll(new CModelFinder(entity.Name).FindMethodByEntity);
                foreach (CMethod method in implMethods) {
                    if (!method.UserManaged) {
                        method.Update(model);
                    }
                }
                ImplementEntity(model, entity);
            }
        }

        /// <summary>
        /// With no method for the view yet, one is added. Otherwise each non-user-managed view
        /// method is refreshed and no new one is added.
        /// </summary>
        public void Implement(CModel model, CView view) {
            if (view != null) {
                if (!Methods.Exists(new CModelFinder(view.Name).FindMethodByView)) {
                    AddViewMethod(model, view);
                }
                else {
                    List<CMethod> implMethods = Methods.FindAll(new CModelFinder(view.Name).FindMethodByView);
                    foreach (CMethod method in implMethods) {
                        if (!method.UserManaged) {
                            method.Update(model);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes every method against the model except those marked UserManaged, which are left
        /// as they are.
        /// </summary>
        public void UpdateAllMethods(CModel model) {
            foreach (CMethod method in Methods) {
                if (!method.UserManaged) {
                    method.Update(model);
                }
            }
        }

        #endregion

        #region Methods (static)

        /// <summary>
        /// Fits the Comparison&lt;CInterface&gt; delegate shape, so it can be passed to List.Sort
        /// to order interfaces by Name.
        /// </summary>
        public static int CompareByName(CInterface left, CInterface right) {
            return left.Name.CompareTo(right.Name);
        }

        #endregion

        #region Methods (private)

        /// <summary>
        /// Called with no argument, it checks whether the method count changed since the last
        /// snapshot; it can set Dirty but never clears it. Called with a value, it takes a new
        /// snapshot of the count and sets Dirty to that value.
        /// </summary>
        private bool DirtyContainer(bool? dirty = null) {
            if (dirty == null) {
                if (_nMethods != Methods.Count) {
                    Dirty = true;
                }
            }
            else {
                _nMethods = Methods.Count;
                Dirty = dirty.HasValue ? dirty.GetValueOrDefault() : false;
            }
            return Dirty;
        }

        #endregion

        #region Data

        /// <summary>
        /// The method count recorded at the last load or save. Only the count is compared, so
        /// swapping one method for another does not show here.
        /// </summary>
        private int _nMethods;
        /// <summary>
        /// The empty default is what FromXML's duplicate and missing-name checks rely on.
        /// </summary>
        private string m_name = string.Empty;
        private List<CMethod> m_methods = new List<CMethod>();
        private bool m_isPrivate = false;

        #endregion

    }
}
