using System;
using System.Collections.Generic;
using System.Xml;

namespace LANNENEX.Engine
{
    public class CSpecialization : CDataModelElement
    {
        private string                  m_name = string.Empty;
        private string                  m_subEntity = string.Empty;
        private string                  m_superEntity = string.Empty;
        /// <summary>
        /// Several sub IDs may share one super ID, which is why FindSubEntityInstances returns a
        /// list while FindSuperEntityInstanceID returns a single value.
        /// </summary>
        private Dictionary<string, string> m_specialized = new Dictionary<string,string>(); // [pk.subId, pk.superId]

        /// <summary>
        /// Each setter marks the element dirty; FromXML and ToXML clear the flag again once they
        /// finish.
        /// </summary>
        public string Name          { get { return m_name; } 
                                      set { m_name = value; Dirty = true; } }
        public string SubEntity     { get { return m_subEntity; } 
                                      set { m_subEntity = value; Dirty = true; } }
        public string SuperEntity   { get { return m_superEntity; } 
                                      set { m_superEntity = value; Dirty = true; } }
        public Dictionary<string,string> Specialized 
                                    { get { return m_specialized; } }

        /// <summary>
        /// Joins the two entity names, e.g. sub "Car" and super "Vehicle" give "CarExtendsVehicle";
        /// Specializes and the rename handler reapply it so the name follows the entities.
        /// </summary>
        public string SuggestName()
        {
            return this.SubEntity + "Extends" + this.SuperEntity;
        }

        /// <summary>
        /// Reads one lannenex:specialization element. Name, sub entity and super entity must each
        /// appear once and be non-empty. Unknown children go to reader.Raise instead of throwing.
        /// </summary>
        public override void FromXML(CXmlReader reader, XmlNode node)
        {
            if (node.Name.CompareTo("lannenex:specialization") != 0
                || node.NodeType != XmlNodeType.Element)
                throw new CModelException(GetType().Name + ": node of wrong type: " + node.NodeType.ToString() + " " + node.Name);

            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.NodeType != XmlNodeType.Element)
                    continue;

                switch (child.Name)
                {
                    case "lannenex:name":
                        // The duplicate test compares against the empty string, so a first
                        // lannenex:name with empty text does not count as seen and a later one is
                        // accepted; the subEntity and superEntity cases behave the same.
                        if (this.Name != string.Empty)
                            throw new CModelException(GetType().Name + ": multiple occurances of " + child.Name + " in " + node.Name + "!");
                        Name = child.InnerText;
                        break;

                    case "lannenex:subEntity":
                        if (this.SubEntity != string.Empty)
                            throw new CModelException(GetType().Name + ": multiple occurances of " + child.Name + " in " + node.Name + "!");
                        SubEntity = child.InnerText;
                        break;

                    case "lannenex:superEntity":
                        if (this.SuperEntity != string.Empty)
                            throw new CModelException(GetType().Name + ": multiple occurances of " + child.Name + " in " + node.Name + "!");
                        SuperEntity = child.InnerText;
                        break;

                    case "lannenex:deleted":
                        Deleted = BoolInnerText(child);
                        break;

                    // Each lannenex:specialized holds exactly one subID and one superID. A missing ID
                    // or a sub ID seen before throws, which keeps the dictionary key rule.
                    case "lannenex:specialized":
                        string subId = null;
                        string superId = null;
                        foreach (XmlNode n in child.ChildNodes)
                        {
                            if (n.NodeType != XmlNodeType.Element)
                                continue;

                            switch (n.Name)
                            {
                                case "lannenex:subID":
                                    if (subId != null)
                                        throw new CModelException(GetType().Name + ": multiple occurances of " + n.Name + " in " + child.Name + "!");
                                    subId = n.InnerText;
                                    break;
                                case "lannenex:superID":
                                    if (superId != null)
                                        throw new CModelException(GetType().Name + ": multiple occurances of " + n.Name + " in " + child.Name + "!");
                                    superId = n.InnerText;
                                    break;
                                default:
                                    reader.Raise(GetType().Name + ": unknown element " + child.Name + " in " + node.Name + "!");
                                    break;
                            }
                        }
                        
                        if(subId == null)
                            throw new CModelException(GetType().Name + ": lannenex:subID not specified!");
                        if(superId == null)
                            throw new CModelException(GetType().Name + ": lannenex:superID not specified!");
                        // A second lannenex:specialized with a sub ID already read throws here,
                        // before Add could throw its own exception.
                        if(this.Specialized.ContainsKey(subId))
                            throw new CModelException(GetType().Name + ": multiple occurances of instance lannenex:subID = '" + subId + "'!");
                        this.Specialized.Add(subId, superId);
                        break;

                    default:
                        reader.Raise(GetType().Name + ": unknown element " + child.Name + " in " + node.Name + "!");
                        break;
                }
            }
            // Checked after the loop, so child order doesn't matter; a missing element and one
            // with empty text are rejected alike.
            if (Name == string.Empty)
                throw new CModelException(GetType().Name + ": element lannenex:name missing or empty");
            if (SuperEntity == string.Empty)
                throw new CModelException(GetType().Name + ": element lannenex:superEntity missing or empty");
            if (SubEntity == string.Empty)
                throw new CModelException(GetType().Name + ": element lannenex:subEntity missing or empty");

