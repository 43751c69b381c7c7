using System;
using System.Collections.Generic;
using System.Xml;

namespace LANNENEX.Engine
{
	/// <summary>
	/// Represents a method using relation operations
	/// </summary>
	public class CRelationMethod : CMethod
	{
		/// <summary>
		/// Empty string, not null, marks "not yet read": FromXML uses it to detect a duplicate
		/// lannenex:relationName and to reject a missing one.
		/// </summary>
		string m_relationName = string.Empty;
		/// <summary>
		/// opUnknown marks "not yet read"; FromXML treats any other value as a second
		/// lannenex:operation element.
		/// </summary>
		EOperation m_operation = EOperation.opUnknown;

		#region methods
		
		/// <summary>
		/// Get or set the name of the relation that this method performs operations on.
		/// </summary>
		public string RelationName 
		{
			get { return m_relationName; }
			set 
			{ 
				m_relationName = value;
				Dirty = true;
			}
		}
		/// <summary>
		/// Get or set the operation that this method uses.
		/// </summary>
		public EOperation Operation
		{
			get { return m_operation; }
			set { m_operation = value;
			Dirty = true;
			}
		}

		/// <summary>
		/// Suggest a name for this method based on naming rules in the model.
		/// </summary>
		/// <param name="model"></param>
		/// <returns></returns>
		public override string SuggestName(CModel model)
		{
			return model.Naming.MethodNaming.RelationMethodName(Operation, RelationName);
		}

		/// <summary>
		/// Initialize this method from XML
		/// </summary>
		/// <param name="reader"></param>
		/// <param name="node"></param>
		public override void FromXML(CXmlReader reader, XmlNode node)
		{
			// Both the element name and the node type must match; anything else is rejected before
			// any child is read.
			if (node.Name.CompareTo("lannenex:relationMethod") != 0 || node.NodeType != XmlNodeType.Element)
			{
				throw new CModelException(GetType().Name + ": node of wrong type: "
					+ node.NodeType.ToString() + " " + node.Name);
			}

			foreach (XmlNode child in node.ChildNodes)
			{
				if (child.NodeType == XmlNodeType.Element)
				{
					switch (child.Name)
					{
						case "lannenex:relationName":
							// A second lannenex:relationName throws instead of overwriting the first
							// one.
							if (RelationName != string.Empty)
							{
								throw new CModelException(
									GetType().Name + ": multiple occurances of " + child.Name 
									+ " in " + node .Name + "!");
							}
							RelationName = child.InnerText;
							break;
						case "lannenex:operation":
							if (Operation != EOperation.opUnknown)
							{
								throw new CModelException(
								GetType().Name + ": multiple occurances of " + child.Name
								+ " in " + node.Name + "!");
							}
							// Operation is checked for duplicates the same way, against opUnknown
							// rather than an empty string.
							Operation = EOperationInnerText(child);
							break;
						case "lannenex:returnSet":
							ReturnSetFromXML(reader, child);
							break;
						case "lannenex:argumentList":
							ArgumentListFromXML(reader, child);
							break;
						case "lannenex:filterBy":
							FilterBy = child.InnerText;
							break;
						case "lannenex:orderBy":
							OrderBy = child.InnerText;
							break;
						// Unknown children go to reader.Raise instead of throwing, so how strict
						// this is depends on the reader.
						default:  // unknown element
							reader.Raise(
								GetType().Name + ": unknown element " + child.Name
									+ " in " + node.Name + "!");
							break;
					}
				}
			}
			// Only the relation name is required; an absent lannenex:operation leaves Operation at
			// opUnknown.
			if (RelationName == string.Empty)
			{
				throw new CModelException(
					GetType().Name + ": element lannenex:relationName missing or empty");
			}
			// Loading counts as a clean state, so the Dirty flags set by the property setters
			// during the read are cleared.
			DirtyContainer(false);
		}

		/// <summary>
		/// Write this element to XML
		/// </summary>
		/// <param name="writer"></param>
		public override void ToXML(CXmlWriter writer)
		{
			writer.WriteStartElement("lannenex:relationMethod");
			writer.WriteElementString("lannenex:relationName", RelationName);
			writer.WriteElementString("lannenex:operation", TextEOperation(Operation));
			ParameterListsToXML(writer);
			// FilterBy and OrderBy are optional; null means the element is left out of the XML,
			// while an empty string is still written.
			if (FilterBy != null)
			{
				writer.WriteElementString("lannenex:filterBy", this.FilterBy);
			}
			if (OrderBy != null)
			{
				writer.WriteElementString("lannenex:orderBy", this.OrderBy);
			}
			writer.WriteEndElement();
			DirtyContainer(false);
		}

