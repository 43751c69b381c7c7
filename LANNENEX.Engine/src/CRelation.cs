/*
 * Models a two-sided relation between data-model entities: two CNode ends, a list of relation
 * instance IDs, and a CRelationHint holding direction and aggregation. Each instance ID is meant
 * to be a key in both nodes' References, mapping to one entity instance ID on each side.
 * AddNewInstance, CopyInstances, DeleteInstances and the delete-instance handler all change these
 * three collections together. FromXML and ToXML read and write the lannenex:relation element, and
 * property setters raise Dirty so that IsDirty can report unsaved edits. The two node
 * cardinalities decide whether IsAnEntity holds or which node the foreign-key methods pick.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace LANNENEX.Engine
{
    public class CRelation : CDataModelElement
    {
        private string m_name = string.Empty;
        private CNode m_node1 = null;
        private CNode m_node2 = null;
        /// <summary>
        /// Relation instance IDs. Each one should also appear as a key in Node1.References and
        /// Node2.References.
        /// </summary>
        private List<string> m_instances = new List<string>();

        public string Name { get => m_name; set { m_name = value; Dirty = true; } }
        public CNode Node1 { get => m_node1; set { m_node1 = value; Dirty = true; } }
        public CNode Node2 { get => m_node2; set { m_node2 = value; Dirty = true; } }
        /// <summary>
        /// Returns the live list, so callers that add to or remove from it change the relation
        /// without setting Dirty.
        /// </summary>
        public List<string> Instances => m_instances;
        /// <summary>
        /// The value lives in the CObjectID counter keyed by "CRelation." + Name, not in this
        /// object. For example, Name "AB" reads key "CRelation.AB", so a rename switches to a
        /// different counter. AddNewInstance draws its IDs from the same key.
        /// </summary>
        public int MaxID
        {
            get => CObjectID.GetMaxID("CRelation." + Name);
            set => CObjectID.SetMaxID("CRelation." + Name, value);
        }
        /// <summary>
        /// A null assignment is ignored, so Hint is never null once the object is constructed.
        /// </summary>
        public CRelationHint Hint { get => m_hint; set { if (value != null) { m_hint = value; Dirty = true; } } }
        private CRelationHint m_hint = new CRelationHint();

        public CRelation() { }
        /// <summary>
        /// Fresh nodes are created before copying, so this relation never shares node objects with
        /// the arguments. Only Name, EntityName and Cardinality are copied, not references. Both
        /// arguments must be non-null.
        /// </summary>
        public CRelation(string name, CNode copyNode1, CNode copyNode2)
        {
            Name = name;
            Node1 = new CNode();
            Node2 = new CNode();
            CopyNodeSettings(copyNode1, copyNode2);
        }

        /// <summary>
        /// Nodes and hint are rebuilt through their copy constructors, and instance IDs are copied
        /// one by one. MaxID is not copied, but it reads the same counter because that counter is
        /// keyed by Name. The setters used here leave the copy marked Dirty.
        /// </summary>
        public CRelation(CRelation copy)
        {
            Name = copy.Name;
            Node1 = new CNode(copy.Node1);
            Node2 = new CNode(copy.Node2);
            foreach (string instance in copy.Instances) { m_instances.Add(instance); }
            Hint = new CRelationHint(copy.Hint);
            Deleted = copy.Deleted;
        }

        /// <summary>
        /// Builds the default relation name by joining the node names. For example, "Order" and
        /// "Customer" give "OrderCustomer". OnRenameNodeEvent uses this to tell whether the current
        /// name is still the default.
        /// </summary>
        public string SuggestName()
        {
            if (Node1 == null || Node2 == null) { return string.Empty; }
            else { return Node1.Name + Node2.Name; }
        }

        /// <summary>
        /// Compares the name, hint direction and aggregation, and each node's name, cardinality and
        /// entity name. Instances, Deleted and node references are ignored. Two null nodes on the
        /// same side count as equal, while one null against a non-null node counts as a difference.
        /// Throws if compareTo is null.
        /// </summary>
        public bool IsEqual(CRelation compareTo)
        {
            if (Name.CompareTo(compareTo.Name) != 0)
            {
                return false;
            }
            if (Hint.Aggregation != compareTo.Hint.Aggregation)
            {
                return false;
            }
            if (Hint.Direction != compareTo.Hint.Direction)
            {
                return false;
            }
            if ((Node1 != null || compareTo.Node1 != null) && (Node1 == null || compareTo.Node1 == null || Node1.Name.CompareTo(compareTo.Node1.Name) != 0 || Node1.Cardinality != compareTo.Node1.Cardinality || Node1.EntityName.CompareTo(compareTo.Node1.EntityName) != 0))
            {
                return false;
            }
            if ((Node2 != null || compareTo.Node2 != null) && (Node2 == null || compareTo.Node2 == null || Node2.Name.CompareTo(compareTo.Node2.Name) != 0 || Node2.Cardinality != compareTo.Node2.Cardinality || Node2.EntityName.CompareTo(compareTo.Node2.EntityName) != 0))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Both nodes of this relation must already exist, because CopyNodeSettings writes into
        /// them rather than replacing them.
        /// </summary>
        public void CopySettings(CRelation relation) { CopyNodeSettings(relation.Node1, relation.Node2); CopyHintSettings(relation.Hint); }
        public void CopyNodeSettings(CNode copyNode1, CNode copyNode2)
        {
            Node1.Name = copyNode1.Name;
            Node1.EntityName = copyNode1.EntityName;
            Node1.Cardinality = copyNode1.Cardinality;
            Node2.Name = copyNode2.Name;
            Node2.EntityName = copyNode2.EntityName;
            Node2.Cardinality = copyNode2.Cardinality;
        }
        /// <summary>
        /// Copies only Direction and Aggregation into the existing hint object.
        /// </summary>
        public void CopyHintSettings(CRelationHint hint) { Hint.Direction = hint.Direction; Hint.Aggregation = hint.Aggregation; }

        /// <summary>
        /// Expects a fresh relation with an empty Name and null nodes, as left by the default
        /// constructor. A pre-set Node1 would shift the first lannenex:node into Node2, and a
        /// pre-set Name makes the first lannenex:name throw. Unknown child elements go to
        /// reader.Raise instead of throwing here.
        /// </summary>
        public override void FromXML(CXmlReader reader, XmlNode node)
        {
            if (node.Name.CompareTo("lannenex:relation") != 0 || node.NodeType != XmlNodeType.Element) { throw new CModelException(GetType().Name + ": node of wrong type: " + node.NodeType.ToString() + " " + node.Name); }
            foreach (XmlNode childNode in node.ChildNodes)
            {
                if (childNode.NodeType == XmlNodeType.Element)
                {
                    switch (childNode.Name)
                    {
                        case "lannenex:name":
                            // Name starts empty, so a non-empty Name here means a second lannenex:name
                            // element was read.
                            if (Name != string.Empty) { throw new CModelException(GetType().Name + ": multiple occurances of " + childNode.Name + " in " + node.Name + "!"); }
                            Name = childNode.InnerText;
                            break;
                        case "lannenex:node":
                            // The first lannenex:node element fills Node1 and the second fills Node2,
                            // so element order in the file decides which side is which; a third
                            // one throws.
                            if (Node1 == null)
                            {
                                Node1 = new CNode();
                                Node1.FromXML(reader, childNode);
                            }
                            else if (Node2 == null)
                            {
                                Node2 = new CNode();
                                Node2.FromXML(reader, childNode);
                            }
                            else { throw new CModelException(GetType().Name + ": relation isn't bilateral, too many nodes!"); }
                            break;
                        case "lannenex:deleted": Deleted = BoolInnerText(childNode); break;
                        // The setter writes straight into the CObjectID counter under the current
                        // Name. If this element comes before lannenex:name, the value is stored
                        // under "CRelation." followed by an empty name.
                        case "lannenex:maxID": MaxID = IntInnerText(childNode); break;
                        case "lannenex:ID":
                            // A repeated ID throws, which keeps Instances free of duplicates.
                            if (Instances.Contains(childNode.InnerText)) { throw new CModelException(GetType().Name + ": multiple occurances of " + childNode.Name + " = '" + childNode.InnerText + "'!"); }
                            else { Instances.Add(childNode.InnerText); }
                            break;
                        case "lannenex:relationHint": Hint.FromXML(reader, childNode); break;
                        default: reader.Raise(this.GetType().Name + ": unknown element " + childNode.Name + " in " + node.Name + "!"); break;
                    }
                }
            }
            // An empty lannenex:name is rejected just like a missing one.
            if (Name == string.Empty) { throw new CModelException(GetType().Name + ": element lannenex:name missing or empty"); }
            if (Node1 == null || Node2 == null) { throw new CModelException(GetType().Name + ": relation isn't bilateral, not enough nodes!"); }
            // Cleared last because every setter used while parsing marked the relation dirty.
            Dirty = false;
        }

        /// <summary>
        /// Writes in the order name, nodes, deleted, maxID, IDs, hint, so on reading, lannenex:name
        /// is seen before lannenex:maxID needs it. FromXML rejects a relation with fewer than two
        /// nodes, so one written with a null node cannot be read back.
        /// </summary>
        public override void ToXML(CXmlWriter writer)
        {
            writer.WriteStartElement("lannenex:relation");
            writer.WriteElementString("lannenex:name", Name);
            if (Node1 != null) { Node1.ToXML(writer); }
            if (Node2 != null) { Node2.ToXML(writer); }
            // lannenex:deleted is written only when true; FromXML leaves Deleted at its default when
            // the element is absent.
            if (Deleted) { writer.WriteElementString("lannenex:deleted", Deleted.ToString()); }
            writer.WriteElementString("lannenex:maxID", MaxID.ToString());
            foreach (string instance in Instances) { writer.WriteElementString("lannenex:ID", instance); }
            Hint.ToXML(writer);
            writer.WriteEndElement();
            // Clears only this relation's own flag; IsDirty still consults both nodes and the
            // hint.
            Dirty = false;
        }

        /// <summary>
        /// If either node points at the deleted entity, a CDeleteRelationEvent is fired before
        /// Deleted is set, so listeners see the relation not yet marked. The element is cast with
        /// as, so a non-entity element makes entity.Name throw.
        /// </summary>
        protected override void OnDeleteEntityEvent(CModelEvent modelEvent)
        {
            CEntity entity = modelEvent.Element as CEntity;
            if (Node1.EntityName.CompareTo(entity.Name) == 0 || Node2.EntityName.CompareTo(entity.Name) == 0)
            {
                modelEvent.Model.FireEvent(new CDeleteRelationEvent(this));
                Deleted = true;
            }
        }

        /// <summary>
        /// Renames the relation only when this relation is the renamed node's parent, its name
        /// still equals SuggestName, and the snapshot has no relation with the new default name.
        /// For example, nodes "Order" and "Customer" with name "OrderCustomer", and Node1 renamed
        /// to "Purchase", give "PurchaseCustomer". The rename event is fired before Name changes.
        /// </summary>
        protected override void OnRenameNodeEvent(CModelEvent modelEvent)
        {
            CRenameNodeEvent renameNodeEvent = modelEvent as CRenameNodeEvent;
            if (renameNodeEvent.Parent as CRelation == this && (renameNodeEvent.Parent as CRelation).SuggestName() == (renameNodeEvent.Parent as CRelation).Name)
            {
                // The node match uses reference equality with the event's element, not a name
                // comparison.
                if (Node1 == renameNodeEvent.Element && modelEvent.Model.Snapshot.Relations.Find(new CModelFinder(renameNodeEvent.NewName + Node2.Name).FindRelation) == null)
                {
                    modelEvent.Model.FireEvent(new CRenameRelationEvent(this, renameNodeEvent.NewName + Node2.Name));
                    Name = renameNodeEvent.NewName + Node2.Name;
                }
                if (Node2 == renameNodeEvent.Element && modelEvent.Model.Snapshot.Relations.Find(new CModelFinder(Node1.Name + renameNodeEvent.NewName).FindRelation) == null)
                {
                    modelEvent.Model.FireEvent(new CRenameRelationEvent(this, Node1.Name + renameNodeEvent.NewName));
                    Name = Node1.Name + renameNodeEvent.NewName;
                }
            }

        }

        /// <summary>
        /// Applies only when either node's entity matches the event's entity. It then removes every
        /// relation instance whose Node1 or Node2 reference equals the deleted entity instance ID
        /// from both reference dictionaries and from Instances.
        /// </summary>
        protected override void OnDeleteInstanceEvent(CModelEvent modelEvent)
        {
            CDeleteInstanceEvent deleteEvent = modelEvent as CDeleteInstanceEvent;
            CEntity entity = deleteEvent.Element as CEntity;
            if (Node1.EntityName.CompareTo(entity.Name) == 0 || Node2.EntityName.CompareTo(entity.Name) == 0)
            {
                // Make a list of all keys refering to the given entity instance
                List<string> removeList = new List<string>();
                // Keys are gathered first and removed in a second loop, because removing from a
                // Dictionary while enumerating it throws InvalidOperationException.
                foreach (KeyValuePair<string, string> pair in Node1.References)
                {
                    if (pair.Value.CompareTo(deleteEvent.ID) == 0 && removeList.Contains(pair.Key) == false) { removeList.Add(pair.Key); }
                }
                foreach (KeyValuePair<string, string> pair in Node2.References)
                {
                    if (pair.Value.CompareTo(deleteEvent.ID) == 0 && removeList.Contains(pair.Key) == false) { removeList.Add(pair.Key); }
                }
                // Remove all relation instance references
                foreach (string key in removeList)
                {
                    if (Node1.References.ContainsKey(key)) { Node1.References.Remove(key); }
                    if (Node2.References.ContainsKey(key)) { Node2.References.Remove(key); }
                    if (Instances.Contains(key)) { Instances.Remove(key); }
                }
            }
        }

        /// <summary>
        /// Forwards the event to whichever of the two nodes exist; a null node is skipped.
        /// </summary>
        public override void SendEvent(CModelEvent modelEvent)
        {
            if (Node1 != null) Node1.OnEvent(modelEvent);
            if (Node2 != null) Node2.OnEvent(modelEvent);
        }

        /// <summary>
        /// Starts from wantedName if IsValidName accepts it, otherwise the new node's entity name,
        /// otherwise "Node". It then appends 1, 2, and so on until the result differs from both
        /// current node names. For example, with entity "Person" and nodes "Person" and "Person1",
        /// the loop tries "Person1" and returns "Person2".
        /// </summary>
        public string NewNodeName(CNode newNode, string wantedName)
        {
            string nodeName = IsValidName(wantedName) ? wantedName : (newNode != null && newNode.EntityName != string.Empty ? newNode.EntityName : "Node");
            int i = 0;
            while ((Node1 != null && Node1.Name.CompareTo(nodeName) == 0) || (Node2 != null && Node2.Name.CompareTo(nodeName) == 0))
            {
                i++;
                nodeName = (IsValidName(wantedName) ? wantedName : (newNode != null && newNode.EntityName != string.Empty ? newNode.EntityName : "Node")) + i.ToString();
            }
            return nodeName;
        }

        /// <summary>
        /// Replaces both nodes with new ones, dropping any existing references, and names each node
        /// after its entity. In a self-relation the second node gets a "1" suffix, for example
        /// "Employee" and "Employee1". Name is left unchanged.
        /// </summary>
        public void RelateEntities(CEntity entity1, ECardinality cardinality1, CEntity entity2, ECardinality cardinality2)
        {
            Node1 = new CNode();
            Node1.EntityName = entity1.Name;
            Node1.Cardinality = cardinality1;
            Node1.Name = entity1.Name;
            Node2 = new CNode();
            Node2.EntityName = entity2.Name;
            Node2.Cardinality = cardinality2;
            Node2.Name = (Node1.Name.CompareTo(entity2.Name) == 0) ? (entity2.Name + "1") : (entity2.Name);
        }

        /// <summary>
        /// True when both cardinalities are equal or both sides are many (zeroToMany or oneToMany).
        /// For example, (one, one) and (zeroToMany, oneToMany) are both true. When it is true,
        /// FkNode and FkEntityNode return null and FKMandatory returns false.
        /// </summary>
        public bool IsAnEntity()
        {
            return (Node1.Cardinality == Node2.Cardinality) || ((Node1.Cardinality == ECardinality.zeroToMany || Node1.Cardinality == ECardinality.oneToMany) && (Node2.Cardinality == ECardinality.zeroToMany || Node2.Cardinality == ECardinality.oneToMany));
        }

        // Returns true if the entity is bound to this relation, otherwise false
        public bool EntityRelated(CEntity entity)
        {
            return Node1.EntityName.CompareTo(entity.Name) == 0 || Node2.EntityName.CompareTo(entity.Name) == 0;
        }

        // Returns the entity related to the entity given in parameter. If the entity isn't related to this relation, null is returned
        public CEntity RelatedEntity(CModel model, CEntity entity)
        {
            if (Node1.EntityName.CompareTo(entity.Name) == 0)
            {
                return model.Snapshot.Entities.Find(new CModelFinder(Node2.EntityName).FindEntity);
            }
            else if (Node2.EntityName.CompareTo(entity.Name) == 0)
            {
                return model.Snapshot.Entities.Find(new CModelFinder(Node1.EntityName).FindEntity);
            }
            return null;
        }

        public bool IsComplexDataType(CModel model, CEntity entity)
        {
            CEntity relatedEntity = RelatedEntity(model, entity);
            if (relatedEntity != null) return relatedEntity.IsDataType;
            return false;
        }

        public string FkEntityName()
        {
            CNode node = FkEntityNode();
            if (node == null) return string.Empty;
            return node.EntityName;
        }

        /// <summary>
        /// Returns Node1 for (zeroOrOne, one) or for (many, one/zeroOrOne), and Node2 in every
        /// other non-entity case. FkNode returns the opposite node. For example, Node1 oneToMany
        /// with Node2 one gives Node1 here and Node2 from FkNode.
        /// </summary>
        public CNode FkEntityNode()
        {
            if (IsAnEntity()) return null;
            if (Node1.Cardinality == ECardinality.zeroOrOne && Node2.Cardinality == ECardinality.one) return Node1;
            if ((Node1.Cardinality == ECardinality.oneToMany || Node1.Cardinality == ECardinality.zeroToMany) && (Node2.Cardinality == ECardinality.one || Node2.Cardinality == ECardinality.zeroOrOne)) return Node1;
            return Node2;
        }

        public string FkName()
        {
            CNode node = FkNode();
            if (node == null) return string.Empty;
            return node.Name;
        }

        public CNode FkNode()
        {
            if (IsAnEntity()) return null;
            if (Node1.Cardinality == ECardinality.zeroOrOne && Node2.Cardinality == ECardinality.one) return Node2;
            if ((Node1.Cardinality == ECardinality.oneToMany || Node1.Cardinality == ECardinality.zeroToMany) && (Node2.Cardinality == ECardinality.one || Node2.Cardinality == ECardinality.zeroOrOne)) return Node2;
            return Node1;
        }

        /// <summary>
        /// Reports whether the node that FkNode picks has cardinality one or oneToMany. In the
        /// first branch Node2 is already one, so that branch always returns true. For example,
        /// (zeroToMany, zeroOrOne) picks Node2 and returns false, while (one, zeroToMany) falls
        /// through to Node1 and returns true.
        /// </summary>
        public bool FKMandatory()
        {
            if (IsAnEntity()) return false;
            if (Node1.Cardinality == ECardinality.zeroOrOne && Node2.Cardinality == ECardinality.one) return Node2.Cardinality == ECardinality.one || Node2.Cardinality == ECardinality.oneToMany;
            if ((Node1.Cardinality == ECardinality.oneToMany || Node1.Cardinality == ECardinality.zeroToMany) && (Node2.Cardinality == ECardinality.one || Node2.Cardinality == ECardinality.zeroOrOne)) return Node2.Cardinality == ECardinality.one || Node2.Cardinality == ECardinality.oneToMany;
            return Node1.Cardinality == ECardinality.one || Node1.Cardinality == ECardinality.oneToMany;
        }

        /// <summary>
        /// Takes the next ID from the counter keyed by "CRelation." + Name, then records it in
        /// Instances and maps it to the given entity instance IDs on each node. No cardinality or
        /// existence check is made here. Dictionary.Add throws if either node already holds the
        /// key.
        /// </summary>
        public string AddNewInstance(string node1ID, string node2ID)
        {
            string id = CObjectID.NewID("CRelation." + Name).ToString();
            Instances.Add(id);
            Node1.References.Add(id, node1ID);
            Node2.References.Add(id, node2ID);
            return id;
        }

        /// <summary>
        /// Runs in two phases. Every source instance is validated before anything is added, so any
        /// exception leaves this relation unchanged. The names must match, and both node entities
        /// must exist in the model snapshot.
        /// </summary>
        public void CopyInstances(CModel model, CRelation copyFrom)
        {
            if (Name.CompareTo(copyFrom.Name) != 0) throw new CModelInstanceException(GetType().Name + ": Failed to copy instances from relation '" + copyFrom.Name + "' to relation '" + Name + "'!");
            CEntity entity1 = model.Snapshot.Entities.Find(new CModelFinder(Node1.EntityName).FindEntity);
            if (entity1 == null) throw new CModelInstanceException(GetType().Name + ": Node 1 entity '" + Node1.EntityName + "' missing in model!");
            CEntity entity2 = model.Snapshot.Entities.Find(new CModelFinder(Node2.EntityName).FindEntity);
            if (entity2 == null) throw new CModelInstanceException(GetType().Name + ": Node 2 entity '" + Node2.EntityName + "' missing in model!");
            // Do a check over all the copied instances before we make any change; if one instance can't be copied due to an integrity issue, abort copy
            foreach (string instance in copyFrom.Instances)
            {
                if (!copyFrom.Node1.References.ContainsKey(instance)) throw new CModelInstanceException(GetType().Name + ": Node 1 reference '" + instance + "' missing in relation instance!");
                if (!copyFrom.Node2.References.ContainsKey(instance)) throw new CModelInstanceException(GetType().Name + ": Node 2 reference '" + instance + "' missing in relation instance!");
                if (!entity1.Instances.Contains(copyFrom.Node1.References[instance])) throw new CModelInstanceException(GetType().Name + ": Entity '" + entity1.Name + "' instance '" + copyFrom.Node1.References[instance] + "' missing!");
                if (!entity2.Instances.Contains(copyFrom.Node2.References[instance])) throw new CModelInstanceException(GetType().Name + ": Entity '" + entity2.Name + "' instance '" + copyFrom.Node2.References[instance] + "' missing!");
                // When Node1 is one or zeroOrOne, each Node2 entity instance may sit in only one
                // relation instance. Copying is rejected if the source already links that entity
                // instance more than once, or if this relation's Node2 already references it.
                if (Node1.Cardinality == ECardinality.one || Node1.Cardinality == ECardinality.zeroOrOne)
                {
                    if (copyFrom.Node2.NumberOfRelations(copyFrom.Node2.References[instance]) > 1 || Node2.References.ContainsValue(copyFrom.Node2.References[instance])) throw new CInstanceCardinalityException(GetType().Name + ": Node '" + Node2.Name + "' of relation '" + Name + "' has multiple references for entity instance '" + copyFrom.Node2.References[instance] + "'! Only '" + Node1.Cardinality.ToString() + "' reference is allowed!");
                }
                if (Node2.Cardinality == ECardinality.one || Node2.Cardinality == ECardinality.zeroOrOne)
                {
                    if (copyFrom.Node1.NumberOfRelations(copyFrom.Node1.References[instance]) > 1 || Node1.References.ContainsValue(copyFrom.Node1.References[instance])) throw new CInstanceCardinalityException(GetType().Name + ": Node '" + Node1.Name + "' of relation '" + Name + "' has multiple references for entity instance '" + copyFrom.Node1.References[instance] + "'! Only '" + Node2.Cardinality.ToString() + "' reference is allowed!");
                }
            }
            // Do the actual copy
            foreach (string instance in copyFrom.Instances)
            {
                // Instance IDs already present here keep their existing references; only missing
                // keys and IDs are added. Dirty is not set.
                if (!Node1.References.ContainsKey(instance)) { Node1.References.Add(instance, copyFrom.Node1.References[instance]); }
                if (!Node2.References.ContainsKey(instance)) { Node2.References.Add(instance, copyFrom.Node2.References[instance]); }
                if (!Instances.Contains(instance)) { Instances.Add(instance); }
            }
        }

        /// <summary>
        /// IDs that are not present in a collection are skipped, so repeated or unknown IDs cause
        /// no error.
        /// </summary>
        public void DeleteInstances(List<string> deleteInstances)
        {
            foreach (string delete in deleteInstances)
            {
                // Remove all relation instance references
                if (Node1.References.ContainsKey(delete)) { Node1.References.Remove(delete); }
                if (Node2.References.ContainsKey(delete)) { Node2.References.Remove(delete); }
                if (Instances.Contains(delete)) { Instances.Remove(delete); }
            }
        }

        /// <summary>
        /// Collects the relation instance IDs whose Node1 or Node2 reference equals the entity
        /// instance ID. The Contains check keeps a self-relation instance that matches on both
        /// sides from being listed twice.
        /// </summary>
        public List<string> FindAllInstances(string entityInstanceID)
        {
            List<string> instances = new List<string>();
            foreach (KeyValuePair<string, string> pair in Node1.References)
            {
                if (pair.Value.CompareTo(entityInstanceID) == 0 && instances.Contains(pair.Key) == false) { instances.Add(pair.Key); }
            }
            foreach (KeyValuePair<string, string> pair in Node2.References)
            {
                if (pair.Value.CompareTo(entityInstanceID) == 0 && instances.Contains(pair.Key) == false) { instances.Add(pair.Key); }
            }
            return instances;
        }

        /// <summary>
        /// targetNodeName picks the local node, and Node2 is used when neither name matches. The
        /// other node is searched for entityInstanceID, and each hit maps the relation instance ID
        /// to the local node's entity instance ID. For example, with targetNodeName "Order", a
        /// customer ID is looked up in the "Customer" node and the related order IDs are returned.
        /// </summary>
        public Dictionary<string, string> FindAllRelatedEntityInstances(string entityInstanceID, string targetNodeName)
        {
            Dictionary<string, string> instances = new Dictionary<string, string>();
            CNode localNode = (Node1.Name.CompareTo(targetNodeName) == 0) ? Node1 : Node2;
            CNode targetNode = (localNode == Node1) ? Node2 : Node1;
            foreach (KeyValuePair<string, string> pair in targetNode.References)
            {
                if (pair.Value.CompareTo(entityInstanceID) == 0 && instances.ContainsKey(pair.Key) == false && localNode.References.ContainsKey(pair.Key))
                {
                    instances.Add(pair.Key, localNode.References[pair.Key]);
                }
            }
            return instances;
        }

        /// <summary>
        /// Produces the related count, followed by the local entity's per-instance signatures in
        /// parentheses, for example "2 (X, Y)". It returns just the count, such as "0", when
        /// nothing is related or the local entity is not found in the snapshot.
        /// </summary>
        public string GetInstanceSignature(CModel model, string entityInstanceID, string targetNodeName)
        {
            string signature = string.Empty;
            Dictionary<string, string> related = FindAllRelatedEntityInstances(entityInstanceID, targetNodeName);
            CNode localNode = (Node1.Name.CompareTo(targetNodeName) == 0) ? Node1 : Node2;
            if (localNode != null)
            {
                CEntity localEntity = model.Snapshot.Entities.Find(new CModelFinder(localNode.EntityName).FindEntity);
                if (localEntity != null)
                {
                    foreach (KeyValuePair<string, string> pair in related)
                    {
                        signature += ((!string.IsNullOrEmpty(signature)) ? ", " : "") + localEntity.GetInstanceSignature(pair.Value);
                    }
                }
            }
            return related.Count.ToString() + ((!string.IsNullOrEmpty(signature)) ? (" (" + signature + ")") : "");
        }

        /// <summary>
        /// Given a relation instance and the entity instance on one side, returns the entity
        /// instance on the other side, or null if neither side holds that pair. Node1 is checked
        /// first, so in a self-relation with the same ID on both sides, Node2's value is returned.
        /// </summary>
        public string FindRelatedEntityInstanceID(string relationInstanceID, string entityInstanceID)
        {
            if (Node1.References.ContainsKey(relationInstanceID) && Node1.References[relationInstanceID].CompareTo(entityInstanceID) == 0)
            {
                return Node2.References[relationInstanceID];
            }
            else if (Node2.References.ContainsKey(relationInstanceID) && Node2.References[relationInstanceID].CompareTo(entityInstanceID) == 0)
            {
                return Node1.References[relationInstanceID];
            }
            return null;
        }

        /// <summary>
        /// A single-valued target (one or zeroOrOne) yields 1, or 0 once the opposite node already
        /// references entityInstanceID. This shortcut skips the entity lookup that
        /// FindAllEntitiesPossibleToRelateTo performs.
        /// </summary>
        public int NumberOfEntitiesPossibleToRelateTo(CModel model, CNode targetNode, string entityInstanceID)
        {
            CNode targetOppositeNode = (targetNode == Node1) ? Node2 : ((targetNode == Node2) ? Node1 : null);
            if (targetOppositeNode == null) throw new CModelException(GetType().Name + ": Unable to determine node opposite to node '" + targetNode.Name + "'!");
            if (targetNode.Cardinality == ECardinality.one || targetNode.Cardinality == ECardinality.zeroOrOne)
            {
                if (targetOppositeNode.References.ContainsValue(entityInstanceID))
                {
                    return 0;
                }
                else
                {
                    return 1;
                }
            }
            return FindAllEntitiesPossibleToRelateTo(model, targetNode, entityInstanceID).Count;
        }

        /// <summary>
        /// Returns an empty list when the target side is single-valued and the instance is already
        /// linked. Otherwise it lists target entity instances that are either unused on targetNode
        /// or reachable because the opposite side is many. In a self-relation the instance itself
        /// is skipped so it cannot relate to itself.
        /// </summary>
        public List<string> FindAllEntitiesPossibleToRelateTo(CModel model, CNode targetNode, string entityInstanceID)
        {
            List<string> entities = new List<string>();
            CNode targetOppositeNode = (targetNode == Node1) ? Node2 : ((targetNode == Node2) ? Node1 : null);
            if (targetOppositeNode == null) throw new CModelException(GetType().Name + ": Unable to determine node opposite to node '" + targetNode.Name + "'!");
            CEntity targetEntity = model.Snapshot.Entities.Find(new CModelFinder(targetNode.EntityName).FindEntity);
            if (targetEntity == null) throw new CModelException(GetType().Name + ": Unable to find entity '" + targetNode.EntityName + "'!");
            if (targetNode.Cardinality == ECardinality.one || targetNode.Cardinality == ECardinality.zeroOrOne)
            {
                if (targetOppositeNode.References.ContainsValue(entityInstanceID))
                {
                    return entities;
                }
            }
            foreach (string instance in targetEntity.Instances)
            {
                if (Node1.EntityName == Node2.EntityName && instance == entityInstanceID) continue;
                if (targetNode.NumberOfRelations(instance) == 0 || (targetOppositeNode.Cardinality != ECardinality.one && targetOppositeNode.Cardinality != ECardinality.zeroOrOne)) entities.Add(instance);
            }
            return entities;
        }

        /// <summary>
        /// In a self-relation, Node2 is checked against the shared entity first, then Node1 against
        /// that entity's depending nodes plus Node2. Otherwise each node is checked against the
        /// opposite node's entity. The entities are used without a null check, so they must exist
        /// in the snapshot.
        /// </summary>
        public void AssureUniqueNodes(CModel model)
        {
            if (Node1.EntityName.CompareTo(Node2.EntityName) == 0)
            {
                CEntity entity = model.Snapshot.Entities.Find(new CModelFinder(Node1.EntityName).FindEntity);
                entity.AssureEntityUniqueNode(model, Node2);
                List<CNode> dependingNodes = entity.ListDependingNodes(model, true);
                dependingNodes.Add(Node2);
                entity.AssureEntityUniqueNode(model, dependingNodes, Node1);
            }
            else
            {
                CEntity entity1 = model.Snapshot.Entities.Find(new CModelFinder(Node1.EntityName).FindEntity);
                entity1.AssureEntityUniqueNode(model, Node2);
                CEntity entity2 = model.Snapshot.Entities.Find(new CModelFinder(Node2.EntityName).FindEntity);
                entity2.AssureEntityUniqueNode(model, Node1);
            }
        }

        /// <summary>
        /// Caches the snapshot as parent once this exact object, matched by reference, is found in
        /// its relation list. Returns null without caching when the relation is not in the
        /// snapshot.
        /// </summary>
        public override CModelElement GetParent(CModel model)
        {
            if (m_parent != null) { return m_parent; }
            if (model.Snapshot.Relations.Find(delegate (CRelation r) { return r == this; }) != null) {
                m_parent = model.Snapshot;
                return m_parent;
            }
            return null;
        }

        /// <summary>
        /// Both nodes must be non-null here, because their IsDirty is called without a check.
        /// </summary>
        public override bool IsDirty()
        {
            return Dirty || Node1.IsDirty() || Node2.IsDirty() || Hint.IsDirty();
        }

        /// <summary>
        /// The relation joins the copy only when both of its entities are already in copyList;
        /// otherwise it is left out.
        /// </summary>
        public override void ToCopy(CModel model, List<CModelElement> copyList)
        {
            if (copyList.Contains(model.Snapshot.Entities.Find(new CModelFinder(Node1.EntityName).FindEntity)) && 
                copyList.Contains(model.Snapshot.Entities.Find(new CModelFinder(Node2.EntityName).FindEntity))) { base.ToCopy(model, copyList); }
        }

        public string HintMessage()
        {
            return Hint.Hint(this);
        }

        // Returns a list of all valid relation hints given the current node settings
        public Dictionary<string, CRelationHint> ValidHints()
        {
            Dictionary<string, CRelationHint> dict = new Dictionary<string, CRelationHint>();
            // Add basic symmetric relation
            AddHint(dict, new CRelationHint());
            // Add directed none relations
            AddHint(dict, new CRelationHint() { Direction=ERelationDirection.Uni_1to2, Aggregation=ERelationAggregation.None });
            AddHint(dict, new CRelationHint() { Direction=ERelationDirection.Uni_2to1, Aggregation=ERelationAggregation.None });
            // Add directed basic relations
            AddHint(dict, new CRelationHint() { Direction=ERelationDirection.Uni_1to2, Aggregation=ERelationAggregation.Basic });
            AddHint(dict, new CRelationHint() { Direction=ERelationDirection.Uni_2to1, Aggregation=ERelationAggregation.Basic });
            if (Node1 != null && Node1.IsScalar()) { AddHint(dict, new CRelationHint() { Direction = ERelationDirection.Uni_1to2, Aggregation = ERelationAggregation.Composite }); }
            if (Node2 != null && Node2.IsScalar()) { AddHint(dict, new CRelationHint() { Direction = ERelationDirection.Uni_2to1, Aggregation = ERelationAggregation.Composite }); }
            // Add inheritance
            if (Node2 != null && Node2.Cardinality == ECardinality.one && Node1 != null && Node1.Cardinality == ECardinality.zeroOrOne) { AddHint(dict, new CRelationHint() { Direction = ERelationDirection.Uni_1to2, Aggregation = ERelationAggregation.Inheritance }); }
            if (Node1 != null && Node1.Cardinality == ECardinality.one && Node2 != null && Node2.Cardinality == ECardinality.zeroOrOne) { AddHint(dict, new CRelationHint() { Direction = ERelationDirection.Uni_2to1, Aggregation = ERelationAggregation.Inheritance }); }
            return dict;
        }

        protected void AddHint(Dictionary<string,CRelationHint> dict, CRelationHint hint)
        {
            // Any exception is swallowed, including the ArgumentException from a duplicate key, so
            // a failing or repeated hint is silently left out.
            try { dict.Add(hint.Hint(this), hint); }
            catch (Exception) { }
        }
    }
}
