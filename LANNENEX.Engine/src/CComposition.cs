/*
 * Models the body of a composed method as data flow: an Input dataset, an ordered list of calls
 * that each own a dataset of argument members, and an Output dataset, where every member names the
 * dataset and member it takes its value from. The class loads and saves that structure as XML,
 * renders it as an HTML table, and offers editing operations that add or remove calls and members
 * and rewire sources. Its event handlers keep those links consistent when interfaces, methods,
 * arguments or returns elsewhere in the model are added, renamed or deleted. Calls run in list
 * order, so a call's arguments may come only from Input or from calls before it. Dirty state
 * combines the children's flags with a comparison of the call count against the count recorded at
 * the last load or save.
 */
using System;
using System.Xml;
using System.Collections.Generic;

namespace LANNENEX.Engine
{
    public class CComposition : CModelElement
    {
        /// <summary>
        /// Call count recorded by DirtyContainer whenever an explicit dirty value is set (after
        /// FromXML and ToXML); a later IsDirty compares Calls.Count against it, so adding a call
        /// after loading 3 gives 4 != 3 and marks the composition dirty.
        /// </summary>
        private int _nCalls;

        /// <summary>
        /// Input members link back to a call: AddCall gives each one SourceDataset = the call's
        /// dataset name and SourceMember = the argument name, while the call's own member points at
        /// Input.Name and the input member's name, so the link is recorded in both directions.
        /// </summary>
        private CDataset m_input;
        public CDataset Input
        {
            get { return m_input; }
            // Assigning through the property marks the composition dirty; FromXML and CopyTo
            // assign this way and then clear the flag afterwards.
            set { m_input = value; Dirty = true; }
        }

        /// <summary>
        /// List position is execution order: FoundSource searches backwards from a call's index,
        /// and ValidDatasets and ValidConditionDatasets stop at the current call, so reordering
        /// this list changes which sources are reachable.
        /// </summary>
        private List<CCall> m_calls = new List<CCall>();
        public List<CCall> Calls
        {
            get { return m_calls; }
            set { m_calls = value; Dirty = true; }
        }

        /// <summary>
        /// Output members are fed from call results: their SourceDataset is a call's dataset name
        /// and SourceMember a name from that call's ReturnSet.
        /// </summary>
        private CDataset m_output;
        public CDataset Output
        {
            get { return m_output; }
            set { m_output = value; Dirty = true; } 
        }

        #region XML
        /// <summary>
        /// Requires an element named lannenex:composition and throws CModelException otherwise;
        /// child elements fill Input, Calls and Output in document order, and loading fails unless
        /// both datasets were present.
        /// </summary>
        public override void FromXML(CXmlReader reader, XmlNode node)
        {
            // The name is compared with culture-sensitive CompareTo and the node type is checked
            // as well, so text or comment nodes with that name are also rejected.
            if (node.Name.CompareTo("lannenex:composition") != 0 || node.NodeType != XmlNodeType.Element)
            {
                throw new CModelException(GetType().Name + ": node of wrong type: " + node.NodeType.ToString() + " " + node.Name);
            }

            foreach (XmlNode childNode in node.ChildNodes)
            {
                if (childNode.NodeType == XmlNodeType.Element)
                {
                    switch (childNode.Name)
                    {
                        // The first lannenex:dataset element becomes Input and the second becomes
                        // Output. ToXML writes Input first and Output last, so a saved file loads
                        // back the same way. A third dataset is an error.
                        case "lannenex:dataset":
                            CDataset dataset = new CDataset();
                            dataset.FromXML(reader, childNode);
                            if (Input == null)
                            {
                                Input = dataset;
                            }
                            else if (Output == null)
                            {
                                Output = dataset;
                            }
                            else
                            {
                                throw new CModelException(GetType().Name + ": too many occurances of " + childNode.Name + " in " + node.Name + "!");
                            }

                            break;

                        // Calls are appended in the order they appear in the XML, which becomes
                        // their execution order and the order ToXML writes back.
                        case "lannenex:call":
                            CCall call = new CCall();
                            call.FromXML(reader, childNode);
                            Calls.Add(call);

                            break;

                        default:
                            // Unknown elements go to reader.Raise instead of throwing here, so
                            // whether loading stops is decided by the reader.
                            reader.Raise(GetType().Name + ": unknown element " + childNode.Name + " in " + node.Name + "!");

                            break;
                    }

                }
            }

            // Both datasets are required; a composition holding only calls and one dataset is
            // rejected here after the whole child list has been read.
            if (Input == null)
            {
                throw new CModelException(GetType().Name + ": 1st instance of element lannenex:dataset missing");
            }
            if (Output == null)
            {
                throw new CModelException(GetType().Name + ": 2nd instance of element lannenex:dataset missing");
            }

            // Must come last: the Input and Output setters above set Dirty to true, and this call
            // clears it and records the loaded call count as the baseline for IsDirty.
            DirtyContainer(false);
        }

        /// <summary>
        /// Writes Input first, every call in list order, then Output; FromXML tells Input from
        /// Output only by position, so this order must stay fixed. Input and Output must be
        /// non-null, and the dirty baseline is reset after writing.
        /// </summary>
        public override void ToXML(CXmlWriter writer)
        {
            writer.WriteStartElement("lannenex:composition");
            Input.ToXML(writer);
            foreach (CCall call in Calls)
            {
                call.ToXML(writer);
            }
            Output.ToXML(writer);
            writer.WriteEndElement();
            DirtyContainer(false);
        }
        #endregion

        #region Presentation
        /// <summary>
        /// Writes one row per call plus one row per call member, numbered hierarchically: after a
        /// non-final call whose method returns an array, a "for each result" row is written and the
        /// following calls are numbered beneath it. Example with calls A, B (array), C, D: A is
        /// "1.", B is "2.", numbering becomes "2." with position 1, so C is "2.1." and D is "2.2.".
        /// </summary>
        public override void ToDocument(CHtmlWriter writer)
        {
            writer.WriteLine("<div class=\"composition\">");
            writer.WriteLine("<table cellpadding=\"0\" cellspacing=\"0\">");
            // numbering holds the prefix of enclosing loops and numberingPos the position within
            // the current level; both only change between calls, in the block after the member
            // rows.
            string numbering = string.Empty;
            int numberingPos = 1;
            for (int i = 0; i < Calls.Count; i++)
            {
                CCall call = Calls[i];
                // A null InterfaceName means the call targets the interface that owns this
                // composition (AddCall stores null in that case), so only the method name is
                // shown.
                writer.WriteLine("<tr><td class=\"compositionCall\" colspan=\"3\">" + numbering + numberingPos.ToString()
                    + ". call <span class=\"compositionCallName\">" + (call.InterfaceName != null ? call.InterfaceName + "." : "") + call.MethodName + "</span></td></tr>");
                foreach (CMember member in call.Dataset.Members)
                {
                    // Members fed from a call dataset show "Member <= Dataset.Member"; members fed
                    // from the literal "In" dataset are shown below only when the writer's parent
                    // is exactly a CComposedMethod.
                    if (member.SourceDataset != "In")
                    {
                        writer.Write("<tr><td class=\"compositionLeft\"></td><td class=\"compositionMember\">"
                            + member.Name + "</td><td class=\"compositionSource\">&nbsp;&lt;= " + member.SourceDataset
                            + "." + member.SourceMember);
                    }
                    else if (writer.Parent != null && writer.Parent.GetType() == typeof(CComposedMethod))
                    {
                        // For an "In" member, the composed method's argument whose attribute
                        // matches the member's SourceMember is looked up, and the row shows that
                        // argument's name instead of the input member name.
                        CArgument owningArgument = ((CComposedMethod)writer.Parent).Arguments.Find(new CModelFinder(member.SourceMember).FindArgumentByAttribute);
                        if (owningArgument != null)
                        {
                            writer.Write("<tr><td class=\"compositionLeft\"></td><td class=\"compositionMember\">"
                                + member.Name + "</td><td class=\"compositionSource\">&nbsp;&lt;= " + member.SourceDataset
                                + "." + owningArgument.Name);
                        }
                    }
                    // The comma goes after every member except the last one, found by list
                    // position through IndexOf.
                    if (call.Dataset.Members.IndexOf(member) < call.Dataset.Members.Count - 1)
                    {
                        writer.WriteLine(",</td></tr>");
                    }
                    else
                    {
                        writer.WriteLine("</td></tr>");
                    }
                }
                // The last call is skipped because no later call could run inside a loop over its
                // results.
                if (i < Calls.Count - 1)
                {
                    // GetInterface resolves a null InterfaceName to the owning interface; the
                    // method lookup may return null, in which case the call is treated as not
                    // returning an array.
                    CMethod method = GetInterface(writer.Model, call).Methods.Find(new CModelFinder(call.MethodName).FindMethod);
                    if (method != null && method.ReturnsArray(writer.Model))
                    {
                        writer.WriteLine("<tr><td class=\"compositionForeach\"  colspan=\"3\">for each result</td></tr>");
                        numbering += numberingPos.ToString() + ".";
                        numberingPos = 1;
                    }
                    else
                    {
                        numberingPos++;
                    }
                }
            }
            writer.WriteLine("</table>");
            writer.WriteLine("</div>");
        }
        #endregion

