/*
 * Models one call statement inside a composed method: the interface and method it targets, the
 * dataset of arguments it passes, a flow-control condition and an optional post-processing of the
 * results. Every property setter marks the call dirty, and FromXML, ToXML and CopyTo clear the
 * flag when they finish. IsDirty also reports changes in the owned dataset and flow control. The
 * call reorders its dataset when the target method's arguments are resorted, finds its owning
 * composition on demand, and reshapes the method's return information according to the
 * post-process setting.
 */
using System.Xml;
using System.Collections.Generic;

namespace LANNENEX.Engine
{
    /// <summary>
    /// A call statement in a composed method. Any number of calls are allowed in a composed method.
    /// </summary>
    public class CCall : CModelElement
    {
        /// <summary>
        /// Each call must set the name of the interface of the method being called, or it must start the call with a this pointer!
        /// </summary>
        public string InterfaceName { get { return m_interfaceName; } set { m_interfaceName = value; Dirty = true; } }
        /// <summary>
        /// The required name of the method to call.
        /// </summary>
        public string MethodName { get { return m_methodName; } set { m_methodName = value; Dirty = true; } }
        /// <summary>
        /// Each call must have a dataset containing all or a subset of the arguments of the method method in the correct order.
        /// </summary>
        public CDataset Dataset { get { return m_dataset; } set { m_dataset = value; Dirty = true; } }
        /// <summary>
        /// Call flow control determines if a call is to be made when control passes or not.
        /// </summary>
        public CFlowControl FlowControl { get { return m_flowControl; } set { m_flowControl = value; Dirty = true; } }
        /// <summary>
        /// Some post processing actions take place on the call's results
        /// </summary>
        public ECallPostProcess PostProcess { get { return m_postProcess; } set { m_postProcess = value; Dirty = true; } }

        /// <summary>
        /// Null means no interface was given. FromXML uses null to detect a repeated interfaceName
        /// element, and ToXML leaves the element out in that case.
        /// </summary>
        private string m_interfaceName;
        private string m_methodName = string.Empty;
        /// <summary>
        /// The dataset and flow control are created here so FromXML can fill them in place. Their
        /// empty name and None type, like the empty method name, serve as "not yet read" markers
        /// for the duplicate checks.
        /// </summary>
        private CDataset m_dataset = new CDataset();
        private CFlowControl m_flowControl = new CFlowControl();
        private ECallPostProcess m_postProcess = ECallPostProcess.NONE;

        /// <summary>
        /// Only acts when the value actually differs. The event is fired before the assignment, so
        /// handlers that read PostProcess still see the previous setting.
        /// </summary>
        public void SetPostProcess(CModel model, ECallPostProcess postProcess)
        {
            if (PostProcess != postProcess)
            {
                model.FireEvent(new CChangedCallPostProcess(this, postProcess));
                PostProcess = postProcess;
            }
        }

        /// <summary>
        /// Fills this instance from the child elements of a lannenex:call element. The duplicate
        /// checks rely on the fields still holding their initial values, so this is meant for a
        /// freshly constructed call. Unknown children are reported through reader.Raise rather than
        /// thrown.
        /// </summary>
        public override void FromXML(CXmlReader reader, XmlNode node)
        {
            if (node.Name.CompareTo("lannenex:call") != 0 || node.NodeType != XmlNodeType.Element)
            {
                throw new CModelException(GetType().Name + ": node of wrong type: " + node.NodeType + " " + node.Name);
            }

            foreach (XmlNode subNode in node.ChildNodes)
            {
                if (subNode.NodeType == XmlNodeType.Element)
                {
                    switch (subNode.Name)
                    {
                        case "lannenex:interfaceName":
                            if (InterfaceName != null)
                            {
                                throw new CModelException(GetType().Name + ": multiple occurances of " + subNode.Name + " in " + node.Name + "!");
                            }
                            InterfaceName = subNode.InnerText;
                            break;

                        case "lannenex:methodName":
                            if (MethodName != string.Empty)
                            {
                                throw new CModelException(GetType().Name + ": multiple occurances of " + subNode.Name + " in " + node.Name + "!");
                            }
                            MethodName = subNode.InnerText;
                            break;

                        case "lannenex:dataset":
                            if (Dataset.Name != string.Empty)
                            {
                                throw new CModelException(GetType().Name + ": multiple occurances of " + subNode.Name + " in " + node.Name + "!");
                            }
                            Dataset.FromXML(reader, subNode);
                            break;
						
						case "lannenex:flowControl":
							if (FlowControl.Type != EFlowControl.None)
							{
								throw new CModelException(GetType().Name + ": multiple occurances of " + subNode.Name + " in " + node.Name + "!");
							}
							FlowControl.FromXML(reader, subNode);
							break;

                        case "lannenex:forceScalar":
                            // A true forceScalar maps to MUST_BE_ONE, and false leaves any value
                            // already read unchanged. When both forceScalar and callPostProcess
                            // appear, the later one decides, except that a false forceScalar never
                            // overrides.
                            m_postProcess = BoolInnerText(subNode) ? ECallPostProcess.MUST_BE_ONE : m_postProcess;
                            break;

                        case "lannenex:callPostProcess":
                            try
                            {
                                // The text must match an enum name exactly. An unrecognised value
                                // falls back to NONE instead of failing the load.
                                m_postProcess = (ECallPostProcess)System.Enum.Parse(typeof(ECallPostProcess), subNode.InnerText);
                            }
                            catch (System.Exception)
                            {
                                m_postProcess = ECallPostProcess.NONE;
                            }
                            break;

                        default:
                            reader.Raise(GetType().Name + ": unknown element " + subNode.Name + " in " + node.Name + "!");
                            break;
                    }
                }
            }
            // The setters above marked the call dirty, so the flag is cleared to leave a freshly
            // loaded call unchanged.
            Dirty = false;
        }

