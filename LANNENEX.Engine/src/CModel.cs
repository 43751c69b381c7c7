/*
 * Keeps a data model as an ordered history of evolution steps, together with its model info,
 * naming convention, publish, presentation, documentation and applications sections, and reads,
 * writes and renders all of them. The current state is not stored directly. TakeSnapshot replays
 * every step into a fresh snapshot, and AddChange checks one new step, appends it and applies it
 * at once. During a replay the m_duringSnapshot flag routes events so that only the snapshot hears
 * them, and a replayed snapshot step replaces the working snapshot. Version numbers come from the
 * snapshot's release count and the last step's sequence number, so the history must be loaded or
 * built before a snapshot is taken.
 */
using System;
using System.Collections.Generic;
using System.Net;

namespace LANNENEX.Engine
{
    public class CModel : CModelElement
    {
        CModelInfo m_modelInfo = new CModelInfo();
        List<CEvolution> m_evolutions = new List<CEvolution>();
        CPublish m_publish = new CPublish();
        CPresentation m_presentation = new CPresentation();
        CDocumentation m_documentation = new CDocumentation();
        CApplications m_applications = new CApplications();
        CConvention m_naming = new CConvention();

        /// <summary>
        /// Set by the first FromXML call, so a second load into the same instance throws instead of
        /// merging two histories into one list.
        /// </summary>
        bool m_xmlFileLoaded = false;
        /// <summary>
        /// True only while TakeSnapshot or GenerateCode replays the history. It makes SendEvent
        /// skip the publish, presentation and documentation sections, and it lets OnSnapshotEvent
        /// replace the working snapshot.
        /// </summary>
        bool m_duringSnapshot = false;
        /// <summary>
        /// Stays null until TakeSnapshot, AddChange or GenerateCode builds it; Version and
        /// MinorVersion report 0 while it is null.
        /// </summary>
        CSnapshot m_snapshot = null;

        public override string ToString() {
            return ModelInfo.Name;
        }
        public CModelInfo ModelInfo {
		    get { return m_modelInfo; }
	    }
        public List<CEvolution> Evolutions
	    {
		    get { return m_evolutions;}
	    }
        public CSnapshot Snapshot
	    {
		    get { return m_snapshot;}
	    }
        public CPublish Publish
	    {
		    get { return m_publish;}
	    }
        public CPresentation Presentation
	    {
		    get { return m_presentation;}
	    }
        public CDocumentation Documentation
	    {
		    get { return m_documentation;}
	    }
        public CApplications Applications
	    {
		    get { return m_applications; }
	    }
        public CConvention Naming
        {
		    get { return m_naming; }
            set {
                m_naming = value ?? new CConvention();
                this.Dirty = true;
            }
	    }
        /// <summary>
        /// Counts the releases in the current snapshot; a model whose snapshot has not been built
        /// reports 0 even if its history holds releases.
        /// </summary>
        public int Version {
            get {
                if (Snapshot == null) {
                    return 0;
                }
                return Snapshot.Releases;
            }
        }
        /// <summary>
        /// Counts the steps since the last release: a history ending at sequence 12 with its last
        /// release at 9 gives 3.
        /// </summary>
        public int MinorVersion {
            get {
                if (Snapshot == null) {
                    return 0;
                }
                return this.SequenceNumber - Snapshot.ReleaseSequenceNumber;
            }
        }
        /// <summary>
        /// Read from the last list entry rather than from a maximum, so it relies on the list being
        /// kept in sequence order, as AddChange does by numbering each new step last + 1; an empty
        /// history gives 0.
        /// </summary>
        public int SequenceNumber {
            get {
                if (Evolutions.Count > 0) {
                    return Evolutions[Evolutions.Count - 1].SequenceNumber;
                }
                return 0;
            }
        }