            // The setters called above made the element dirty; clearing here marks a freshly
            // loaded element as unchanged.
            Dirty = false;
        }

        public override void ToXML(CXmlWriter writer)
        {
            writer.WriteStartElement("lannenex:specialization");
            writer.WriteElementString("lannenex:name", this.Name);
            writer.WriteElementString("lannenex:subEntity", this.SubEntity);
            writer.WriteElementString("lannenex:superEntity", this.SuperEntity);
            // Written only when true, so a reader that finds no lannenex:deleted keeps the default.
            if (Deleted)
                writer.WriteElementString("lannenex:deleted", Deleted.ToString());
            // One lannenex:specialized per pair, in dictionary enumeration order; FromXML reads back
            // the same pairs.
            foreach(KeyValuePair<string,string> kvp in Specialized)
            {
                writer.WriteStartElement("lannenex:specialized");
                writer.WriteElementString("lannenex:subID", kvp.Key);
                writer.WriteElementString("lannenex:superID", kvp.Value);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();

            // Saving counts as bringing the element in line with its stored form, so the dirty
            // flag is cleared.
            Dirty = false;
        }

        public override void ToDocument(CHtmlWriter writer)
        {
            // don't document if no entity is available
            if (writer.Parent == null || writer.Parent.GetType().Name.CompareTo("CEntity") != 0)
                return;

            writer.WriteLine("<div class=\"specialization\">");
            CEntity ent = (CEntity)writer.Parent;
            writer.Write("Each instance of " + System.Net.WebUtility.HtmlEncode(ent.Name));

            // Example: with sub "Car" and super "Vehicle", the Car page reads "Each instance of
            // Car has one instance of Vehicle" and the Vehicle page reads "... has zero or one
            // instance of Car".
            if (ent.Name.CompareTo(this.SubEntity) == 0)
            {
                writer.WriteLine(" has <span class=\"specializationCardinality\">one</span> instance of " + System.Net.WebUtility.HtmlEncode(this.SuperEntity));
            }
            else if (ent.Name.CompareTo(this.SuperEntity) == 0)
            {
                writer.WriteLine(" has <span class=\"specializationCardinality\">zero or one</span> instance of " + System.Net.WebUtility.HtmlEncode(this.SubEntity));
            }
            else
            {
                writer.WriteLine(" has nothing with this to do!");
            }

            writer.WriteLine("</div>");
        }

        public CSpecialization() { }

        /// <summary>
        /// Pairs are added one by one, so the copy gets its own dictionary; going through the
        /// setters leaves the copy dirty.
        /// </summary>
        public CSpecialization(CSpecialization copy)
        {
            this.Name = copy.Name;
            this.SubEntity = copy.SubEntity;
            this.SuperEntity = copy.SuperEntity;
            this.Deleted = copy.Deleted;
            foreach (KeyValuePair<string, string> kvp in copy.Specialized)
                this.Specialized.Add(kvp.Key, kvp.Value);
        }

        /// <summary>
        /// The name is taken as given rather than from SuggestName, and Specialized starts empty.
        /// </summary>
        public CSpecialization(string name, string subEntityName, string superEntityName)
        {
            this.Name = name;
            this.SubEntity = subEntityName;
            this.SuperEntity = superEntityName;
        }

        /// <summary>
        /// The delete event is fired while this element still has its name and before Deleted is
        /// set, so listeners such as CText can match their links by Name.
        /// </summary>
        protected override void OnDeleteEntityEvent(CModelEvent modelEvent)
        {
            CDeleteEntityEvent deEvent = (CDeleteEntityEvent)modelEvent;
            CEntity ent = (CEntity)deEvent.Element;
            if (ent.Name.CompareTo(this.SubEntity) == 0
                || ent.Name.CompareTo(this.SuperEntity) == 0)
            {
                modelEvent.Model.FireEvent(new CDeleteSpecializationEvent(this));
                this.Deleted = true;
            }
        }

        /// <summary>
        /// The event carries the new name, built the same way as SuggestName, and is fired before
        /// SubEntity and Name change, so listeners still see the old Name; e.g. sub "Car" renamed
        /// to "Auto" with super "Vehicle" gives "AutoExtendsVehicle".
        /// </summary>
        protected override void OnRenameEntityEvent(CModelEvent modelEvent)
        {
            CRenameEntityEvent reEvent = (CRenameEntityEvent)modelEvent;
            CEntity ent = (CEntity)reEvent.Element;
            if (ent.Name.CompareTo(this.SubEntity) == 0) // SubEntity rule states: a specialization is always named the concatenation of the sub entity and the super entity
            {
                modelEvent.Model.FireEvent(new CRenameSpecializationEvent(this, reEvent.NewName + "Extends" + this.SuperEntity));
                this.SubEntity = reEvent.NewName;
                this.Name = SuggestName();
            }
            else if (ent.Name.CompareTo(this.SuperEntity) == 0) // SuperEntity rule states: a specialization is always named the concatenation of the sub entity and the super entity
            {
                modelEvent.Model.FireEvent(new CRenameSpecializationEvent(this, this.SubEntity + "Extends" + reEvent.NewName));
                this.SuperEntity = reEvent.NewName;
                this.Name = SuggestName();
            }
        }

        /// <summary>
        /// Removes every pair that uses the deleted instance ID, as key for a sub instance or as
        /// value for a super instance. Removals are
        /// collected first because a Dictionary cannot change while it is being enumerated.
        /// </summary>
        protected override void OnDeleteInstanceEvent(CModelEvent modelEvent)
        {
            CDeleteInstanceEvent diEvent = (CDeleteInstanceEvent)modelEvent;
            CEntity ent = (CEntity)diEvent.Element;
            if(this.SubEntity.CompareTo(ent.Name) == 0 || this.SuperEntity.CompareTo(ent.Name) == 0)
            {
                List<string> delete = new List<string>();
                // When SubEntity and SuperEntity name the same entity, both conditions can match
                // one pair, and the Contains check keeps that key from being listed twice.
                foreach(KeyValuePair<string,string> kvp in this.Specialized)
                    if((this.SuperEntity.CompareTo(ent.Name) == 0 && kvp.Value.CompareTo(diEvent.ID) == 0)
                        || (this.SubEntity.CompareTo(ent.Name) == 0 && kvp.Key.CompareTo(diEvent.ID) == 0))
                        if(!delete.Contains(kvp.Key))
                            delete.Add(kvp.Key);
                foreach(string del in delete)
                    this.Specialized.Remove(del);
            }
        }

        /// <summary>
        /// The two entity names are set first because SuggestName reads them.
        /// </summary>
        public void Specializes(string subEntity, string superEntity)
        {
            this.SubEntity = subEntity;
            this.SuperEntity = superEntity;
            this.Name = SuggestName();
        }

        /// <summary>
        /// A repeated sub ID raises CInstanceSpecializedException and the existing pair is kept
        /// unchanged.
        /// </summary>
        public void AddNewSpecialized(string subID, string superID)
        {
            if (!this.Specialized.ContainsKey(subID))
                this.Specialized.Add(subID, superID);
            else
                throw new CInstanceSpecializedException(GetType().Name + ": Attempt to add multiple specializations for instance '" + subID + "'!");
        }

        /// <summary>
        /// Requires the same specialization name and both entities present in the model snapshot.
        /// Every pair is checked before any is added, so a failed check leaves Specialized
        /// unchanged.
        /// </summary>
        public void CopyInstances(CModel model, CSpecialization copyFrom)
        {
            if (this.Name.CompareTo(copyFrom.Name) != 0)
                throw new CModelInstanceException(GetType().Name + ": Failed to copy instances from specialization '" + copyFrom.Name + "' to '" + this.Name + "'!");
            CEntity subEntity = model.Snapshot.Entities.Find(new CModelFinder(this.SubEntity).FindEntity);
            if (subEntity == null)
                throw new CModelInstanceException(GetType().Name + ": Specialization sub-entity '" + this.SubEntity + "' missing in model!");
            CEntity superEntity = model.Snapshot.Entities.Find(new CModelFinder(this.SuperEntity).FindEntity);
            if (superEntity == null)
                throw new CModelInstanceException(GetType().Name + ": Specialization super-entity '" + this.SuperEntity + "' missing in model!");

            // ensure instances is good
            foreach (KeyValuePair<string, string> kvp in copyFrom.Specialized)
            {
                if (!subEntity.Instances.Contains(kvp.Key))
                    throw new CModelInstanceException(GetType().Name + ": Sub-entity '" + subEntity.Name + "' instance '" + kvp.Key + "' missing!");
                if (!superEntity.Instances.Contains(kvp.Value))
                    throw new CModelInstanceException(GetType().Name + ": Super-entity '" + superEntity.Name + "' instance '" + kvp.Value + "' missing!");
                // An existing sub ID here is an error rather than being overwritten, which keeps
                // one super instance per sub instance.
                if (this.Specialized.ContainsKey(kvp.Key))
                    throw new CInstanceSpecializedException(GetType().Name + ": Entity '" + subEntity.Name + "' instance '" + kvp.Key + " has multiple specializations of type '" + superEntity.Name + "'!");
            }

            // transfer instance specializations
            foreach (KeyValuePair<string, string> kvp in copyFrom.Specialized)
                if (!this.Specialized.ContainsKey(kvp.Key))
                    this.Specialized.Add(kvp.Key, kvp.Value);
        }

        /// <summary>
        /// A pair is removed only when both IDs match, e.g. with {"s1":"p1"} stored, passing
        /// {"s1":"p2"} removes nothing; keys not present are ignored.
        /// </summary>
        public void DeleteInstances(Dictionary<string,string> deleteSpecialized)
        {
            foreach (KeyValuePair<string, string> kvp in deleteSpecialized)
                if(this.Specialized.ContainsKey(kvp.Key)
                    && this.Specialized[kvp.Key].CompareTo(kvp.Value) == 0)
                    this.Specialized.Remove(kvp.Key);
        }

        /// <summary>
        /// An unknown sub ID yields null rather than an exception.
        /// </summary>
        public string FindSuperEntityInstanceID(string subEntityInstanceID)
        {
            if (!this.Specialized.ContainsKey(subEntityInstanceID))
                return null;
            return this.Specialized[subEntityInstanceID];
        }

        /// <summary>
        /// Scans every pair comparing values and returns an empty list when none match.
        /// </summary>
        public List<string> FindSubEntityInstances(string entityInstanceID)
        {
            List<string> list = new List<string>();
            foreach (KeyValuePair<string, string> kvp in this.Specialized)
                if (kvp.Value.CompareTo(entityInstanceID) == 0)
                    list.Add(kvp.Key);
            return list;
        }

        /// <summary>
        /// The parent is looked up lazily and cached. It is set to the snapshot only if this exact
        /// object, compared by reference, is in the snapshot's Specializations; otherwise it stays
        /// null and the search runs again on the next call.
        /// </summary>
        public override CModelElement GetParent(CModel model)
        {
            if (m_parent == null
                && model.Snapshot.Specializations.Find(delegate(CSpecialization s) { return s == this; }) != null)
                m_parent = model.Snapshot;
            return m_parent;
        }
    }
}