		/// <summary>
		/// Write documentation for this element in HTML
		/// </summary>
		/// <param name="writer"></param>
		public override void ToDocument(CHtmlWriter writer)
		{
			// this will regulate the tags <code> or not.
			CModelElement oldParent = writer.Parent;
			// The writer consults Parent while this element is being written, so it is set here
			// and restored once the base output is done.
			writer.Parent = this;

			writer.WriteLine("Performs a " + TextEOperation(Operation) + "-operation on relation <b>"
				+ RelationName + "</b><br/>");
			if (FilterBy != null)
			{
				writer.WriteLine("The result set is filtered by: " + writer.Encode(FilterBy) + "<br/>");
			}
			if (OrderBy != null)
			{
				// Unlike FilterBy, OrderBy is written into the HTML without going through
				// writer.Encode.
				writer.WriteLine("The result set is ordered by: " + OrderBy + "<br/>");
			}

			base.ToDocument(writer);
			writer.Parent = oldParent;
		}

		/// <summary>
		/// This function gets a model event
		/// </summary>
		/// <param name="modelEvent"></param>
		public override void SendEvent(CModelEvent modelEvent)
		{
			base.SendEvent(modelEvent);
		}

		protected override void OnRenameRelationEvent(CModelEvent modelEvent)
		{
			CRenameRelationEvent renameRelationEvent = (CRenameRelationEvent)modelEvent;
			CRelation oldRelation = (CRelation) renameRelationEvent.Element;
			// Check if we have a reference to the changed relation
			if (oldRelation.Name.CompareTo(RelationName) == 0)
			{
				// The XML text form is adjusted while RelationName still holds the old name, which
				// TrySetText receives as its search value.
				TrySetText(ETTMStackOperation.RenameObject, RelationName, null,
				renameRelationEvent.NewName);	// Adjust the XML string representation

				// Check if this method is a candidate for renaming
				if (Name.CompareTo(SuggestName(modelEvent.Model)) == 0)
				{
					// RelationName must change before the event is fired and the name is set,
					// because SuggestName reads it to build the new name.
					RelationName = renameRelationEvent.NewName;
					// We'll inform  our parent container that this object changes its name
					modelEvent.Model.FireEvent(
						new CRenameMethodEvent(this, SuggestName(modelEvent.Model)));
					Name = SuggestName(modelEvent.Model);
				}
				else
				{
					RelationName = renameRelationEvent.NewName;
				}

				// Check returns
				foreach (CReturn aReturn in ReturnSet)
				{
					// If relationName has a value, we're using the relation
					if ((aReturn.RelationName != null) && (aReturn.RelationName.CompareTo(oldRelation.Name) == 0))
					{
						aReturn.RelationName = renameRelationEvent.NewName;
					}
				}

				// Check arguments
				foreach (CArgument anArgument in Arguments)
				{
					if ((anArgument.RelationName != null) && (anArgument.RelationName.CompareTo(oldRelation.Name) == 0))
					{
						anArgument.RelationName = renameRelationEvent.NewName;
					}
				}
			}
		}

		protected override void OnRenameNodeEvent(CModelEvent modelEvent)
		{
			CRenameNodeEvent renameNodeEvent = (CRenameNodeEvent)modelEvent;
			CNode oldNode = (CNode) renameNodeEvent.Element;
			// The node event's Parent is cast to CRelation without a check, so this handler
			// assumes nodes always sit under a relation.
			CRelation aParentRelation = (CRelation) renameNodeEvent.Parent;
			// Check if we have a reference to the changed node
			if (aParentRelation.Name.CompareTo(RelationName) == 0)
			{
				TrySetText(ETTMStackOperation.RenameObject, oldNode.Name, "@id",
				renameNodeEvent.NewName);	// Adjust the XML string representation

				// Check returns
				foreach (CReturn aReturn in ReturnSet)
				{
					// If relationName and NodeName has a value, we're using the relation
					if ((aReturn.RelationName != null) && (aReturn.NodeName != null)
						&& (aReturn.RelationName.CompareTo(aParentRelation.Name) == 0)
						&& (aReturn.NodeName.CompareTo(oldNode.Name) == 0))
					{
						// Check if this return takes its name from a relation/node
						if (aReturn.Name.CompareTo(aReturn.SuggestName(modelEvent.Model)) == 0)
						{
							// The wanted name is <node>_<relation> (and maybe a number iteration)
							// Example: customer_order1
							string wantedName = SuggestedNewNameByRelation(
								modelEvent.Model, aReturn, aParentRelation.Name, renameNodeEvent.NewName);
							// Check that its not colliding with an existing return
							if (ReturnSet.Find(new CModelFinder(wantedName).FindReturn) == null)
							{
								// This runs before aReturn.Name is assigned, so the old name is
								// still available to locate the tag.
								TrySetText(ETTMStackOperation.RenameTag, "@out", aReturn.Name, wantedName);	// Adjust the XML string representation
								modelEvent.Model.FireEvent(new CRenameReturnEvent(aReturn, wantedName));
								aReturn.Name = wantedName;
							}
						}
						aReturn.NodeName = renameNodeEvent.NewName;
					}
				}

				// Check arguments
				foreach (CArgument argument in Arguments)
				{
					// If relationName and NodeName has a value, we're using the relation
					if ((argument.RelationName != null) && (argument.NodeName != null)
						&& (argument.RelationName.CompareTo(aParentRelation.Name) == 0)
						&& (argument.NodeName.CompareTo(oldNode.Name) == 0))				{
						// Check if this argument takes its name from a relation/node
						if (argument.Name.CompareTo(argument.SuggestName(modelEvent.Model)) == 0)
						{
							// The wanted name is <node>_<relation> (and maybe a number iteration)
							// Example: customer_order1
							string wantedName = SuggestedNewNameByRelation(
								modelEvent.Model, argument, aParentRelation.Name, renameNodeEvent.NewName);
							// Check that its not colliding with an existing argument
							if (Arguments.Find(new CModelFinder(wantedName).FindArgument) == null)
							{
								TrySetText(ETTMStackOperation.RenameTag, "@in", argument.Name, wantedName);	// Adjust the XML string representation
								modelEvent.Model.FireEvent(new CRenameArgumentEvent(argument, wantedName));
								argument.Name = wantedName;
							}
						}
						argument.NodeName = renameNodeEvent.NewName;
					}
				}
			}
		}