        /// <summary>
        /// Reads child elements in any order and dispatches on their names. The singleton sections
        /// throw on a repeat, but only when the earlier occurrence already filled them, because the
        /// check looks at the content read so far.
        /// </summary>
        public override void FromXML(CXmlReader reader, System.Xml.XmlNode node) {

            if (m_xmlFileLoaded){
                throw new CModelException(this.GetType().Name + ": model alreay loaded from file!");
            }
            m_xmlFileLoaded = true;

            foreach (System.Xml.XmlNode child in node.ChildNodes) {
                if(child.NodeType == System.Xml.XmlNodeType.Element) {

                    if (child.Name.CompareTo("lannenex:modelInfo")==0) {
                        // Model info counts as already read once any of name, prefix or GUID is
                        // non-empty.
                        if (
                            ModelInfo.Name != ""
                            || ModelInfo.Prefix != ""
                            || ModelInfo.Guid != ""
                        ) {
                            throw new CModelException(this.GetType().Name + ": multiple occurances of "+child.Name+" in "+node.Name+"!");
                        }
                        ModelInfo.FromXML(reader, child);
                    } else
                    if (child.Name.CompareTo("lannenex:evolution") == 0) {
                        // Each element child becomes one evolution object, in document order;
                        // several evolution elements all append to the same list.
                        foreach(System.Xml.XmlNode echild in child.ChildNodes) {
                            if (echild.NodeType == System.Xml.XmlNodeType.Element) {
                                CEvolution ev = null;
                            
                                switch(echild.Name) {

                                case "lannenex:newEntity":
                                    ev = new CNewEntity();
                                    break;
                                case "lannenex:renameEntity":
                                    ev = new CRenameEntity();
                                    break;
                                case "lannenex:deleteEntity":
                                    ev = new CDeleteEntity();
                                    break;
                                
                                case "lannenex:newRelation":
                                    ev = new CNewRelation();
                                    break;
                                case "lannenex:renameRelation":
                                    ev = new CRenameRelation();
                                    break;
                                case "lannenex:editRelation":
                                    ev = new CEditRelation();
                                    break;
                                case "lannenex:deleteRelation":
                                    ev = new CDeleteRelation();
                                    break;
                                
                                case "lannenex:newAttribute":
                                    ev = new CNewAttribute();
                                    break;
                                case "lannenex:renameAttribute":
                                    ev = new CRenameAttribute();
                                    break;
                                case "lannenex:editAttribute":
                                    ev = new CEditAttribute();
                                    break;
                                case "lannenex:deleteAttribute":
                                    ev = new CDeleteAttribute();
                                    break;

                                case "lannenex:release":
                                    ev = new CRelease();
                                    break;

                                case "lannenex:newSpecialization":
                                    ev = new CNewSpecialization();
                                    break;
                                case "lannenex:deleteSpecialization":
                                    ev = new CDeleteSpecialization();
                                    break;

                                case "lannenex:newIndex":
                                    ev = new CNewIndex();
                                    break;
                                case "lannenex:deleteIndex":
                                    ev = new CDeleteIndex();
                                    break;

                                case "lannenex:snapshot":
                                    ev = new CSnapshot();
                                    break;

                                case "lannenex:newInstance":
                                    ev = new CNewInstance();
                                    break;
                                case "lannenex:editInstance":
                                    ev = new CEditInstance();
                                    break;
                                case "lannenex:deleteInstance":
                                    ev = new CDeleteInstance();
                                    break;

                                case "lannenex:sortAttribute":
                                    ev = new CSortAttribute();
                                    break;

                                case "lannenex:noop":
                                    ev = new CNoOperation();
                                    break;
                                
                                default:
                                    // When Raise returns, ev stays null, so the unknown step is
                                    // skipped and nothing is added.
                                    reader.Raise(this.GetType().Name + ": unknown element "+echild.Name+" in " +child.Name+"!");
                                    break;
                                }

                                // The step joins the list before its own contents are read.
                                if (ev != null) {
                                    Evolutions.Add(ev);
                                    ev.FromXML(reader, echild);
                                 }
                            }
                        }
                    } else
                    if (child.Name.CompareTo("lannenex:publish") == 0) {
                        if(Publish.Interfaces.Count > 0 || Publish.Views.Count > 0){
                            throw new CModelException(this.GetType().Name + ": multiple occurances of "+child.Name+" in "+node.Name+"!");
                        }
                        Publish.FromXML(reader, child);
                    } else
                    if (child.Name.CompareTo("lannenex:presentation") == 0) {
                        if(Presentation.Diagrams.Count > 0){
                            throw new CModelException(this.GetType().Name + ": multiple occurances of "+child.Name+" in "+node.Name+"!");
                        }
                        this.Presentation.FromXML(reader, child);
                    } else
                    if (child.Name.CompareTo("lannenex:documentation") == 0) {
                        if(Documentation.Texts.Count > 0){
                            throw new CModelException(this.GetType().Name + ": multiple occurances of "+child.Name+" in "+node.Name+"!");
                        }
                        this.Documentation.FromXML(reader, child);
                    } else
                    if (child.Name.CompareTo("lannenex:applications") == 0) {
                        if(Applications.Applications.Count > 0){
                            throw new CModelException(this.GetType().Name + ": multiple occurances of "+child.Name+" in "+node.Name+"!");
                        }
                        this.Applications.FromXML(reader, child);
                    } else
                    if (child.Name.CompareTo("lannenex:naming") == 0) {
                        // Naming has no repeat check; a second naming element is read into the
                        // same convention object.
                        this.Naming.FromXML(reader, child);
                    } else
                        reader.Raise(this.GetType().Name + ": unknown element " +child.Name+" in "+node.Name+"!");
                }
            }

            // Cleared last because reading sets values through properties; a freshly loaded model
            // then reports no change of its own.
            this.Dirty = false;
        }
        /// <summary>
        /// Writes all steps in list order inside one evolution element, the shape FromXML reads
        /// back into the same order.
        /// </summary>
        void WriteEvolutionToXML(CXmlWriter writer) {
            writer.WriteStartElement("lannenex:evolution");

            foreach (CEvolution ev in Evolutions) {
                ev.ToXML(writer);
            }
            
            writer.WriteEndElement();
        }
        /// <summary>
        /// Writes the sections in a fixed order, while FromXML accepts them in any order.
        /// </summary>
        public override void ToXML(CXmlWriter writer) {
            writer.WriteStartElement("lannenex","model","http://www.selvoro/ns/lannenex/");

            this.ModelInfo.ToXML(writer);
            // A naming equal to the default writes nothing at all; loading then yields a fresh
            // default, which gives the same result.
            if (!this.Naming.IsDefault()) this.Naming.ToXML(writer);
            this.WriteEvolutionToXML(writer);
            this.Publish.ToXML(writer);
            this.Presentation.ToXML(writer);
            this.Documentation.ToXML(writer);
            this.Applications.ToXML(writer);

            writer.WriteEndElement();
            this.Dirty = false;
        }

