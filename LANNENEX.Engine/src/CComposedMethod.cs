using System;
using System.Collections.Generic;
using System.Xml;

namespace LANNENEX.Engine
{
    /// <summary>
    /// A method made of calls to other methods: its composition holds the input dataset, the
    /// calls and the output dataset. RunAsTransaction runs all calls in one database transaction.
    /// </summary>
    public class CComposedMethod : CMethod
    {
        /// <summary>
        /// Required once loaded: FromXML throws without it, and the other overrides use it without
        /// a null check.
        /// </summary>
        private CComposition m_composition;
        private bool m_runAsTransaction;

        public CComposition Composition
        {
            get { return m_composition; }
            set { m_composition = value; Dirty = true; }
        }

        public bool RunAsTransaction
        {
            get { return m_runAsTransaction; }
            set { m_runAsTransaction = value; Dirty = true; }
        }

        public override void FromXML(CXmlReader reader, XmlNode node)
        {
            // Only an element named exactly lannenex:composedMethod is accepted; anything else
            // throws before any child is read.
            if (node.Name.CompareTo("lannenex:composedMethod") != 0 || node.NodeType != XmlNodeType.Element)
            {
                throw new CModelException(GetType().Name + ": node of wrong type: " + node.NodeType.ToString() + " " + node.Name);
            }

            foreach (XmlNode child in node.ChildNodes)
            {
                // Text, comment and other non-element children are skipped.
                if (child.NodeType == XmlNodeType.Element)
                {
                    switch (child.Name)
                    {
                        case "lannenex:runAsTransaction":
                            RunAsTransaction = BoolInnerText(child);
                            break;
                        case "lannenex:returnSet":
                            ReturnSetFromXML(reader, child);
                            break;
                        case "lannenex:argumentList":
                            ArgumentListFromXML(reader, child);
                            break;
                        case "lannenex:composition":
                            // A second composition element throws rather than replacing the first.
                            if (Composition != null)
                            {
                                throw new CModelException(GetType().Name + ": multiple occurances of " + child.Name + " in " + node.Name + "!");
                            }
                            CComposition composition = new CComposition();
                            composition.FromXML(reader, child);
                            Composition = composition;
                            break;
                        default:
                            // Unknown children are passed to reader.Raise instead of throwing
                            // here.
                            reader.Raise(GetType().Name + ": unknown element " + child.Name + " in " + node.Name + "!");
                            break;
                    }
                }
            }
            // Checked after the loop, so the composition may appear anywhere among the children.
            if (Composition == null)
            {
                throw new CModelException(GetType().Name + ": element lannenex:composition missing");
            }
            DirtyContainer(false);
        }

        public override void ToXML(CXmlWriter writer)
        {
            writer.WriteStartElement("lannenex:composedMethod");
            // The element is written only when true. FromXML leaves the field at false when the
            // element is absent, so the value survives a round trip.
            if (RunAsTransaction)
            {
                writer.WriteElementString("lannenex:runAsTransaction", RunAsTransaction.ToString());
            }
            ParameterListsToXML(writer);
            Composition.ToXML(writer);
            writer.WriteEndElement();
            DirtyContainer(false);
        }

        public override void ToDocument(CHtmlWriter writer)
        {
            // The composition names the owning method's arguments through the writer's parent.
            CModelElement parentBackup = writer.Parent;
            writer.Parent = this;
            writer.WriteLine("<div class=\"composed\">");
            writer.WriteLine("<div class=\"composedDescription\">This method runs a sequence of calls"
                + (RunAsTransaction ? " in a transaction" : "") + ".</div>");
            Composition.ToDocument(writer);
            base.ToDocument(writer);
            writer.WriteLine("</div>");
            // Restores the caller's parent, so output after this method continues under its own
            // owner.
            writer.Parent = parentBackup;
        }

        public override void SendEvent(CModelEvent modelEvent)
        {
            base.SendEvent(modelEvent);
            Composition.OnEvent(modelEvent);
        }

        /// <summary>
        /// A composed method returns an array when one of its output members comes from an
        /// array-returning call.
        /// </summary>
        public override bool ReturnsArray(CModel model)
        {
            // Example: output members A and B, where only B comes from an array-returning call,
            // gives true. An output with no members gives false.
            return Composition.Output.Members.Exists(delegate(CMember m) { return Composition.ReturnsArray(model, m); });
        }

        /// <summary>
        /// True when one of the calls returns an array, so that the calls after it run for each
        /// of its results.
        /// </summary>
        public bool ContainsArrayCall(CModel model)
        {
            foreach (CCall call in Composition.Calls)
            {
                // A call whose method cannot be found is skipped, not counted as an array call.
                CMethod method = Composition.FindMethod(model, Composition.GetInterface(model, call), call.MethodName);
                if (method != null && call.ReturnsArray(model, method))
                {
                    return true;
                }
            }
            return false;
        }

        public override bool DependsOn(CModel model, string interfaceName, string methodName)
        {
            return base.DependsOn(model, interfaceName, methodName) || Composition.DependsOn(model, interfaceName, methodName);
        }

        public override bool IsDirty()
        {
            // The composition is checked first; when it is dirty, base.IsDirty is not called.
            return Composition.IsDirty() || base.IsDirty();
        }

        public CComposedMethod CopyTo(CComposedMethod target)
        {
            base.CopyTo(target);
            target.Composition = Composition.CopyTo(new CComposition());
            target.RunAsTransaction = RunAsTransaction;
            // Reset last, because the two setters above mark the target dirty.
            target.Dirty = false;
            return target;
        }
    }
}