        /// <summary>
        /// Writes interfaceName only when it is set and always writes methodName, followed by the
        /// dataset and flow control. callPostProcess is written only when it is not NONE.
        /// forceScalar is never written, because post-processing is always stored as
        /// callPostProcess.
        /// </summary>
        public override void ToXML(CXmlWriter writer)
        {
            writer.WriteStartElement("lannenex:call");

            if (InterfaceName != null)
            {
                writer.WriteElementString("lannenex:interfaceName", InterfaceName);
            }

            writer.WriteElementString("lannenex:methodName", MethodName);

            Dataset.ToXML(writer);
            FlowControl.ToXML(writer);

            if (PostProcess != ECallPostProcess.NONE)
            {
                writer.WriteElementString("lannenex:callPostProcess", PostProcess.ToString());
            }    

            writer.WriteEndElement();

            Dirty = false;
        }

        /// <summary>
        /// Acts only when the resorted method has this call's method name and belongs to an
        /// interface with this call's interface name. It then rebuilds the dataset members in the
        /// method's argument order, matching by argument name, and drops members that match no
        /// argument. Example: arguments (a, b, c) with members (c, x, a) give members (a, c).
        /// </summary>
        protected override void OnResortedArgumentListEvent(CModelEvent modelEvent)
        {
            CMethod method = modelEvent.Element as CMethod;
            if (method != null && method.Name.CompareTo(MethodName) == 0)
            {
                CInterface inter = modelEvent.Model.Publish.Interfaces.Find(new CModelFinderByRef(method).FindInterfaceByMethod);
                if (inter != null && inter.Name.CompareTo(InterfaceName) == 0)
                {
                    List<CMember> members = new List<CMember>();
                    foreach (CArgument arg in method.Arguments)
                    {
                        CMember member = Dataset.Members.Find(new CModelFinder(arg.Name).FindMember);
                        if (member != null)
                        {
                            members.Add(member);
                        }
                    }

                    Dataset.Members = members;
                }
            }
        }

        public override void ToDocument(CHtmlWriter writer)
        {
            base.ToDocument(writer);
        }

        public override bool IsDirty()
        {
            return base.IsDirty() || Dataset.IsDirty() || FlowControl.IsDirty();
        }

        /// <summary>
        /// Get a reference to the composition that holds this object
        /// </summary>
        /// <param name="model">Reference to the enclosing model</param>
        /// <returns>Parent composition</returns>
        public override CModelElement GetParent(CModel model)
        {
            // The result is cached in m_parent. If no composition holds this call by reference,
            // null is returned and the search runs again on the next call.
            if (m_parent == null)
            {
                // Iterate all compositions to find this call
                foreach (CInterface inter in model.Publish.Interfaces)
                {
                    // Only composed methods have compositions, so other methods are filtered out
                    // before their call lists are searched by reference.
                    List<CMethod> methods = inter.Methods.FindAll(delegate(CMethod m) { return m is CComposedMethod; });
                    foreach (CComposedMethod composedMehod in methods)
                    {
                        CCall call = composedMehod.Composition.Calls.Find(delegate(CCall c) { return c == this; });
                        if (call != null)
                        {
                            m_parent = composedMehod.Composition;
                            return m_parent;
                        }
                    }
                }
            }

            return m_parent;
        }

        /// <summary>
        /// Any post-processing makes the call yield a non-array result. Only NONE defers to the
        /// method.
        /// </summary>
        public bool ReturnsArray(CModel model, CMethod method)
        {
            return PostProcess == ECallPostProcess.NONE ? method.ReturnsArray(model) : false;
        }

        /// <summary>
        /// HAS_RESULTS replaces the method's return set with a single required boolean named
        /// hasResults. Every other setting returns the method's own set.
        /// </summary>
        public List<CReturn> ReturnSet(CMethod method)
        {
            if (PostProcess == ECallPostProcess.HAS_RESULTS)
            {
                return
                    new List<CReturn> { 
                        new CCallReturn(method) { Name = "hasResults", DataType = EDataType.dtBool, MustExist = true }
                    };
            }

            return method.ReturnSet;
        }

        /// <summary>
        /// Flow control and dataset are copied into fresh instances, so the target shares neither
        /// with this call. The target's dirty flag is cleared last because each setter sets it.
        /// </summary>
        public CCall CopyTo(CCall target)
        {
            target.FlowControl = FlowControl.CopyTo(new CFlowControl());
            target.InterfaceName = InterfaceName;
            target.MethodName = MethodName;
            target.PostProcess = PostProcess;
            target.Dataset = Dataset.CopyTo(new CDataset());
            target.Dirty = false;

            return target;
        }

        /// <summary>
        /// Return entry built for HAS_RESULTS. It keeps the called method as its parent so that
        /// Method can hand it back.
        /// </summary>
        public class CCallReturn : CReturn
        {
            public CMethod Method { get { return m_parent as CMethod; } }

            public CCallReturn(CMethod method) 
            { 
                m_parent = method;
            }
        }
    }

}