        #region Method signature retrieval
        /// <summary>
        /// Maps inputs and return inside composition to original method inputs and return
        /// </summary>
        /// <param name="parameter">An input or return of a contract method this composition is part of</param>
        /// <returns>The mapped after-signature method parameter</returns>
        public CParameter SourceParameter(CModel model, CParameter parameter)
        {
            // For a return, the chain followed is: Output member named by the parameter's
            // AttributeName, the call dataset it reads from, the call owning that dataset, that
            // call's method, and finally the entry of the call's ReturnSet whose name equals the
            // member's SourceMember. Any broken link ends in null.
            if (parameter.GetType() == typeof(CReturn))
            {
                foreach (CMember m in Output.Members)
                {
                    // find appropriate member for return in output dataset
                    if (m.Name.CompareTo(parameter.AttributeName) == 0)
                    {
                        // FindDataset also matches the Input and Output names, but only a call
                        // dataset has an owning call, so the following FindCallByDataset returns
                        // null for those.
                        CDataset resultDataset = this.FindDataset(m.SourceDataset);
                        if (resultDataset != null)
                        {
                            // find the method that produced the result
                            CCall call = FindCallByDataset(resultDataset.Name);
                            if (call != null)
                            {
                                CMethod method = FindInterface(model, call.InterfaceName).Methods.Find(new CModelFinder(call.MethodName).FindMethod);
                                foreach (CReturn r in call.ReturnSet(method))
                                {
                                    if (r.Name.CompareTo(m.SourceMember) == 0)
                                    {
                                        // method has been found, return previous method member
                                        return r;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else if (parameter.GetType() == typeof(CArgument))
            {
                // For an argument, the chain is: Input member named by AttributeName, the call
                // dataset it points to, the member in that dataset named by the input member's
                // SourceMember, then the called method's argument with that member's name.
                // Example: input member "GetOrder.id" with source GetOrder/id leads to argument
                // "id" of the method behind call dataset GetOrder.
                foreach (CMember m in Input.Members)
                {
                    // find appropriate member for arg in input dataset
                    if (m.Name.CompareTo(parameter.AttributeName) == 0)
                    {
                        CDataset inputDataset = this.FindDataset(m.SourceDataset);
                        if (inputDataset != null)
                        {
                            // find the previous method using it
                            CMember inputMemberSource = FindMember(inputDataset, m.SourceMember);
                            CCall call = FindCallByDataset(inputDataset.Name);
                            if (inputMemberSource != null && call != null)
                            {
                                foreach (CArgument a in FindInterface(model, call.InterfaceName).Methods.Find(new CModelFinder(call.MethodName).FindMethod).Arguments)
                                {
                                    if (a.Name.CompareTo(inputMemberSource.Name) == 0)
                                    {
                                        // method has been found, return argument
                                        return a;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Also reached for parameters whose runtime type is neither exactly CReturn nor
            // exactly CArgument, since GetType comparison excludes subclasses.
            return null;
        }
        #endregion

        #region Events
        /// <summary>
        /// Passes the event to each call in list order so the calls can update their own state.
        /// </summary>
        public override void SendEvent(CModelEvent modelEvent)
        {
            foreach (CCall call in Calls)
            {
                call.OnEvent(modelEvent);
            }
        }

        /// <summary>
        /// When an argument is added to a method, each call of that method (same method name, and
        /// same interface name as the method's owning interface) gets a member for it: linked to a
        /// matching earlier return if FoundSource finds one, otherwise fed from a new Input member.
        /// </summary>
        protected override void OnNewArgumentEvent(CModelEvent modelEvent)
        {
            CNewArgumentEvent newArgumentEvent = (CNewArgumentEvent)modelEvent;
            CMethod method = newArgumentEvent.Method;
            CArgument argument = (CArgument)newArgumentEvent.Element;

            foreach (CCall call in Calls)
            {
                // Find the call calling called method of our composition
                if (call.MethodName.CompareTo(method.Name) == 0)
                {
                    // The interface is located by reference to the method object, because method
                    // names alone can repeat across interfaces; the call is only touched when that
                    // interface's name equals the call's resolved interface.
                    CInterface interf = modelEvent.Model.Publish.Interfaces.Find(new CModelFinderByRef(method).FindInterfaceByMethod);
                    if (interf != null && interf.Name.CompareTo(GetInterface(modelEvent.Model, call).Name) == 0
                        && !FoundSource(modelEvent.Model, FindDatasetIndex(call), call, method, argument))
                    {
                        // The new Input member records the call dataset and argument name, and its
                        // name comes from SuggestMemberName, e.g. "GetOrder.id", or "GetOrder.id1"
                        // if that name is taken.
                        CMember member = new CMember();
                        member.SourceDataset = call.Dataset.Name;
                        member.SourceMember = argument.Name;
                        member.Name = SuggestMemberName(modelEvent.Model, Input, member);
                        Input.Members.Add(member);
                        // The inner member carries the argument's name and points at the Input
                        // member just created, completing the two-way link that DeleteInputMember
                        // and OnRenameArgumentEvent later follow.
                        CMember innerMember = new CMember();
                        innerMember.SourceDataset = Input.Name;
                        innerMember.SourceMember = member.Name;
                        innerMember.Name = argument.Name;
                        call.Dataset.Members.Add(innerMember);
                        modelEvent.Model.FireEvent(new CNewInputMemberEvent(member));
                    }
                }
            }
        }

        /// <summary>
        /// When a return is added to a method, every matching call (same method and interface)
        /// gains an Output member exposing it, except calls whose PostProcess is HAS_RESULTS, which
        /// get none.
        /// </summary>
        protected override void OnNewReturnEvent(CModelEvent modelEvent)
        {
            CNewReturnEvent newReturnEvent = (CNewReturnEvent)modelEvent;
            CMethod method = newReturnEvent.Method;
            CReturn returnee = (CReturn)newReturnEvent.Element;

            foreach (CCall call in Calls)
            {
                // Find the call calling called method of our composition
                if (call.MethodName.CompareTo(method.Name) == 0 && call.PostProcess != ECallPostProcess.HAS_RESULTS)
                {
                    CInterface interf = modelEvent.Model.Publish.Interfaces.Find(new CModelFinderByRef(method).FindInterfaceByMethod);
                    if (interf != null && interf.Name.CompareTo(GetInterface(modelEvent.Model, call).Name) == 0)
                    {
                        CMember member = new CMember();
                        member.SourceDataset = call.Dataset.Name;
                        member.SourceMember = returnee.Name;
                        member.Name = SuggestMemberName(modelEvent.Model, Output, member);
                        Output.Members.Add(member);
                    }
                }
            }
        }

        /// <summary>
        /// Removes every call on the deleted interface. The list is searched again after each
        /// DeleteCall because DeleteCall changes Calls, and enumerating with foreach while removing
        /// would throw; the loop ends when FindFirstCall finds no match.
        /// </summary>
        protected override void OnDeleteInterfaceEvent(CModelEvent modelEvent)
        {
            CDeleteInterfaceEvent deleteInterfaceEvent = (CDeleteInterfaceEvent)modelEvent;
            CInterface interf = (CInterface)deleteInterfaceEvent.Element;

            // A null method name makes FindFirstCall match any method of the interface, and calls
            // with a null InterfaceName resolve to the owning interface before the names are
            // compared.
            CCall call = FindFirstCall(modelEvent.Model, interf.Name, null);
            while (call != null)
            {
                DeleteCall(modelEvent.Model, call);
                call = FindFirstCall(modelEvent.Model, interf.Name, null);
            }
        }

        /// <summary>
        /// Same removal loop as for an interface, limited to calls of the deleted method on its
        /// parent interface.
        /// </summary>
        protected override void OnDeleteMethodEvent(CModelEvent modelEvent)
        {
            CDeleteMethodEvent deleteMethodEvent = (CDeleteMethodEvent)modelEvent;
            CMethod method = (CMethod)deleteMethodEvent.Element;
            CInterface interf = deleteMethodEvent.Parent as CInterface;

            CCall call = FindFirstCall(modelEvent.Model, interf.Name, method.Name);
            while (call != null)
            {
                DeleteCall(modelEvent.Model, call);
                call = FindFirstCall(modelEvent.Model, interf.Name, method.Name);
            }
        }

        /// <summary>
        /// Removes the member for the deleted argument from each matching call, then detaches Input
        /// members that fed it. The calls are walked from last to first.
        /// </summary>
        protected override void OnDeleteArgumentEvent(CModelEvent modelEvent)
        {
            CDeleteArgumentEvent deleteArgumentEvent = (CDeleteArgumentEvent)modelEvent;
            CArgument argument = (CArgument)deleteArgumentEvent.Element;
            CMethod method = deleteArgumentEvent.Parent as CMethod;
            CInterface interf = method.GetParent(modelEvent.Model) as CInterface;

            for (int i = Calls.Count - 1; i >= 0; i--)
            {
                CCall call = Calls[i];
                if (FindInterface(modelEvent.Model, call.InterfaceName).Name.CompareTo(interf.Name) == 0 && call.MethodName.CompareTo(method.Name) == 0)
                {
                    foreach (CMember member in call.Dataset.Members)
                    {
                        if (member.Name.CompareTo(argument.Name) == 0)
                        {
                            // After this Remove the enumeration of call.Dataset.Members must not
                            // continue, which is why the loop breaks after the Input cleanup
                            // below.
                            call.Dataset.Members.Remove(member);

                            // DeleteInputMember returns false when it reroutes the input member to
                            // another call that still uses it; only a true result means the entry
                            // left the list and the index has to step back.
                            for (int j = 0; j < Input.Members.Count; j++)
                            {
                                if (Input.Members[j].SourceDataset.CompareTo(call.Dataset.Name) == 0 && Input.Members[j].SourceMember.CompareTo(member.Name) == 0)
                                {
                                    // this input member source must no longer exist; either remove it (if no longer used), or reroute to another call
                                    if (DeleteInputMember(modelEvent.Model, Input.Members[j]))
                                    {
                                        j--;    // if item removed, account for this
                                    }
                                }
                            }
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For each call of the method whose return was deleted, three passes run over later calls
        /// and Output: clear references to the return, delete Output members built on it, then give
        /// every cleared member a new source. Calls are walked from last to first.
        /// </summary>
        protected override void OnDeleteReturnEvent(CModelEvent modelEvent)
        {
            CDeleteReturnEvent deleteReturnEvent = (CDeleteReturnEvent)modelEvent;
            CReturn returnee = (CReturn)deleteReturnEvent.Element;
            CMethod method = deleteReturnEvent.Parent as CMethod;
            CInterface interf = method.GetParent(modelEvent.Model) as CInterface;

            for (int i = Calls.Count - 1; i >= 0; i--)
            {
                CCall call = Calls[i];
                if (FindInterface(modelEvent.Model, call.InterfaceName).Name.CompareTo(interf.Name) == 0 && call.MethodName.CompareTo(method.Name) == 0)
                {
                    // Relink members referring to this call
                    for (int j = i + 1; j < Calls.Count; j++)
                    {
                        foreach (CMember member in Calls[j].Dataset.Members)
                        {
                            if (member.SourceDataset.CompareTo(Calls[i].Dataset.Name) == 0 && member.SourceMember.CompareTo(returnee.Name) == 0)
                            {
                                // Both fields are set to null as the marker the third pass looks
                                // for; RelinkDatasetMembers looks for empty strings instead, so it
                                // does not pick these up.
                                member.SourceDataset = null;
                                member.SourceMember = null;
                            }
                        }
                        // A flow control that reads the deleted return is reset rather than
                        // rewired.
                        if (Calls[j].FlowControl.Type != EFlowControl.None && Calls[j].FlowControl.SourceDataset.CompareTo(Calls[i].Dataset.Name) == 0 && Calls[j].FlowControl.SourceMember.CompareTo(returnee.Name) == 0)
                        {
                            Calls[j].FlowControl.Reset();
                        }
                    }

                    // Remove output reference when necessary
                    for (int j = 0; j < Output.Members.Count; j++)
                    {
                        if (Output.Members[j].SourceDataset.CompareTo(Calls[i].Dataset.Name) == 0 && Output.Members[j].SourceMember.CompareTo(returnee.Name) == 0)
                        {
                            DeleteOutputMember(modelEvent.Model, Output.Members[j]);
                            j--;
                        }
                    }

                    // Check if calls remaining have missing input sources. Rectify if possible
                    for (int j = i + 1; j < Calls.Count; j++)
                    {
                        foreach (CMember member in Calls[j].Dataset.Members)
                        {
                            if (member.SourceDataset == null && member.SourceMember == null)
                            {
                                CMethod nextMethod = FindInterface(modelEvent.Model, Calls[j].InterfaceName).Methods.Find(new CModelFinder(Calls[j].MethodName).FindMethod);
                                CArgument argument = nextMethod.Arguments.Find(new CModelFinder(member.Name).FindArgument);
                                // The six-parameter FoundSource updates this member in place when
                                // an earlier return matches; otherwise a new Input member is
                                // created and the member is pointed at it, the same two-way link
                                // AddCall builds.
                                if (!FoundSource(modelEvent.Model, j, Calls[j], member, nextMethod, argument))
                                {
                                    CMember inputMember = new CMember();
                                    inputMember.SourceDataset = Calls[j].Dataset.Name;
                                    inputMember.SourceMember = argument.Name;
                                    inputMember.Name = SuggestMemberName(modelEvent.Model, Input, inputMember);
                                    Input.Members.Add(inputMember);
                                    member.SourceDataset = Input.Name;
                                    member.SourceMember = inputMember.Name;
                                    modelEvent.Model.FireEvent(new CNewInputMemberEvent(inputMember));
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Calls with a null InterfaceName are skipped; they refer to the owning interface
        /// implicitly and need no stored name. Matching calls are compared by interf.Name as the
        /// interface object currently stands, and then receive NewName.
        /// </summary>
        protected override void OnRenameInterfaceEvent(CModelEvent modelEvent)
        {
            CRenameInterfaceEvent renameEvent = (CRenameInterfaceEvent)modelEvent;
            CInterface interf = (CInterface)renameEvent.Element;

            // change name of all calls using this interface
            foreach (CCall call in Calls)
            {
                if (call.InterfaceName != null && FindInterface(modelEvent.Model, call.InterfaceName).Name.CompareTo(interf.Name) == 0)
                {
                    call.InterfaceName = renameEvent.NewName;
                }
            }
        }

        /// <summary>
        /// This rename will also change the name of the call's dataset
        /// </summary>
        /// <param name="modelEvent">Event triggering</param>
        protected override void OnRenameMethodEvent(CModelEvent modelEvent)
        {
            // Each matching call gets a new unique dataset name derived from the new method name,
            // e.g. "FetchOrder", or "FetchOrder1" when that name is already used by Input, Output
            // or another call.
            CRenameMethodEvent renameEvent = (CRenameMethodEvent)modelEvent;
            CMethod method = (CMethod)renameEvent.Element;
            CInterface interf = renameEvent.Parent as CInterface;

            foreach (CCall call in Calls)
            {
                if (FindInterface(modelEvent.Model, call.InterfaceName).Name.CompareTo(interf.Name) == 0 && call.MethodName.CompareTo(method.Name) == 0)
                {
                    // update method name of all calls using this method
                    string newDSName = SuggestDatasetName(interf.Name, renameEvent.NewName);
                    // Must run before the dataset is renamed, because RenameDatasetReferences
                    // finds references by comparing against dataset.Name, which still holds the
                    // old name at this point.
                    RenameDatasetReferences(modelEvent.Model, call.Dataset, newDSName);
                    call.Dataset.Name = newDSName;
                    call.MethodName = renameEvent.NewName;
                }
            }
        }

        /// <summary>
        /// Renames references to a method's return. Any member whose SourceMember equals the old
        /// name is changed only if its source dataset belongs to a call of that same interface and
        /// method, since returns of other methods may share the name.
        /// </summary>
        protected override void OnRenameReturnEvent(CModelEvent modelEvent)
        {
            CRenameReturnEvent renameEvent = (CRenameReturnEvent)modelEvent;
            CReturn returnee = (CReturn)renameEvent.Element;
            CMethod method = renameEvent.Parent as CMethod;
            CInterface interf = method.GetParent(modelEvent.Model) as CInterface;

            // update all member source information
            foreach (CCall call in Calls)
            {
                foreach (CMember member in call.Dataset.Members)
                {
                    if (member.SourceMember.CompareTo(returnee.Name) == 0)
                    {
                        CCall fromCall = FindCallByDataset(member.SourceDataset);
                        if (fromCall != null && FindInterface(modelEvent.Model, fromCall.InterfaceName).Name.CompareTo(interf.Name) == 0
                            && fromCall.MethodName.CompareTo(method.Name) == 0)
                        {
                            member.SourceMember = renameEvent.NewName;
                        }
                    }
                }
                // Flow controls read returns the same way members do, so they get the same check
                // and update.
                if (call.FlowControl.Type != EFlowControl.None && call.FlowControl.SourceMember.CompareTo(returnee.Name) == 0)
                {
                    CCall fromCall = FindCallByDataset(call.FlowControl.SourceDataset);
                    if (fromCall != null && FindInterface(modelEvent.Model, fromCall.InterfaceName).Name.CompareTo(interf.Name) == 0
                        && fromCall.MethodName.CompareTo(method.Name) == 0)
                    {
                        call.FlowControl.SourceMember = renameEvent.NewName;
                    }
                }
            }
            foreach (CMember member in Output.Members)
            {
                if (member.SourceMember.CompareTo(returnee.Name) == 0)
                {
                    CCall fromCall = FindCallByDataset(member.SourceDataset);
                    if (fromCall != null && FindInterface(modelEvent.Model, fromCall.InterfaceName).Name.CompareTo(interf.Name) == 0
                        && fromCall.MethodName.CompareTo(method.Name) == 0)
                    {
                        // Output members also get a new name built from the new return name;
                        // passing the member itself lets it keep a name it already owns.
                        string name = SuggestMemberName(modelEvent.Model, Output, member, renameEvent.NewName, null);
                        // The rename event is fired while the member still has its old name and
                        // source, and the fields are updated right after.
                        modelEvent.Model.FireEvent(new CRenameMemberEvent(member, name, renameEvent.NewName, null));
                        member.SourceMember = renameEvent.NewName;
                        member.Name = name;
                    }
                }
            }
        }

        /// <summary>
        /// Renames a method argument inside this composition: the call members named after it, the
        /// Input members fed from them, and every reference to those Input members.
        /// </summary>
        protected override void OnRenameArgumentEvent(CModelEvent modelEvent)
        {
            CRenameArgumentEvent renameEvent = (CRenameArgumentEvent)modelEvent;
            CArgument argument = (CArgument)renameEvent.Element;
            CMethod method = renameEvent.Parent as CMethod;
            CInterface interf = method.GetParent(modelEvent.Model) as CInterface;

            // update member references
            foreach (CCall call in Calls)
            {
                if (FindInterface(modelEvent.Model, call.InterfaceName).Name.CompareTo(interf.Name) == 0 && call.MethodName.CompareTo(method.Name) == 0)
                {
                    foreach (CMember member in call.Dataset.Members)
                    {
                        if (member.Name.CompareTo(argument.Name) == 0)
                        {
                            // Input members are matched by call dataset and the member's old name,
                            // so this search must happen before member.Name is changed below.
                            foreach (CMember inputMember in Input.Members)
                            {
                                if (inputMember.SourceDataset.CompareTo(call.Dataset.Name) == 0 && inputMember.SourceMember.CompareTo(member.Name) == 0)
                                {
                                    // The suggested name is built from the new argument name; for
                                    // example, with call dataset GetOrder and argument renamed to
                                    // orderId, it becomes "GetOrder.orderId", plus a suffix if
                                    // that name is taken.
                                    string inputMemberName = SuggestMemberName(modelEvent.Model, Input, inputMember, renameEvent.NewName, null);
                                    modelEvent.Model.FireEvent(new CRenameMemberEvent(inputMember, inputMemberName, renameEvent.NewName, null));
                                    inputMember.SourceMember = renameEvent.NewName;
                                    // References to the input member are found by its old name, so
                                    // they are redirected before inputMember.Name is overwritten.
                                    RenameInputMemberReferences(modelEvent.Model, inputMember, inputMemberName);
                                    inputMember.Name = inputMemberName;
                                }
                            }
                            member.Name = renameEvent.NewName;
                        }
                    }
                }
            }
        }
        #endregion

        #region Manipulation
        /// <summary>
        /// Inserts a call to interfaceName.methodName before beforeCall (or at the end), wires each
        /// argument to an earlier call's matching return or to a new Input member, and adds Output
        /// members for all of its returns. Returns null when the interface or method is not found,
        /// and throws CRecursionException when the target method depends on the method that owns
        /// this composition.
        /// </summary>
        public CCall AddCall(CModel model, CCall beforeCall, string interfaceName, string methodName)
        {
            // create the call
            CInterface interf = (CInterface)FindInterface(model, interfaceName);
            if (interf != null)
            {
                CMethod method = interf.Methods.Find(new CModelFinder(methodName).FindMethod);
                if (method != null)
                {
                    // FindInterface(model, null) and FindMethod(model, null, null) resolve the
                    // interface and composed method that own this composition.
                    if (method.DependsOn(model, FindInterface(model, null).Name, FindMethod(model, null, null).Name))
                    {
                        throw new CRecursionException("Recursive loop detected: Method '" + methodName + "' is not allowed inside method '" + FindMethod(model, null, null).Name + "'.");
                    }

                    // check linking to previous method(s)
                    int insertPosition = FindDatasetIndex(beforeCall);

                    CCall call = new CCall();
                    // The interface name is stored only when it differs from the owning interface;
                    // null stands for the owning interface in all later lookups.
                    call.InterfaceName = (FindInterface(model, null) != interf ? interf.Name : null);
                    call.MethodName = method.Name;
                    call.Dataset.Name = SuggestDatasetName(interfaceName, methodName);
                    if (insertPosition < Calls.Count)
                    {
                        Calls.Insert(insertPosition, call);
                    }
                    else
                    {
                        Calls.Add(call);
                    }

                    // set method input and research output options
                    foreach (CArgument argument in method.Arguments)
                    {
                        // find appropriate output member of previous method
                        if (!FoundSource(model, insertPosition, call, method, argument))
                        {
                            CMember member = new CMember();
                            member.SourceDataset = call.Dataset.Name;
                            member.SourceMember = argument.Name;
                            member.Name = SuggestMemberName(model, Input, member);
                            Input.Members.Add(member);
                            CMember innerMember = new CMember();
                            innerMember.SourceDataset = Input.Name;
                            innerMember.SourceMember = member.Name;
                            innerMember.Name = argument.Name;
                            call.Dataset.Members.Add(innerMember);
                            model.FireEvent(new CNewInputMemberEvent(member));
                        }
                    }

                    AddCallOutputMembers(model, call, method);

                    return call;
                }
            }
            return null;
        }

        /// <summary>
        /// Adds one Output member per entry in the call's ReturnSet for the method, each named from
        /// the call dataset and return name with a numeric suffix on collision.
        /// </summary>
        public void AddCallOutputMembers(CModel model, CCall call, CMethod method)
        {
            // add method results as output
            foreach (CReturn returnee in call.ReturnSet(method))
            {
                CMember member = new CMember();
                member.SourceDataset = call.Dataset.Name;
                member.SourceMember = returnee.Name;
                member.Name = SuggestMemberName(model, Output, member);
                Output.Members.Add(member);
            }
        }

        /// <summary>
        /// This delete will never delete output members referred to, but try to use other sources following the deletion
        /// </summary>
        /// <param name="call">The call to delete</param>
        public void DeleteCall(CModel model, CCall call)
        {
            // Delete output references to this call
            int insertPosition = DeleteCallOutputMembers(model, call);

            // Delete input members for call not used elsewhere
            for (int i = 0; i < Input.Members.Count; i++)
            {
                // Input members that fed this call are kept if another call still reads them, and
                // are rewired to point at that call; otherwise they are removed with a delete
                // event.
                if (Input.Members[i].SourceDataset.CompareTo(call.Dataset.Name) == 0)
                {
                    bool fRedirect = true;
                    foreach (CCall callMember in Calls)
                    {
                        if (callMember != call)
                        {
                            foreach (CMember member in callMember.Dataset.Members)
                            {
                                // The loop does not stop at a match, so when several calls read
                                // the same input member, the last one found becomes its new
                                // source.
                                if (member.SourceDataset.CompareTo(Input.Name) == 0 && member.SourceMember.CompareTo(Input.Members[i].Name) == 0)
                                {
                                    // reroute to new call
                                    Input.Members[i].SourceDataset = callMember.Dataset.Name;
                                    Input.Members[i].SourceMember = member.Name;
                                    fRedirect = false;
                                }
                            }
                        }
                    }

                    if (fRedirect)
                    {
                        // not redirected, remove
                        model.FireEvent(new CDeleteMemberEvent(Input.Members[i]));
                        // Stepping i back keeps the scan correct after the removal shifts the
                        // following members down.
                        Input.Members.RemoveAt(i);
                        i--;
                    }
                }
            }
            Calls.Remove(call);

            // After the removal the index now belongs to the call that followed the deleted one;
            // for example, deleting B from [A, B, C] relinks from index 1, which is now C.
            RelinkDatasetMembers(model, insertPosition);
        }

        /// <summary>
        /// Removes Output members built on the call (with delete events), clears later calls'
        /// members and flow controls that read it, and returns the call's index (Calls.Count when
        /// it is not in the list).
        /// </summary>
        public int DeleteCallOutputMembers(CModel model, CCall call)
        {
            // Remove call outputs from output
            for (int i = 0; i < Output.Members.Count; i++)
            {
                if (Output.Members[i].SourceDataset.CompareTo(call.Dataset.Name) == 0)
                {
                    model.FireEvent(new CDeleteMemberEvent(Output.Members[i]));
                    Output.Members.RemoveAt(i);
                    i--;
                }
            }

            int insertPosition = FindDatasetIndex(call);

            // Remove fowards references to this call
            for (int i = insertPosition + 1; i < Calls.Count; i++)
            {
                if (Calls[i] != call)
                {
                    CMethod method = FindInterface(model, Calls[i].InterfaceName).Methods.Find(new CModelFinder(Calls[i].MethodName).FindMethod);
                    foreach (CMember member in Calls[i].Dataset.Members)
                    {
                        if (member.SourceDataset.CompareTo(call.Dataset.Name) == 0)
                        {
                            // Empty strings are the marker RelinkDatasetMembers searches for, so
                            // DeleteCall must call it after this to give these members new
                            // sources.
                            member.SourceDataset = string.Empty;
                            member.SourceMember = string.Empty;
                        }
                    }

                    // remove controlling dataset if appropriate
                    if (Calls[i].FlowControl.Type != EFlowControl.None && Calls[i].FlowControl.SourceDataset.CompareTo(call.Dataset.Name) == 0)
                    {
                        Calls[i].FlowControl.Reset();
                    }
                }
            }

            return insertPosition;
        }

        /// <summary>
        /// This function rechecks the internal source linking to assure that no known alternative inputs is available
        /// </summary>
        public void RelinkDatasetMembers(CModel model, int startAtCallIndex)
        {
            // Do generic linking assigning input where no source exists
            for (int i = startAtCallIndex; i < Calls.Count; i++)
            {
                CMethod method = FindInterface(model, Calls[i].InterfaceName).Methods.Find(new CModelFinder(Calls[i].MethodName).FindMethod);
                foreach (CMember member in Calls[i].Dataset.Members)
                {
                    if (member.SourceDataset == string.Empty && member.SourceMember == string.Empty)
                    {
                        CArgument argument = method.Arguments.Find(new CModelFinder(member.Name).FindArgument);
                        // Passing i limits the search to calls before this one, so a member can
                        // never be linked to its own call or a later one.
                        if (!FoundSource(model, i, Calls[i], member, method, argument))
                        {
                            CMember inputMember = new CMember();
                            inputMember.SourceDataset = Calls[i].Dataset.Name;
                            inputMember.SourceMember = argument.Name;
                            inputMember.Name = SuggestMemberName(model, Input, inputMember);
                            Input.Members.Add(inputMember);
                            member.SourceDataset = Input.Name;
                            member.SourceMember = inputMember.Name;
                            model.FireEvent(new CNewInputMemberEvent(inputMember));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Collects possible sources for a condition on call, keyed by dataset name: Input members,
        /// and returns of calls before call, that are boolean or for which SourceMustExist yields
        /// false. If call is not in the list, every call's returns are considered.
        /// </summary>
        public Dictionary<string, List<string>> ValidConditionDatasets(CModel model, CCall call)
        {
            Dictionary<string, List<string>> datasets = new Dictionary<string, List<string>>();

            foreach (CMember member in Input.Members)
            {
                // The Input member's type is taken from the call argument it feeds;
                // FindMethodOfAParameter throws CModelException if that argument belongs to no
                // published method.
                CArgument inputArgument = this.FindSourceArgument(model, member);
                CMethod method = FindMethodOfAParameter(model, inputArgument);
                EDataType? dataType = inputArgument.SourceDataType(model, method);
                bool? allowNull = inputArgument.SourceMustExist(model, method);
                // && binds tighter than ||, so an entry qualifies either through a SourceMustExist
                // value of false or through data type dtBool.
                if (allowNull.HasValue && !allowNull.Value || dataType.HasValue && dataType.Value == EDataType.dtBool)
                {
                    // Add eligible members at this input dataset
                    if (!datasets.ContainsKey(Input.Name))
                    {
                        datasets.Add(Input.Name, new List<string>());
                    }
                    datasets[Input.Name].Add(member.Name);
                }
            }

            foreach (CCall cl in Calls)
            {
                if (cl == call)
                {
                    break;
                }

                CMethod method = FindInterface(model, cl.InterfaceName).Methods.Find(new CModelFinder(cl.MethodName).FindMethod);
                foreach (CReturn ret in cl.ReturnSet(method))
                {
                    EDataType? dataType = ret.SourceDataType(model, method);
                    bool? allowNull = ret.SourceMustExist(model, method);
                    if (allowNull.HasValue && !allowNull.Value || dataType.HasValue && dataType.Value == EDataType.dtBool)
                    {
                        if (!datasets.ContainsKey(cl.Dataset.Name))
                        {
                            datasets.Add(cl.Dataset.Name, new List<string>());
                        }
                        datasets[cl.Dataset.Name].Add(ret.Name);
                    }
                }
            }

            return datasets;
        }

        /// <summary>
        /// Lists the sources that member of dataset may be wired to, keyed by dataset name,
        /// filtered by AllowedConnection against the type of the argument involved. Throws on null
        /// input or unresolved links; for the Input dataset itself the result is empty.
        /// </summary>
        public Dictionary<string, List<string>> ValidDatasets(CModel model, CDataset dataset, CMember member)
        {
            Dictionary<string, List<string>> datasets = new Dictionary<string, List<string>>();
            if (dataset == null || member == null)
            {
                throw new CModelException(GetType().Name + ": dataset or member not specified.");
            }
            if (dataset != Input)
            {
                // not preceding all calls, locate associated method
                CCall cl = null;
                CMember clMember = member;

                if (dataset != Output)
                {
                    // For a call dataset, the owning call is found by reference and member is one
                    // of its argument members.
                    cl = Calls.Find(delegate(CCall c) { return c.Dataset == dataset; });
                }
                else
                {
                    // For Output, the call is the one named by member.SourceDataset, and clMember
                    // is that call's member whose name equals member.SourceMember; the argument
                    // looked up later uses clMember's name.
                    cl = Calls.Find(delegate(CCall c) { return c.Dataset.Name.CompareTo(member.SourceDataset) == 0; });
                    if (cl != null)
                    {
                        clMember = cl.Dataset.Members.Find(delegate(CMember m) { return m.Name.CompareTo(member.SourceMember) == 0; });
                    }
                }
                if (cl == null || clMember == null)
                {
                    throw new CModelException(GetType().Name + ": " + (cl == null ? "dataset " + dataset.Name + " not found." : "member " + member.Name + " not found in dataset " + dataset.Name + "."));
                }

                CEntity entity = null;
                CAttribute attribute = null;
                EDataType? dataType = null;

                CInterface interfaceUseInCall = FindInterface(model, cl.InterfaceName);
                if (interfaceUseInCall == null)
                {
                    throw new CModelException(GetType().Name + ": interface " + cl.InterfaceName + " not found.");
                }
                CMethod methodOfCall = interfaceUseInCall.Methods.Find(new CModelFinder(cl.MethodName).FindMethod);
                if (methodOfCall == null)
                {
                    throw new CModelException(GetType().Name + ": method " + cl.MethodName + " not found in interface " + interfaceUseInCall.Name + ".");
                }
                CArgument argumentOfCall = methodOfCall.Arguments.Find(new CModelFinder(clMember.Name).FindArgument);
                if (argumentOfCall == null)
                {
                    throw new CModelException(GetType().Name + ": argument " + clMember.Name + " not found in method " + methodOfCall.Name + " in interface " + interfaceUseInCall.Name + ".");
                }

                // Collect type
                entity = argumentOfCall.SourceEntity(model, methodOfCall);
                attribute = argumentOfCall.SourceAttribute(model, methodOfCall);
                dataType = methodOfCall.ParameterDataType(model, argumentOfCall);

                // Collect valid input members
                List<string>inputMembers = new List<string>();
                foreach (CMember inputMember in Input.Members)
                {
                    CArgument inputArgument = FindSourceArgument(model, inputMember);
                    if (inputArgument == null)
                    {
                        throw new CModelException(GetType().Name + ": argument of input " + inputMember.Name + " not found.");
                    }
                    CMethod method = FindMethodOfAParameter(model, inputArgument);
                    if (method == null)
                    {
                        throw new CModelException(GetType().Name + ": method having parameter " + inputArgument.Name + " not found.");
                    }
                    // Each Input member's type comes from the argument it feeds, so an input
                    // already feeding an argument of the same entity and attribute is always
                    // offered.
                    if (AllowedConnection(inputArgument.SourceEntity(model, method), inputArgument.SourceAttribute(model, method), method.ParameterDataType(model, inputArgument), entity, attribute, dataType))
                    {
                        inputMembers.Add(inputMember.Name);
                    }
                }
                // The "[add new input]" option is offered for call datasets unless the member
                // already reads from "In" with the source member dataset.Name + "_" + member.Name.
                if (dataset != Output && (member.SourceDataset.CompareTo("In") != 0 || member.SourceMember.CompareTo(dataset.Name + "_" + member.Name) != 0))
                {
                    // Append input suggestion as option
                    inputMembers.Add("[add new input]");
                }

                if (inputMembers.Count > 0)
                {
                    datasets.Add(Input.Name, inputMembers);
                }

                // Collect valid call members
                foreach (CCall call in Calls)
                {
                    if (call == cl)
                    {
                        break; // do not allow kickback
                    }

                    CInterface interf = FindInterface(model, call.InterfaceName);
                    if (interf == null)
                    {
                        throw new CModelException(GetType().Name + ": interface " + call.InterfaceName + " implementing call to " + call.MethodName + " not found.");
                    }
                    CMethod method = interf.Methods.Find(new CModelFinder(call.MethodName).FindMethod);
                    if (method == null)
                    {
                        throw new CModelException(GetType().Name + ": method " + call.MethodName + " called in interface " + interf.Name + " not found.");
                    }
                    // Only returns of calls before cl are examined, and calls with no compatible
                    // return are left out of the result.
                    List<string> resultMembers = new List<string>();
                    foreach (CReturn returnee in call.ReturnSet(method))
                    {
                        if (AllowedConnection(returnee.SourceEntity(model, method), returnee.SourceAttribute(model, method), method.ParameterDataType(model, returnee), entity, attribute, dataType))
                        {
                            resultMembers.Add(returnee.Name);
                        }
                    }
                    if (resultMembers.Count > 0)
                    {
                        datasets.Add(call.Dataset.Name, resultMembers);
                    }
                }
            }
            return datasets;
        }

        /// <summary>
        /// Sets member's source after checking the choice against ValidDatasets; a choice not in
        /// that list leaves the member unchanged. Choosing "[add new input]" under "In" first
        /// creates a new Input member and adds it to the list, which relies on an "In" entry being
        /// present in the result.
        /// </summary>
        public void SetMemberSource(CModel model, CDataset dataset, CMember member, string sourceDataset, string sourceMember)
        {
            Dictionary<string, List<string>> sources = ValidDatasets(model, dataset, member);
            if (sourceDataset.CompareTo("In") == 0 && sourceMember.CompareTo("[add new input]") == 0)
            {
                CMember newInputMember = AddInputMember(model, dataset, member);
                sourceDataset = Input.Name;
                sourceMember = newInputMember.Name;
                sources["In"].Add(sourceMember);
            }
            if (sources.ContainsKey(sourceDataset))
            {
                foreach (string s in sources[sourceDataset])
                {
                    if (s == sourceMember)
                    {
                        // source acceptable
                        string oldSourceDataset = member.SourceDataset;
                        string oldSourceMember = member.SourceMember;
                        // The member is rewired before its old input member is examined, so
                        // DeleteInputMember no longer sees this member as a user and removes the
                        // old input when nothing else reads it.
                        member.SourceDataset = sourceDataset;
                        member.SourceMember = sourceMember;

                        // Remove input member if no other refer to it
                        // Input modifications (add/delete) is not tracked by IDE in design mode, but detected by engine on evaluation, when dataset names are final
                        if (oldSourceDataset.CompareTo("In") == 0)
                        {
                            DeleteInputMember(model, FindMember(Input, oldSourceMember));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates an Input member fed from dataset.member, named "Dataset.Member" with a suffix if
        /// needed, fires CNewInputMemberEvent and returns it.
        /// </summary>
        public CMember AddInputMember(CModel model, CDataset dataset, CMember member)
        {
            // Add a new input member
            CMember newMember = new CMember();
            newMember.SourceDataset = dataset.Name;
            newMember.SourceMember = member.Name;
            newMember.Name = SuggestMemberName(model, Input, newMember);
            Input.Members.Add(newMember);
            model.FireEvent(new CNewInputMemberEvent(newMember));
            return newMember;
        }

        /// <summary>
        /// Removes an Input member only when no call or Output member still reads it. If one does,
        /// the member is rewired to point at that user and false is returned. True is also returned
        /// when member is null or not in Input, in which case nothing is changed.
        /// </summary>
        public bool DeleteInputMember(CModel model, CMember member)
        {
            // The name lookup must return this same instance, so a different member with the same
            // name does not count as present.
            if (member != null && FindMember(Input, member.Name) == member)
            {
                // Does this member points to other calls? if so, do not allow deletion; reroute instead
                foreach (CCall call in Calls)
                {
                    foreach (CMember callMember in call.Dataset.Members)
                    {
                        if (callMember.SourceDataset.CompareTo(Input.Name) == 0 && callMember.SourceMember.CompareTo(member.Name) == 0)
                        {
                            member.SourceDataset = call.Dataset.Name;
                            member.SourceMember = callMember.Name;
                            return false;
                        }
                    }
                }
                foreach (CMember outputMember in Output.Members)
                {
                    if (outputMember.SourceDataset.CompareTo(Input.Name) == 0 && outputMember.SourceMember.CompareTo(member.Name) == 0)
                    {
                        member.SourceDataset = Output.Name;
                        member.SourceMember = outputMember.Name;
                        return false;
                    }
                }
                // Flow controls that read the member are reset instead of preventing deletion.
                foreach (CCall call in Calls)
                {
                    if (call.FlowControl.Type != EFlowControl.None && call.FlowControl.SourceDataset.CompareTo(Input.Name) == 0 && call.FlowControl.SourceMember.CompareTo(member.Name) == 0)
                    {
                        call.FlowControl.Reset();
                    }
                }

                // delete member
                model.FireEvent(new CDeleteMemberEvent(member));
                Input.Members.Remove(member);
            }
            return true;
        }

        /// <summary>
        /// Adds an Output member fed from dataset.member; its name is derived by SuggestMemberName
        /// from those two names.
        /// </summary>
        public void AddOutputMember(CModel model, string name, CDataset dataset, CMember member)
        {
            CMember newMember = new CMember();
            newMember.SourceDataset = dataset.Name;
            newMember.SourceMember = member.Name;
            newMember.Name = SuggestMemberName(model, Output, newMember);
            Output.Members.Add(newMember);
        }

        public void DeleteOutputMember(CModel model, CMember member)
        {
            // Listeners receive the delete event before the member leaves Output.
            model.FireEvent(new CDeleteMemberEvent(member));
            Output.Members.Remove(member);
        }

        /// <summary>
        /// Points every reference to dataset at newName: Input members, members of other calls,
        /// flow controls, and Output members, which are also renamed. It must run while
        /// dataset.Name still holds the old name, because that is what references are matched
        /// against.
        /// </summary>
        protected void RenameDatasetReferences(CModel model, CDataset dataset, string newName)
        {
            // skip renaming in output due to name not needed to be unique!

            // rename privious input references
            if (dataset != Input)
            {
                foreach (CMember member in Input.Members)
                {
                    if (member.SourceDataset.CompareTo(dataset.Name) == 0)
                    {
                        member.SourceDataset = newName;
                    }
                }
            }
            // rename all reference to output (e.g. due to post process results in dataset)
            foreach (CCall call in Calls)
            {
                if (call.Dataset != dataset)
                {
                    foreach (CMember member in call.Dataset.Members)
                    {
                        if (member.SourceDataset.CompareTo(dataset.Name) == 0)
                        {
                            member.SourceDataset = newName;
                        }
                    }
                }
                if (call.FlowControl.Type != EFlowControl.None && call.FlowControl.SourceDataset.CompareTo(dataset.Name) == 0)
                {
                    call.FlowControl.SourceDataset = newName;
                }
            }
            if (dataset != Output)
            {
                foreach (CMember member in Output.Members)
                {
                    if (member.SourceDataset.CompareTo(dataset.Name) == 0)
                    {
                        // Output member names embed the dataset name, so they are rebuilt; for
                        // example, "GetOrder.total" becomes "FetchOrder.total" when GetOrder is
                        // renamed to FetchOrder, or gets a suffix on collision.
                        string outputMemberName = SuggestMemberName(model, Output, member, null, newName);
                        model.FireEvent(new CRenameMemberEvent(member, outputMemberName, null, newName));
                        member.SourceDataset = newName;
                        member.Name = outputMemberName;
                    }
                }
            }
        }

        /// <summary>
        /// Redirects call members, flow controls and Output members that read inputMember to
        /// newMemberName. It matches on inputMember.Name, so the caller must rename the input
        /// member only after this returns.
        /// </summary>
        protected void RenameInputMemberReferences(CModel model, CMember inputMember, string newMemberName)
        {
            // update all call member source information
            foreach (CCall call in Calls)
            {
                foreach (CMember member in call.Dataset.Members)
                {
                    if (member.SourceDataset.CompareTo(Input.Name) == 0 && member.SourceMember.CompareTo(inputMember.Name) == 0)
                    {
                        member.SourceMember = newMemberName;
                    }
                }
                if (call.FlowControl.Type != EFlowControl.None && call.FlowControl.SourceDataset.CompareTo(Input.Name) == 0 && call.FlowControl.SourceMember.CompareTo(inputMember.Name) == 0)
                {
                    call.FlowControl.SourceMember = newMemberName;
                }
            }
            // update output member source information
            foreach (CMember member in Output.Members)
            {
                if (member.SourceDataset.CompareTo(Input.Name) == 0 && member.SourceMember.CompareTo(inputMember.Name) == 0)
                {
                    string name = SuggestMemberName(model, Output, member, newMemberName, null);
                    model.FireEvent(new CRenameMemberEvent(member, name, newMemberName, null));
                    member.SourceMember = newMemberName;
                    member.Name = name;
                }
            }
        }

        /// <summary>
        /// Returns the call's index, or Calls.Count when beforeCall is null or not in the list;
        /// AddCall uses that count to append, and FoundSource treats it as "search every call".
        /// </summary>
        protected int FindDatasetIndex(CCall beforeCall)
        {
            if (beforeCall != null)
            {
                for(int i = 0; i < Calls.Count; i++)
                {
                    if (Calls[i] == beforeCall)
                    {
                        return i;
                    }
                }
            }
            return Calls.Count;
        }

        /// <summary>
        /// Decides whether a value of the source type may feed the target. Each side's effective
        /// type is the attribute's data type if it has one, else dtID when an entity is given, else
        /// the given data type, else dtUnknown.
        /// </summary>
        protected bool AllowedConnection(CEntity srcEntity, CAttribute srcAttribute, EDataType? srcDataType, CEntity dstEntity, CAttribute dstAttribute, EDataType? dstDataType)
        {
            EDataType src = srcAttribute != null && srcAttribute.DataType.HasValue ? srcAttribute.DataType.Value : srcEntity != null ? EDataType.dtID : (srcDataType.HasValue ? srcDataType.Value : EDataType.dtUnknown);
            EDataType dst = dstAttribute != null && dstAttribute.DataType.HasValue ? dstAttribute.DataType.Value : dstEntity != null ? EDataType.dtID : (dstDataType.HasValue ? dstDataType.Value : EDataType.dtUnknown);
            // The same entity, the same attribute and the same effective type always connect,
            // including when both entities and attributes are null.
            if (srcEntity == dstEntity && srcAttribute == dstAttribute && src == dst)
            {
                // Certain match
                return true;
            }

            // Target without an entity: equal types or two integer types connect; any other pair
            // only connects when both are textual.
            if (dstEntity == null)
            {
                if (src != dst && !(CDataType.IsIntNumber(src) && CDataType.IsIntNumber(dst)))
                {
                    return CDataType.IsTextual(src) && CDataType.IsTextual(dst);
                }
                return true;
            }
            else if (srcEntity == null)
            {
                // Source without an entity but target with one: equal types or two integer types
                // connect, and otherwise only dtString into dtText.
                if (src != dst && !(CDataType.IsIntNumber(src) && CDataType.IsIntNumber(dst)))
                {
                    return dst == EDataType.dtText && src == EDataType.dtString;
                }
                return true;
            }
            else
            {
                // Both sides have entities, so the rule depends on the target type; target types
                // not listed here fall through and are refused.
                switch (dst)
                {
                    case EDataType.dtDateTime:
                    case EDataType.dtBool:
                    case EDataType.dtBlob:
                        return dst == src;
                    case EDataType.dtDecimal:
                        // A decimal target accepts any integer type, or a decimal whose size fits
                        // the target's size, as judged by Fits.
                        return CDataType.IsIntNumber(src) ||
                            (src == EDataType.dtDecimal && dstAttribute.Size.Fits(srcAttribute.Size));
                    case EDataType.dtFloat:
                        return CDataType.IsNumeric(src);
                    case EDataType.dtInt:
                        return CDataType.IsIntNumber(src);
                    case EDataType.dtID:
                        // An ID target accepts an ID of the same entity or a plain dtInt.
                        return (src == EDataType.dtID && srcEntity == dstEntity) || src == EDataType.dtInt;
                    case EDataType.dtString:
                        // A string target needs a string source with both sizes known and the
                        // source no longer than the target: size 20 into size 50 connects, size 50
                        // into size 20 does not.
                        return src == EDataType.dtString && srcAttribute.DataSize.HasValue && dstAttribute.DataSize.HasValue && srcAttribute.DataSize.Value <= dstAttribute.DataSize.Value;
                    case EDataType.dtText:
                        return CDataType.IsTextual(src);
                }
            }
            return false;
        }

        /// <summary>
        /// Searches calls before beforeIndex for a return matching the argument's source entity and
        /// attribute, or its source relation, and links to the first match found. Returns false at
        /// once when the argument has neither entity nor relation, leaving the caller to create an
        /// Input member.
        /// </summary>
        protected bool FoundSource(CModel model, int beforeIndex, CCall call, CMember member, CMethod callMethod, CArgument arg)
        {
            CEntity entity = arg.SourceEntity(model, callMethod);
            CAttribute attribute = arg.SourceAttribute(model, callMethod);
            CRelation relation = arg.SourceRelation(model, callMethod);
            if (entity != null || relation != null)
            {
                // look for appropriate source before current call
                for (int i = beforeIndex - 1; i >= 0; i--)
                {
                    CInterface methodInterface = FindInterface(model, Calls[i].InterfaceName);
                    if (methodInterface != null)
                    {
                        CMethod method = methodInterface.Methods.Find(new CModelFinder(Calls[i].MethodName).FindMethod);
                        if (method != null)
                        {
                            foreach (CReturn ret in Calls[i].ReturnSet(method))
                            {
                                if ((entity != null && ret.SourceEntity(model, method) == entity
                                    && ret.SourceAttribute(model, method) == attribute) ||
                                    (relation != null && ret.SourceRelation(model, method) == relation))
                                {
                                    // With a member given (relinking), that member is updated in
                                    // place; with null, a new member is created and appended to
                                    // the call's dataset.
                                    CMember mbr = member != null ? member : new CMember();
                                    mbr.SourceDataset = Calls[i].Dataset.Name;
                                    mbr.SourceMember = ret.Name;
                                    mbr.Name = arg.Name;
                                    if (member == null)
                                    {
                                        call.Dataset.Members.Add(mbr);
                                    }
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        protected bool FoundSource(CModel model, int beforeIndex, CCall call, CMethod callMethod, CArgument arg)
        {
            // Always passes a null member, so a successful match adds a new member to call's
            // dataset.
            return FoundSource(model, beforeIndex, call, null, callMethod, arg);
        }

        protected string SuggestMemberName(CModel model, CDataset dataset, CMember member)
        {
            return SuggestMemberName(model, dataset, member, null, null);
        }

        /// <summary>
        /// Builds "SourceDataset.SourceMember", optionally with a new dataset or member name
        /// substituted, and appends 1, 2, ... until no other member of dataset has the name.
        /// Example: with "GetOrder.id" and "GetOrder.id1" taken by other members the result is
        /// "GetOrder.id2". The member's own current name counts as free, so renaming it to an
        /// unchanged base keeps its name.
        /// </summary>
        protected string SuggestMemberName(CModel model, CDataset dataset, CMember member, string newSourceMember, string newSourceDataset)
        {
            string baseName = (newSourceDataset != null ? newSourceDataset : member.SourceDataset) + "." + (newSourceMember != null ? newSourceMember : member.SourceMember);
            int iPos = 0;
            string memberName = baseName;
            CMember mfind = FindMember(dataset, memberName);
            while (mfind != null && mfind != member)
            {
                iPos++;
                memberName = baseName + iPos.ToString();
                mfind = FindMember(dataset, memberName);
            }
            return memberName;
        }

        /// <summary>
        /// Returns the first member whose name compares equal with culture-sensitive CompareTo, or
        /// null.
        /// </summary>
        protected CMember FindMember(CDataset dataset, string name)
        {
            foreach (CMember member in dataset.Members)
            {
                if (member.Name.CompareTo(name) == 0)
                {
                    return member;
                }
            }
            return null;
        }

        /// <summary>
        /// Finds the method and parameter behind a dataset member name. For an empty dataset name
        /// or "In", it looks at the composing method's argument matched by attribute; otherwise it
        /// looks up the call owning the dataset and searches its ReturnSet. If the composing method
        /// cannot be found, the call search runs as well.
        /// </summary>
        public bool FindMemberSource(CModel model, string datasetName, string outputMember, ref CMethod sourceMethod, ref CParameter sourceParameter)
        {
            if (string.IsNullOrEmpty(datasetName) || datasetName.CompareTo("In") == 0)
            {
                sourceMethod = FindMethod(model, null, null);
                if (sourceMethod != null)
                {
                    sourceParameter = sourceMethod.Arguments.Find(new CModelFinder(outputMember).FindArgumentByAttribute);
                    return (sourceParameter != null);
                }
            }
            foreach (CCall call in Calls)
            {
                if (call.Dataset.Name.CompareTo(datasetName) == 0)
                {
                    sourceMethod = FindMethod(model, GetInterface(model, call), call.MethodName);
                    if (sourceMethod != null)
                    {
                        sourceParameter = call.ReturnSet(sourceMethod).Find(new CModelFinder(outputMember).FindReturn);
                        return (sourceParameter != null);
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Maps a composed method parameter to its member: arguments to the Input member and
        /// returns to the Output member named by AttributeName; null AttributeName or another
        /// runtime type gives null.
        /// </summary>
        public CMember FindIOMember(CParameter parameter)
        {
            if (parameter.AttributeName != null)
            {
                if (parameter.GetType() == typeof(CArgument))
                {
                    foreach (CMember member in Input.Members)
                    {
                        if (member.Name.CompareTo(parameter.AttributeName) == 0)
                        {
                            return member;
                        }
                    }
                }
                else if (parameter.GetType() == typeof(CReturn))
                {
                    foreach (CMember member in Output.Members)
                    {
                        if (member.Name.CompareTo(parameter.AttributeName) == 0)
                        {
                            return member;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns methodName, or methodName followed by 1, 2, ... until no dataset returned by
        /// FindDataset has that name; for example, "GetOrder" in use gives "GetOrder1".
        /// </summary>
        protected string SuggestDatasetName(string interfaceName, string methodName)
        {
            string datasetName = methodName;
            int iPos = 0;
            while (FindDataset(datasetName) != null)
            {
                iPos++;
                datasetName = methodName + iPos.ToString();
            }
            return datasetName;
        }
        #endregion

        #region Find
        /// <summary>
        /// Checks Input, then Output, then each call dataset, so a call dataset sharing the Input
        /// or Output name is never returned by name. Input and Output must both be set.
        /// </summary>
        protected CDataset FindDataset(string name)
        {
            if (Input.Name.CompareTo(name) == 0)
            {
                return Input;
            }
            if (Output.Name.CompareTo(name) == 0)
            {
                return Output;
            }
            foreach (CCall call in Calls)
            {
                if (call.Dataset.Name.CompareTo(name) == 0)
                {
                    return call.Dataset;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first call in list order whose resolved interface has the given name and,
        /// unless methodName is null, whose method name matches.
        /// </summary>
        protected CCall FindFirstCall(CModel model, string interfaceName, string methodName)
        {
            foreach (CCall call in Calls)
            {
                if (FindInterface(model, call.InterfaceName).Name.CompareTo(interfaceName) == 0)
                {
                    if (methodName == null || call.MethodName.CompareTo(methodName) == 0)
                    {
                        return call;
                    }
                }
            }
            return null;
        }

        protected CCall FindCallByDataset(string name)
        {
            foreach (CCall call in Calls)
            {
                if (call.Dataset.Name.CompareTo(name) == 0)
                {
                    return call;
                }
            }
            return null;
        }

        /// <summary>
        /// Members reading from Input or Output by name give null here, since only call datasets
        /// are searched.
        /// </summary>
        public CCall FindSourceCall(CMember member)
        {
            foreach (CCall call in Calls)
            {
                if (call.Dataset.Name.CompareTo(member.SourceDataset) == 0)
                {
                    return call;
                }
            }
            return null;
        }

        /// <summary>
        /// Goes through the Input member (for an argument) or Output member (for a return) named by
        /// AttributeName and returns the call that member reads from.
        /// </summary>
        public CCall FindSourceCall(CParameter parameter)
        {
            if (parameter.GetType() == typeof(CArgument))
            {
                foreach (CMember member in Input.Members)
                {
                    if (member.Name.CompareTo(parameter.AttributeName) == 0)
                    {
                        return FindSourceCall(member);
                    }
                }
            }
            else if (parameter.GetType() == typeof(CReturn))
            {
                foreach (CMember member in Output.Members)
                {
                    if (member.Name.CompareTo(parameter.AttributeName) == 0)
                    {
                        return FindSourceCall(member);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Finds the published method that owns the parameter by reference equality over every
        /// interface's arguments and ReturnSet. A CCall.CCallReturn that belongs to no published
        /// method yields its own Method, and any other unmatched parameter raises CModelException.
        /// </summary>
        public CMethod FindMethodOfAParameter(CModel model, CParameter parameter)
        {
            foreach (CInterface interf in model.Publish.Interfaces)
            {
                foreach (CMethod method in interf.Methods)
                {
                    foreach (CArgument argument in method.Arguments)
                    {
                        if (argument == parameter)
                        {
                            return method;
                        }
                    }
                    foreach (CReturn returnee in method.ReturnSet)
                    {
                        if (returnee == parameter)
                        {
                            return method;
                        }
                    }
                }
            }
            if (parameter is CCall.CCallReturn) // virtual result of PostProcessed call
            {
                return ((CCall.CCallReturn)parameter).Method;
            }
            throw new CModelException(GetType().Name + ": parameter not found in model.");
        }

        public CInterface GetInterface(CModel model, CCall call)
        {
            return FindInterface(model, call.InterfaceName);
        }

        /// <summary>
        /// A null name resolves to the interface holding the CComposedMethod whose Composition is
        /// this exact instance, or null if none does; any other name is looked up among the
        /// published interfaces.
        /// </summary>
        protected CInterface FindInterface(CModel model, string interfaceName)
        {
            if (interfaceName == null)
            {
                foreach (CInterface interf in model.Publish.Interfaces)
                {
                    foreach (CMethod method in interf.Methods)
                    {
                        if (method.GetType() == typeof(CComposedMethod) && ((CComposedMethod)method).Composition == this)
                        {
                            return interf;
                        }
                    }
                }
                return null;
            }
            return model.Publish.Interfaces.Find(new CModelFinder(interfaceName).FindInterface);
        }

        /// <summary>
        /// A null interf falls back to the owning interface, and a null methodName returns the
        /// composed method that owns this composition rather than searching by name.
        /// </summary>
        public CMethod FindMethod(CModel model, CInterface interf, string methodName)
        {
            CInterface localInterf = interf != null ? interf : FindInterface(model, null);
            if (localInterf != null)
            {
                if (methodName == null)
                {
                    foreach (CMethod method in localInterf.Methods)
                    {
                        if (method.GetType() == typeof(CComposedMethod) && ((CComposedMethod)method).Composition == this)
                        {
                            return method;
                        }
                    }
                    return null;
                }
                return localInterf.Methods.Find(new CModelFinder(methodName).FindMethod);
            }
            return null;
        }

        /// <summary>
        /// Finds the call feeding member and the parameter it reads: an argument of that call when
        /// dataset is Input (Input members point at call arguments), otherwise a return from the
        /// call's ReturnSet. If the parameter is missing, the search moves on to later calls with
        /// the same dataset name.
        /// </summary>
        public bool FindSource(CModel model, CDataset dataset, CMember member, ref CMethod method, ref CParameter parameter)
        {
            foreach(CCall call in Calls)
            {
                if (call.Dataset.Name.CompareTo(member.SourceDataset) == 0)
                {
                    CInterface firstInterf = GetInterface(model, call);
                    if (firstInterf != null)
                    {
                        method = firstInterf.Methods.Find(new CModelFinder(call.MethodName).FindMethod);
                        if (method != null)
                        {
                            if (dataset == Input)
                            {
                                parameter = method.Arguments.Find(new CModelFinder(member.SourceMember).FindArgument);
                            }
                            else
                            {
                                parameter = call.ReturnSet(method).Find(new CModelFinder(member.SourceMember).FindReturn);
                            }
                            if (parameter != null)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Unlike FindSource, this returns as soon as the first call with the member's source
        /// dataset resolves to a method, even if the argument lookup there gives null.
        /// </summary>
        public CArgument FindSourceArgument(CModel model, CMember member)
        {
            foreach (CCall call in Calls)
            {
                if (call.Dataset.Name.CompareTo(member.SourceDataset) == 0)
                {
                    CInterface interf = GetInterface(model, call);
                    if (interf != null)
                    {
                        CMethod method = interf.Methods.Find(new CModelFinder(call.MethodName).FindMethod);
                        if (method != null)
                        {
                            CArgument argument = method.Arguments.Find(new CModelFinder(member.SourceMember).FindArgument);
                            return argument;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns from the first call whose dataset matches and whose method resolves, using the
        /// call's ReturnSet so post-processed results are found too.
        /// </summary>
        public CReturn FindSourceReturn(CModel model, CMember member)
        {
            foreach (CCall call in Calls)
            {
                if (call.Dataset.Name.CompareTo(member.SourceDataset) == 0)
                {
                    CInterface interf = GetInterface(model, call);
                    if (interf != null)
                    {
                        CMethod method = interf.Methods.Find(new CModelFinder(call.MethodName).FindMethod);
                        if (method != null)
                        {
                            CReturn returnee = call.ReturnSet(method).Find(new CModelFinder(member.SourceMember).FindReturn);
                            return returnee;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Same lookup as FindIOMember without its null check; a null AttributeName matches nothing
        /// because any string compares greater than null.
        /// </summary>
        public CMember FindMember(CModel model, CParameter parameter)
        {
            if (parameter.GetType() == typeof(CArgument))
            {
                foreach (CMember member in Input.Members)
                {
                    if (member.Name.CompareTo(parameter.AttributeName) == 0)
                    {
                        return member;
                    }
                }
            }
            else if (parameter.GetType() == typeof(CReturn))
            {
                foreach (CMember member in Output.Members)
                {
                    if (member.Name.CompareTo(parameter.AttributeName) == 0)
                    {
                        return member;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// True when the call feeding member returns an array, or when any member of that call's
        /// dataset is itself fed, directly or through further calls, from one that does. Example: A
        /// returns an array, B reads from A, and an Output member reads from B, so the Output
        /// member reports true. Recursion stops at members whose source is not a call dataset.
        /// </summary>
        public bool ReturnsArray(CModel model, CMember member)
        {
            if (member != null)
            {
                CCall call = FindSourceCall(member);
                if (call != null)
                {
                    CInterface interf = GetInterface(model, call);
                    if (interf != null)
                    {
                        CMethod method = interf.Methods.Find(new CModelFinder(call.MethodName).FindMethod);
                        if (method != null)
                        {
                            if (call.ReturnsArray(model, method))
                            {
                                return true;
                            }
                            else if (call.Dataset != Input)
                            {
                                foreach (CMember m in call.Dataset.Members)
                                {
                                    if (ReturnsArray(model, m))
                                    {
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// True when any called method, resolved through its interface, depends on the given
        /// interface and method according to CMethod.DependsOn.
        /// </summary>
        public bool DependsOn(CModel model, string interfaceName, string methodName)
        {
            foreach(CCall call in Calls)
            {
                CInterface interf = GetInterface(model, call);
                if (interf != null)
                {
                    CMethod method = interf.Methods.Find(new CModelFinder(call.MethodName).FindMethod);
                    if (method != null && method.DependsOn(model, interfaceName, methodName))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        #endregion

        #region Dirty
        /// <summary>
        /// Dirty when any call, Input or Output reports dirty, or when the call count differs from
        /// the one recorded at the last load, save or explicit reset.
        /// </summary>
        public override bool IsDirty()
        {
            foreach (CCall call in Calls)
            {
                if (call.IsDirty())
                {
                    return true;
                }
            }
            if (Input.IsDirty() || Output.IsDirty())
            {
                return true;
            }
            return DirtyContainer(null);
        }

        /// <summary>
        /// With a value, records Calls.Count as the new baseline and sets Dirty to that value. With
        /// null, it only ever sets Dirty to true, when the count has changed, and otherwise leaves
        /// the current flag as it is.
        /// </summary>
        private bool DirtyContainer(bool? dirty)
        {
            // Use this function to spot modification
            if (dirty.HasValue)
            {
                _nCalls = Calls.Count;
                Dirty = dirty.HasValue ? dirty.Value : false;
            }
            else if (_nCalls != Calls.Count)
            {
                Dirty = true;
            }
            return Dirty;
        }

        /// <summary>
        /// Finds the method in any published interface that is a CComposedMethod holding this
        /// composition, and caches it in m_parent. While no owner is found, m_parent stays null and
        /// the search is repeated on the next call.
        /// </summary>
        public override CModelElement GetParent(CModel model)
        {
            if (m_parent == null)
            {
                foreach (CInterface interf in model.Publish.Interfaces)
                {
                    m_parent = interf.Methods.Find(delegate(CMethod m) { return m is CComposedMethod && (m as CComposedMethod).Composition == this; });
                    if (m_parent != null)
                    {
                        return m_parent;
                    }
                }
            }
            return m_parent;
        }
        #endregion

        #region Cast
        /// <summary>
        /// Fills target with copies of Input, Output and every call made through their CopyTo
        /// methods, and copies the call-count baseline so the copy's IsDirty behaves like the
        /// original's. Calls are appended to the target's existing list, so a new CComposition
        /// gives an exact copy. Dirty is cleared last because the Input and Output setters set it.
        /// </summary>
        public CComposition CopyTo(CComposition target)
        {
            target._nCalls = _nCalls;

            target.Output = Output.CopyTo(new CDataset());
            target.Input = Input.CopyTo(new CDataset());
            foreach (CCall call in Calls)
            {
                target.Calls.Add(call.CopyTo(new CCall()));
            }
            target.Dirty = false;
            return target;
        }
        #endregion
    }
}