        /// <summary>
        /// Null becomes an empty string, so a missing name renders as nothing instead of failing
        /// inside the encoder.
        /// </summary>
        private static string Html(string text) {
            return WebUtility.HtmlEncode(text ?? string.Empty);
        }

        /// <summary>
        /// Emits an HTML index of links followed by the items themselves, each under an anchor
        /// matching its link; an entity named Order gets the link "#entity.Order" and the anchor
        /// "entity.Order". Every list is sorted once and reused for the index and the body, so both
        /// show the same order. Deleted entities are left out of both. The Views and Interfaces
        /// headings appear only when those lists are non-empty, but the Drawings and Entities
        /// headings always appear. writer.Parent points at the model while the children render and
        /// is restored afterwards.
        /// </summary>
        public override void ToDocument(CHtmlWriter writer) {
            CModelElement p = writer.Parent;
            writer.Parent = this;

            writer.WriteLine("<div class=\"model\">");
            writer.WriteLine("<div class=\"modelName\">"+Html(this.ModelInfo.Name)+"</div>");
            if (Evolutions.Count > 0) {
                writer.WriteLine("<div class=\"modelDecription\">Model documentation at evolution "+ Evolutions[Evolutions.Count-1].SequenceNumber + "</div>");
            } else {
                writer.WriteLine("<div class=\"modelDecription\">Model is empty</div>");
            }
            this.ModelInfo.ToDocument(writer);

            writer.WriteLine("<table cellpadding=\"0\" cellspacing=\"0\">");
            writer.WriteLine("<tr><td><div class=\"indexHeading\">Drawings</div></td></tr>");
            // Sorting a copy leaves the order of the section's own list unchanged.
            List<CDiagram> drawings = new List<CDiagram>(this.Presentation.Diagrams);
            drawings.Sort(CDiagram.CompareByName);
            foreach (CDiagram d in drawings) {
                writer.WriteLine("<tr><td><a class=\"indexLink\" href=\"#diagram." + Html(d.Name) + "\">" + Html(d.Name) + "</a></td></tr>");
            }

            writer.WriteLine("<tr><td><div class=\"indexHeading\">Entities</div></td></tr>");
            // Needs a built snapshot, since the entity list is taken from it.
            List<CEntity> entities = new List<CEntity>(this.Snapshot.Entities);
            entities.Sort(CEntity.CompareByName);
            foreach (CEntity e in entities) {
                if (!e.Deleted) {
                    writer.WriteLine("<tr><td><a class=\"indexLink\" href=\"#entity." + Html(e.Name) + "\">" + Html(e.Name) + "</a></td></tr>");
                }
            }
 
            List<CView> views = new List<CView>(Publish.Views);
            views.Sort(CView.CompareByName);
            if (views.Count > 0) {
                writer.WriteLine("<tr><td><div class=\"indexHeading\">Views</div></td></tr>");
                foreach (CView v in views) {
                    writer.WriteLine("<tr><td><a class=\"indexLink\" href=\"#view." + Html(v.Name) + "\">" + Html(v.Name) + "</a></td></tr>");
                }
            }
            List<CInterface> interfaces = new List<CInterface>(Publish.Interfaces);
            interfaces.Sort(CInterface.CompareByName);
            if(interfaces.Count > 0) {
                writer.WriteLine("<tr><td><div class=\"indexHeading\">Interfaces</div></td></tr>");
                foreach (CInterface i in interfaces) {
                    writer.WriteLine("<tr><td><a class=\"indexLink\" href=\"#interface." + Html(i.Name) + "\">" + Html(i.Name) + "</a></td></tr>");
                }
            }

            writer.WriteLine("</table>");

            writer.WriteLine("<div class=\"modelItemLabel\">Drawings in "+Html(this.ModelInfo.Name)+"</div>");
            foreach (CDiagram d in drawings) {
                writer.WriteLine("<div class=\"modelItem\"><a name=\"diagram." + Html(d.Name) + "\">" + Html(d.Name) + "</a></div>");
                d.ToDocument(writer);
            }
            writer.WriteLine("<div class=\"modelItemLabel\">Entities in "+Html(this.ModelInfo.Name)+"</div>");
            foreach (CEntity e in entities) {
                if(!e.Deleted) {
                    writer.WriteLine("<div class=\"modelItem\"><a name=\"entity." + Html(e.Name) + "\">" + Html(e.Name) + "</a></div>");
                    e.ToDocument(writer);
                }
            }
            if (views.Count > 0) {
                writer.WriteLine("<div class=\"modelItemLabel\">Views in " + Html(this.ModelInfo.Name) + "</div>");
                foreach (CView v in views) {
                    writer.WriteLine("<div class=\"modelItem\"><a name=\"view." + Html(v.Name) + "\">" + Html(v.Name) + "</a></div>");
                    v.ToDocument(writer);
                }
            }
            if(interfaces.Count > 0) {
                writer.WriteLine("<div class=\"modelItemLabel\">Interfaces in "+Html(this.ModelInfo.Name)+"</div>");
                foreach (CInterface i in interfaces) {
                    writer.WriteLine("<div class=\"modelItem\"><a name=\"interface." + Html(i.Name) + "\">" + Html(i.Name) + "</a></div>");
                    i.ToDocument(writer);
                }
            }

            writer.WriteLine("<div class=\"modelNamingConvention\">Name convention</div>");
            this.Naming.ToDocument(writer);
            writer.WriteLine("</div>");

            writer.Parent = p;
        }