		/// <summary>
		/// Add all ID and Relation arguments/return in this method.
		/// </summary>
		/// <param name="model"></param>
		public void AddAllMethodParameters(CModel model)
		{
			// We have a method. 
			CRelation aRelation = model.Snapshot.Relations.Find(
				new CModelFinder(this.RelationName).FindRelation);
			// The relation is used here without a null check; if no relation has this
			// RelationName, every case but opDelete throws on aRelation.Node1.
			switch (this.Operation)
			{
				// Delete takes only the ID. Get and Set also cover both end nodes, List returns
				// them with no ID argument, and New takes the two nodes and returns the new ID.
				case EOperation.opDelete:
					this.AddArgumentID(model);
					break;
				case EOperation.opGet:
					this.AddArgumentID(model);
					this.AddReturnID(model);
					this.AddReturnRelation(model, this.RelationName, aRelation.Node1.Name);
					this.AddReturnRelation(model, this.RelationName, aRelation.Node2.Name);
					break;
				case EOperation.opList:
					this.AddReturnID(model);
					this.AddReturnRelation(model, this.RelationName, aRelation.Node1.Name);
					this.AddReturnRelation(model, this.RelationName, aRelation.Node2.Name);
					break;
				case EOperation.opNew:
					this.AddArgumentRelation(model, this.RelationName, aRelation.Node1.Name);
					this.AddArgumentRelation(model, this.RelationName, aRelation.Node2.Name);
					this.AddReturnID(model);
					break;
				case EOperation.opSet:
					this.AddArgumentID(model);
					this.AddArgumentRelation(model, this.RelationName, aRelation.Node1.Name);
					this.AddArgumentRelation(model, this.RelationName, aRelation.Node2.Name);
					break;
			}
		}

		/// <summary>
		/// Check that this method will in fact return an array
		/// </summary>
		/// <param name="model"></param>
		/// <returns></returns>
		public override bool ReturnsArray(CModel model)
		{
			// A list operation always yields an array; every other operation leaves the decision
			// to the base class.
			if (this.Operation == EOperation.opList)
			{
				return true;
			}
			return base.ReturnsArray(model);
		}

		/// <summary>
		/// Collect all elements to be copied into the query-definition from this method
		/// </summary>
		/// <param name="copyList"></param>
		public override void ToCopy(CModel model, System.Collections.Generic.List<CModelElement> copyList)
		{
			CRelation aRelation = model.Snapshot.Relations.Find(
				new CModelFinder(this.RelationName).FindRelation);
			// If the relation is not found, nothing is added to copyList.
			if (aRelation != null)
			{
				aRelation.ToCopy(model, copyList);
			}
		}

		/// <summary>
		/// Copy the contents of this class to the target
		/// </summary>
		/// <param name="target"></param>
		/// <returns></returns>
		public CRelationMethod CopyTo(CRelationMethod target)
		{
			base.CopyTo(target);
			target.RelationName = this.RelationName;
			target.Operation = this.Operation;
			// The setters above mark the target dirty, so the flag is cleared afterwards to leave
			// the copy clean.
			target.Dirty = false;
			return target;
		}
		#endregion
	}
}