        /// <summary>
        /// Stamps the model on the event, then passes it to OnEvent only when the event has a
        /// parent or targets the model itself; any other event is dropped.
        /// </summary>
        public void FireEvent(CModelEvent modelEvent) {
            modelEvent.Model = this;
            if (modelEvent.Parent != null || modelEvent.Element == this) {
                this.OnEvent(modelEvent);
            }
        }
        /// <summary>
        /// The snapshot hears every event first. The other sections hear events only outside a
        /// replay, so rebuilding the history changes only the snapshot.
        /// </summary>
        public override void SendEvent(CModelEvent modelEvent) {

            if(Snapshot != null) {
                Snapshot.OnEvent(modelEvent);
            }
            if (m_duringSnapshot == false) {
                Publish.OnEvent(modelEvent);
                Presentation.OnEvent(modelEvent);
                Documentation.OnEvent(modelEvent);
            }
        }

        /// <summary>
        /// During a replay, a stored snapshot step replaces the working snapshot with a new one
        /// built from it, so later steps build on that new object. Outside a replay the event is
        /// ignored.
        /// </summary>
        protected override void OnSnapshotEvent(CModelEvent modelEvent) {
            if (m_duringSnapshot == true) {
                CSnapshot snapshot = (CSnapshot)modelEvent.Element;
                m_snapshot = new CSnapshot(snapshot);
            }
        }
        protected override void OnRenameEntityEvent(CModelEvent modelEvent) {
            CRenameEntityEvent renameEntityEvent = (CRenameEntityEvent)modelEvent;
            CEntity entity = (CEntity)renameEntityEvent.Element;

            // Builds both keys from the entity's current name and the new name: renaming A to B
            // passes "CEntity.A" and "CEntity.B".
            CObjectID.DuplicateMaxID("CEntity." + entity.Name, "CEntity." + renameEntityEvent.NewName);
        }
        protected override void OnRenameRelationEvent(CModelEvent modelEvent) {
            CRenameRelationEvent renameRelationEvent = (CRenameRelationEvent)modelEvent;
            CRelation relation = (CRelation)renameRelationEvent.Element;

            CObjectID.DuplicateMaxID("CRelation." + relation.Name, "CRelation." + renameRelationEvent.NewName);
        }

        /// <summary>
        /// Starts from an empty snapshot and evolves every step in list order with the replay flag
        /// set, then returns the rebuilt state.
        /// </summary>
        public CSnapshot TakeSnapshot() {

            m_snapshot = new CSnapshot();
            m_duringSnapshot = true;

            foreach (CEvolution ev in this.Evolutions) {
                ev.Evolve(this);
            }

            m_duringSnapshot = false;
            return Snapshot;
        }

        /// <summary>
        /// Builds the snapshot if it is missing, numbers the change, and asks HasEffect against the
        /// current state. A model exception becomes CChangeNotAddedException and a false answer
        /// becomes CChangeHasNoEffectException; in both cases the history is unchanged. Dirty is
        /// set only after the change applies.
        /// </summary>
        public void AddChange(CEvolution change) {
            if (Snapshot == null) {
                TakeSnapshot();
            }
            // Numbers the change last + 1, or 1 for an empty history, so a history ending at 7
            // gives 8. The number stays on the change object even if the change is then rejected.
            change.SequenceNumber = ((Evolutions.Count > 0) ? Evolutions[Evolutions.Count - 1].SequenceNumber + 1 : 1);

            bool willHaveEffect = false;
            try {
                willHaveEffect = change.HasEffect(this);
            } catch(CModelException e) {
                throw new CChangeNotAddedException("Change not added to model evolution: ["+change.ToString()+"]", e);
            }
            if (willHaveEffect == false) {
                throw new CChangeHasNoEffectException(this.GetType().Name + ": attempt to add evolution item with no effect!");
            }

            // The change is in the history while it is applied, so that its events find their
            // parent; if Evolve throws, it is taken out again, but the snapshot may already be
            // partly altered.
            Evolutions.Add(change);
            try {
                change.Evolve(this);
            } catch {
                Evolutions.Remove(change);
                throw;
            }
            this.Dirty = true;
        }
        /// <summary>
        /// Records a new snapshot built from the current one as a step, through AddChange, so the
        /// same numbering and effect checks apply.
        /// </summary>
        public void AddChangeFromSnapshot() {
            if (Snapshot == null) {
                throw new CModelException(this.GetType().Name + ": can't add missing (null) snapshot to evolution!");
            }
            this.AddChange(new CSnapshot(Snapshot));
        }

        /// <summary>
        /// Replays the history like TakeSnapshot, but hands each step to the generator before it is
        /// applied, so Generate sees the state just before that step. Start runs once before the
        /// first step and End once after the last, and the snapshot is left at the final state.
        /// </summary>
        public CGeneratedCode GenerateCode(ICodeGenerator iCodeGenerator) {

            m_snapshot = new CSnapshot();
            m_duringSnapshot = true;

            iCodeGenerator.Start(this);
            foreach (CEvolution ev in this.Evolutions) {
                iCodeGenerator.Generate(this, ev);
                ev.Evolve(this);
            }
            iCodeGenerator.End(this);

            m_duringSnapshot = false;
            return iCodeGenerator.GeneratedCode;
        }

        /// <summary>
        /// Builds a new history that reproduces the snapshot's current state without its past,
        /// working on objects made with copy constructors. The order is structure first (entities
        /// without indexes or instances, then relations and specializations), then indexes, then
        /// the instance data of entities, relations and specializations. Deleted items are dropped.
        /// Sequence numbers run from 1 without gaps: with two entities, one relation and no
        /// specializations, the steps are 1, 2 and 3, and index steps start at 4.
        /// </summary>
        public List<CEvolution> GetEvolutionFromSnapshot() {
           
            if (Snapshot == null) {
                throw new CModelException(this.GetType().Name + ": can't generate evolution without snapshot!");
            }

            List<CEvolution> generatedEvolution = new List<CEvolution>();
            int seqno = 1;

            foreach (CEntity entity in Snapshot.Entities) {
                if (!entity.Deleted) {
                    CNewEntity newEntity = new CNewEntity();
                    newEntity.Entity = new CEntity(entity);
                    newEntity.Entity.Indexes.Clear();
                    newEntity.Entity.Instances.Clear();
                    // Stepping i back after a removal re-checks the slot the next item slid into.
                    // With [a, b deleted, c], b is removed at i = 1, i drops to 0, and the next
                    // pass checks c at 1.
                    for (int i = 0; i < newEntity.Entity.Attributes.Count;++i ) {
                        CAttribute attribute = newEntity.Entity.Attributes[i];
                        attribute.Instances.Clear();
                        if (attribute.Deleted) {
                            newEntity.Entity.Attributes.Remove(attribute);
                            --i;
                        }
                    }
                    newEntity.SequenceNumber = seqno++;
                    generatedEvolution.Add(newEntity);
                }
            }
            foreach (CRelation relation in Snapshot.Relations) {
                if (!relation.Deleted) {
                    CNewRelation newRelation = new CNewRelation();
                    newRelation.Relation = new CRelation(relation);
                    newRelation.Relation.Instances.Clear();
                    newRelation.Relation.Node1.References.Clear();
                    newRelation.Relation.Node2.References.Clear();
                    newRelation.SequenceNumber = seqno++;
                    generatedEvolution.Add(newRelation);
                }
            }
            foreach (CSpecialization specialization in Snapshot.Specializations) {
                if (!specialization.Deleted) {
                    CNewSpecialization newSpecialization = new CNewSpecialization();
                    newSpecialization.Specialization = new CSpecialization(specialization);
                    newSpecialization.Specialization.Specialized.Clear();
                    newSpecialization.SequenceNumber = seqno++;
                    generatedEvolution.Add(newSpecialization);
                }
            }
            foreach (CEntity entity in Snapshot.Entities) {
                if (!entity.Deleted) {
                    CNewIndex newIndex = new CNewIndex();
                    newIndex.Entity = new CEntity(entity);
                    newIndex.Entity.Attributes.Clear();
                    newIndex.Entity.Instances.Clear();
                    for (int i = 0; i < newIndex.Entity.Indexes.Count; ++i) {
                        CIndex index = newIndex.Entity.Indexes[i];
                        if (index.Deleted) {
                            newIndex.Entity.Indexes.Remove(index);
                            --i;
                        }
                    }
                    // An index step is added only for an entity that keeps at least one
                    // non-deleted index.
                    if (newIndex.Entity.Indexes.Count > 0) {
                        newIndex.SequenceNumber = seqno++;
                        generatedEvolution.Add(newIndex);
                    }
                }
            }
            foreach (CEntity entity in Snapshot.Entities) {
                if (!entity.Deleted) {
                    CNewInstance newInstance = new CNewInstance();
                    // An instance step keeps the entity's attributes and instances but no indexes,
                    // and is added only when instances exist.
                    newInstance.Entity = new CEntity(entity);
                    newInstance.Entity.Indexes.Clear();
                    if (newInstance.Entity.Instances.Count > 0) {
                        newInstance.SequenceNumber = seqno++;
                        generatedEvolution.Add(newInstance);
                    }
                }
            }
            foreach (CRelation relation in Snapshot.Relations) {
                if (!relation.Deleted) {
                    CNewInstance newInstance = new CNewInstance();
                    newInstance.Relation = new CRelation(relation);
                    if (newInstance.Relation.Instances.Count > 0) {
                        newInstance.SequenceNumber = seqno++;
                        generatedEvolution.Add(newInstance);
                    }
                }
            }
            foreach (CSpecialization specialization in Snapshot.Specializations) {
                if (!specialization.Deleted) {
                    CNewInstance newInstance = new CNewInstance();
                    newInstance.Specialization = new CSpecialization(specialization);
                    if (newInstance.Specialization.Specialized.Count > 0) {
                        newInstance.SequenceNumber = seqno++;
                        generatedEvolution.Add(newInstance);
                    }
                }
            }

            return generatedEvolution;
        }
        /// <summary>
        /// Replaces the history with the given list, then appends a release step numbered after the
        /// list's last step, which records where the list came from. The release is first sent as a
        /// CCheckEvent. On any exception the old list is restored and the error is wrapped in a
        /// CModelException. When the new list is non-empty, the comment reads the old list's last
        /// step, so the old list must then hold at least one step.
        /// </summary>
        public void SetEvolution(List<CEvolution> newEvolution) {

            List<CEvolution> oldEvolution = this.m_evolutions;

            m_evolutions = newEvolution;

            CRelease release = new CRelease();
            if (Evolutions.Count > 0) {
                // A new list ending at sequence 9 gets its release at 10.
                release.SequenceNumber = Evolutions[Evolutions.Count -1].SequenceNumber + 1;
                release.Comment = "Created from snapshot of model "
                                + ModelInfo.Name + " (" + ModelInfo.Prefix + "," + ModelInfo.Guid
                                + ") at evolution #" + oldEvolution[oldEvolution.Count-1].SequenceNumber;
            } else {
                release.SequenceNumber = 1;
                release.Comment = "Created from empty model "
                                + ModelInfo.Name + " (" + ModelInfo.Prefix + "," + ModelInfo.Guid
                                + ") ";
            }
            CCheckEvent ev = new CCheckEvent(release);
            try {

                this.FireEvent(ev);
                this.m_evolutions.Add(release);
                ModelInfo.Guid = System.Guid.NewGuid().ToString();
                this.Snapshot.Refactored(release);
                
            } catch(Exception e) {
                m_evolutions = oldEvolution;
                throw new CModelException(this.GetType().Name + ": New evolution not consistent with model!", e);
             }
        }
        /// <summary>
        /// Finds the snapshot step with the highest sequence number and removes every step before
        /// it, so the history then begins with that snapshot; without any snapshot step nothing
        /// changes. For steps 1 to 10 with snapshots at 4 and 6, steps 1 to 5 are removed. This
        /// relies on the list being in sequence order, and Dirty is set only when something is
        /// removed.
        /// </summary>
        public void TruncateEvolution() {
            List<CEvolution> snapshots = this.Evolutions.FindAll(new CModelFinder("CSnapshot").FindEvolutionByType);
            if (snapshots.Count == 0) {
                return;
            }
            snapshots.Sort(CEvolution.CompareSeqNo);
            while (Evolutions[0].SequenceNumber < snapshots[snapshots.Count - 1].SequenceNumber) {
                Evolutions.RemoveAt(0);
                this.Dirty = true;
            }
        }

        /// <summary>
        /// True if the model itself or any section reports a change; the snapshot is not consulted.
        /// </summary>
        public override bool IsDirty() {
            return (
                Dirty
                || Naming.IsDirty()
                || ModelInfo.IsDirty()
                || Presentation.IsDirty()
                || Publish.IsDirty()
                || Documentation.IsDirty()
                || Applications.IsDirty()
            );
        }

        /// <summary>
        /// The model is the root, so it has no parent.
        /// </summary>
        public override CModelElement GetParent(CModel model) {
            return null;
        }
    }

}
