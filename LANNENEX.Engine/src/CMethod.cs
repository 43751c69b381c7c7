using System;
using System.Collections.Generic;
using System.Xml;

namespace LANNENEX.Engine
{
    /// <summary>
    /// The class <c>CMethod</c> represents a programmatic unit that provides a specific service. It has the characteristic
    /// of being invoked from another program. In this model, a set of methods are qualified in an object management interface.
    /// CMethod is an abstract class that is further refined into more specific components. It also implements the IDataSource
    /// abstraction so that methods can be well integrated with the overall data flow model.
    /// </summary>
    public class CMethod : CModelElement, IDataContext, IDataSource
    {
        /// <summary>
        /// This is a filter used to capture all method return set items to manage insert/remove events.
        /// </summary>
        private int _nReturnSet = 0;
        /// <summary>
        /// This is a filter used to capture all method argument set items to manage insert/remove events.
        /// </summary>
        private int _nArguments = 0;
        /// <summary>
        /// A method name must have a unique value.
        /// </summary>
        private string m_name = string.Empty;
        /// <summary>
        /// This is the set of returns of the method.
        /// </summary>
        private List<CReturn> m_returnSet = new List<CReturn>();
        /// <summary>
        /// This is the set of arguments of the method.
        /// </summary>
        private List<CArgument> m_arguments = new List<CArgument>();

        #region Declarative Text Management (DTM)

        /// <summary>
        /// This method tries to rename an argument or a return by updating the comment of the method.
        /// The mechanism is simply a macro substitution. The trick is to think about @argument or @return
        /// when you re-visit your model to continue working on it. The comment will instead show the
        /// new name which had been set this way. All references to the prior name are replaced by the new one.
        /// The place remains the same.
        /// 
        /// This method will not function in the case of a data item being renamed.
        /// </summary>
        /// <param name="op">The STACK operation (for example, @return --> ETTMStackOperation.Out)</param>
        /// <param name="objectName">The type of object to set (for example, @return)</param>
        /// <param name="memberName">The old name of the object</param>
        /// <param name="newName">The new name to use</param>
        public void TrySetText(ETTMStackOperation op, string objectName, string memberName, string newName)
        {
            CTextTagsInMethod test = new CTextTagsInMethod(this);
            STTMStackItem item = new STTMStackItem(op, objectName, memberName, newName);
            test.TryExecute(item);
        }

        #endregion //Declarative Text Management (DTM)

        #region Overriden virtual methods

        public override string ToString()
        {
            return Name;
        }

        #endregion overriden base class methods

        #region Class's properties

        /// <summary>
        /// This is the name of the method.
        /// </summary>
        [CModelPropertyName("name","string")]
        public string Name
        {
            get { return m_name;  }
            set { m_name = value; Dirty = true; }
        }

        /// <summary>
        /// This is the set of return possibilities. It defines the data to return to the caller. It is a set for
        /// completeness, but only the first item will be used in the interface definition even when more return
        /// items are defined. The reason for defining more than one return element is to prepare the use of
        /// new interface definition standards that use the JSON-RPC specification.
        /// </summary>
        [CModelPropertyName("returnSet","set:returnSet")]
        public List<CReturn> ReturnSet
        {
            get { return m_returnSet;  }
            set { m_returnSet = value; Dirty = true; }
        }

        /// <summary>
        /// This is the set of input arguments to the method.
        /// </summary>
        [CModelPropertyName("argumentList","set:argumentList")]
        public List<CArgument> Arguments
        {
            get { return m_arguments;  }
            set { m_arguments = value; Dirty = true; }
        }

        /// <summary>
        /// This is the text for the XQL query where condition. It may contain @instanceID as its
        /// first argument when the method has been called with it.
        /// </summary>
        private string m_filterBy;
        /// <summary>
        /// This is the text for the XQL query where condition. It may contain @instanceID as its
        /// first argument when the method has been called with it.
        /// </summary>
        [CModelPropertyName("filterBy")]
        public string FilterBy
        {
            get { return m_filterBy;  }
            set { m_filterBy = value; Dirty = true; }
        }

        /// <summary>
        /// This is the text for the XQL query order by phrase.
        /// </summary>
        private string m_orderBy;
        /// <summary>
        /// This is the text for the XQL query order by phrase.
        /// </summary>
        [CModelPropertyName("orderBy")]
        public string OrderBy
        {
            get { return m_orderBy;  }
            set { m_orderBy = value; Dirty = true; }
        }

        /// <summary>
        /// This is the description of the method to be rendered as the first documentation element.
        /// </summary>
        private string m_description;
        /// <summary>
        /// This is the description of the method to be rendered as the first documentation element.
        /// </summary>
        [CModelPropertyName("description")]
        public string Description
        {
            get { return m_description;  }
            set { m_description = value; Dirty = true; }
        }

        /// <summary>
        /// This is the extended query flag. When true, method instance code generators will include the flag
        /// in the access call to the database. Its purpose is to allow the XQL engine to render extended queries
        /// that include the instance, also its relationships, specializations and therefore, attributes.
        /// </summary>
        private bool m_extendedQuery;
        /// <summary>
        /// This is the extended query flag. When true, method instance code generators will include the flag
        /// in the access call to the database. Its purpose is to allow the XQL engine to render extended queries
        /// that include the instance, also its relationships, specializations and therefore, attributes.
        /// </summary>
        [CModelPropertyName("extendedQuery","bool")]
        public bool ExtendedQuery
        {
            get { return m_extendedQuery;  }
            set { m_extendedQuery = value; Dirty = true; }
        }

        /// <summary>
        /// When this flag is set, the method is considered fully implemented. The flag is not supposed to be
        /// used very often. However, there are many occasions when the system can't be fully designed using
        /// the provided methods of the framework. In those circumstances, the developer have full control of
        /// all aspects of the business layer.
        /// </summary>
        private bool m_userManaged;
        /// <summary>
        /// When this flag is set, the method is considered fully implemented. The flag is not supposed to be
        /// used very often. However, there are many occasions when the system can't be fully designed using
        /// the provided methods of the framework. In those circumstances, the developer have full control of
        /// all aspects of the business layer.
        /// </summary>
        [CModelPropertyName("userManaged","bool")]
        public bool UserManaged
        {
            get { return m_userManaged;  }
            set { m_userManaged = value; Dirty = true; }
        }

        /// <summary>
        /// When this flag is set, the method is not published in the object management interface.
        /// </summary>
        private bool m_isPrivate;
        /// <summary>
        /// When this flag is set, the method is not published in the object management interface.
        /// </summary>
        [CModelPropertyName("isPrivate", "bool")]
        public bool IsPrivate
        {
            get { return m_isPrivate; }
            set { m_isPrivate = value; Dirty = true; }
        }

        #endregion //end of class's properties

        #region Virtual and Protected methods
        public virtual string SuggestName(CModel model)
        {
            // An empty name falls back to "Method"; a null name is returned unchanged.
            return (Name == string.Empty)?"Method":Name;
        }

        protected EOperation EOperationInnerText(XmlNode n)
        {
            // Operation text is matched case-insensitively; anything else, including empty text,
            // throws.
            string t = n.InnerText.ToLower();
            if (t.CompareTo("new") == 0)
                return EOperation.opNew;
            if (t.CompareTo("delete") == 0)
                return EOperation.opDelete;
            if (t.CompareTo("get") == 0)
                return EOperation.opGet;
            if (t.CompareTo("set") == 0)
                return EOperation.opSet;
            if (t.CompareTo("upload") == 0)
                return EOperation.opUpload;
            if (t.CompareTo("download") == 0)
                return EOperation.opDownload;
            if (t.CompareTo("list") == 0)
                return EOperation.opList;
            throw new CModelException(this.GetType().Name + ": inner text of element " + n.Name + " isn't a valid operation code!");
        }

        protected string TextEOperation(EOperation op)
        {
            if (op == EOperation.opDelete)
                return "delete";
            if (op == EOperation.opDownload)
                return "download";
            if (op == EOperation.opGet)
                return "get";
            if (op == EOperation.opList)
                return "list";
            if (op == EOperation.opNew)
                return "new";
            if (op == EOperation.opSet)
                return "set";
            if (op == EOperation.opUpload)
                return "upload";
            // Every operation without a text form, such as an unknown code, throws here.
            throw new CModelException(this.GetType().Name + ": operation code undefined!");
        }

        protected void ReturnSetFromXML(CXmlReader reader, XmlNode node)
        {
            if (node.Name.CompareTo("lannenex:returnSet") != 0 || 
                node.NodeType != XmlNodeType.Element)
                throw new CModelException(this.GetType().Name + ": expected lannenex:returnSet, got: "
                    + node.NodeType.ToString() + " " + node.Name);

            // Text, comments and other non-element children are skipped, so whitespace in the XML
            // is harmless.
            foreach (XmlNode n in node.ChildNodes)
            {
                if (n.NodeType == XmlNodeType.Element)
                {
                    CReturn ret = new CReturn();
                    // The return is added before it is read, so a failure while reading leaves a
                    // partly filled item in the set.
                    this.ReturnSet.Add(ret);
                    ret.FromXML(reader, n);
                }
            }
        }

        protected void ArgumentListFromXML(CXmlReader reader, XmlNode node)
        {
            if (node.Name.CompareTo("lannenex:argumentList") != 0 ||
                node.NodeType != XmlNodeType.Element)
                throw new CModelException(this.GetType().Name + ": expected lannenex:argument, got: "
                    + node.NodeType.ToString() + " " + node.Name);

            foreach (XmlNode n in node.ChildNodes)
            {
                if (n.NodeType == XmlNodeType.Element)
                {
                    CArgument arg = new CArgument();
                    // Added before reading, as with returns; a read failure leaves the argument in
                    // the list.
                    this.Arguments.Add(arg);
                    arg.FromXML(reader, n);
                }
            }
        }

        public void ParameterListsToXML(CXmlWriter writer)
        {
            // Empty sets write no element at all, so reading must accept a method without these
            // elements.
            if (ReturnSet.Count > 0)
            {
                writer.WriteStartElement("lannenex:returnSet");
                foreach (CReturn r in ReturnSet)
                {
                    r.ToXML(writer);
                }
                writer.WriteEndElement();
            }
            if (Arguments.Count > 0)
            {
                writer.WriteStartElement("lannenex:argumentList");
                foreach (CArgument arg in Arguments)
                {
                    arg.ToXML(writer);
                }
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// This is the default behavior to render a CMethod instance in HTML. It shows the input arguments and returns
        /// and lists all elements that depend on this method. It also includes a description element if given.
        /// </summary>
        /// <param name="writer">An instance of CHtmlWriter</param>
        public override void ToDocument(CHtmlWriter writer)
        {
            // Dependent rows are buffered so the "Dependent methods" header is written only when
            // at least one caller exists.
            string dependents = string.Empty;
            writer.WriteLine("<div class=\"method\">");
            if (Description != null && Description != string.Empty)
            {
                // Description is written as raw HTML without encoding, so markup in it reaches the
                // page as is.
                writer.WriteLine("<div class=\"methodDescription\">" + Description + "</div>");
            }
            if (IsPrivate)
            {
                writer.WriteLine("<div class=\"methodPrivate\">This method is <span class=\"methodPrivateFlag\">private</span></div>");
            }
            writer.WriteLine("<table cellpadding=\"0\" cellspacing=\"0\">");
            writer.WriteLine("<tr><td class=\"argumentHeader\" colspan=2>Input arguments</td></tr>");
            foreach (CArgument arg in Arguments)
            {
                writer.Write("<tr>"
                    + "<td class=\"argumentName\">" + arg.Name + "</td>"
                    + "<td class=\"argumentDefinition\">");
                arg.ToDocument(writer);
                writer.Write("</td></tr>");
            }
            writer.WriteLine("<tr><td class=\"returnHeader\" colspan=2>Return set</td></tr>");
            // The array caption comes before the return rows; the base class never returns an
            // array, only overrides add it.
            if (this.ReturnsArray(writer.Model))
                writer.Write("<tr><td colspan=2 class=\"returnsArray\">Returns an array of elements each having:</td></tr>");
            foreach (CReturn r in ReturnSet)
            {
                writer.Write("<tr>"
                    + "<td class=\"returnName\">" + r.Name + "</td>"
                    + "<td class=\"returnDefinition\">");
                r.ToDocument(writer);
                writer.Write("</td></tr>");
            }
            dependents = string.Empty;
            // The owning interface is looked up by reference, so a method not yet placed in any
            // published interface lists no dependents even if composed methods call a method of
            // the same name.
            CInterface i = writer.Model.Publish.Interfaces.Find(new CModelFinderByRef(this).FindInterfaceByMethod);
            if (i != null)
            {
                foreach (CInterface i2 in writer.Model.Publish.Interfaces)
                {
                    foreach (CMethod m in i2.Methods)
                    {
                        // Only composed methods hold calls; the exact type test means subclasses
                        // of the composed method type are not scanned.
                        if (m != this && m.GetType() == typeof(CComposedMethod))
                        {
                            foreach (CCall work in ((CComposedMethod)m).Composition.Calls)
                            {
                                // A call with no interface name is taken to target the interface
                                // of the calling method, so it counts only when that interface is
                                // the one owning this method.
                                if ((work.InterfaceName ?? i2.Name).CompareTo(i.Name) == 0
                                    && work.MethodName.CompareTo(Name) == 0)
                                {
                                    dependents +=
                                        "<tr>"
                                        + "<td class=\"dependsOnName\">" + m.Name + "</td>"
                                        + "<td class=\"dependsOnRef\">"
                                        + "in <a href=\"#interface." + i2.Name + "\">" + i2.Name + "</a> calls this method."
                                        + "</td></tr>\r\n";
                                }
                            }
                        }
                    }
                }
            }
            if (!string.IsNullOrEmpty(dependents))
            {
                writer.WriteLine("<tr><td class=\"dependsOnHeader\" colspan=2>Dependent methods</td></tr>");
                writer.Write(dependents);
            }
            writer.WriteLine("</table>");
            writer.WriteLine("</div>");
        }

        public override void SendEvent(CModelEvent modelEvent)
        {
            foreach (CReturn r in ReturnSet)
                r.OnEvent(modelEvent);
            foreach (CArgument arg in Arguments)
                arg.OnEvent(modelEvent);
        }


        public void DeleteReturn(CModel model, string returnName)
        {
            this.DeleteReturn(model, this.ReturnSet.Find(new CModelFinder(returnName).FindReturn));
        }

        public void DeleteReturn(CModel model, CReturn ret)
        {
            if (ret != null)
            {
                // The comment text is rewritten while the return still carries its old name, so
                // the tag can still be matched.
                this.TrySetText(ETTMStackOperation.DeleteTag, "@out", ret.Name, null);
                model.FireEvent(new CDeleteReturnEvent(ret));
                // The event fires before removal so handlers still find the return in the set.
                this.ReturnSet.Remove(ret);
            }
        }

        public void RenameReturn(CModel model, string returnName, string newReturnName)
        {
            this.RenameReturn(model, ReturnSet.Find(new CModelFinder(returnName).FindReturn), newReturnName);
        }

        public void RenameReturn(CModel model, CReturn ret, string newReturnName)
        {
            if (ret != null)
            {
                // Text substitution and the event both run before the name changes, so each sees
                // the old name on the return and the new name as an argument.
                this.TrySetText(ETTMStackOperation.RenameTag, "@out", ret.Name, newReturnName);
                model.FireEvent(new CRenameReturnEvent(ret, newReturnName));
                ret.Name = newReturnName;
            }
        }

        public void DeleteArgument(CModel model, string argumentName)
        {
            this.DeleteArgument(model, Arguments.Find(new CModelFinder(argumentName).FindArgument));
        }

        public void DeleteArgument(CModel model, CArgument arg)
        {
            if (arg != null)
            {
                // Arguments use the "@in" tag and returns use "@out" in the declarative text.
                this.TrySetText(ETTMStackOperation.DeleteTag, "@in", arg.Name, null);
                model.FireEvent(new CDeleteArgumentEvent(arg));
                this.Arguments.Remove(arg);
            }
        }

        public void RenameArgument(CModel model, string argumentName, string newArgumentName)
        {
            this.RenameArgument(model, Arguments.Find(new CModelFinder(argumentName).FindArgument), newArgumentName);
        }

        public void RenameArgument(CModel model, CArgument arg, string newArgumentName)
        {
            if (arg != null)
            {
                // The order matches the return rename: text, then event, then the actual rename.
                this.TrySetText(ETTMStackOperation.RenameTag, "@in", arg.Name, newArgumentName);
                model.FireEvent(new CRenameArgumentEvent(arg, newArgumentName));
                arg.Name = newArgumentName;
            }
        }

        public string NewArgumentName(CModel model, CArgument newArgument, string wantedName)
        {
            string defaultName = (newArgument != null) ? newArgument.SuggestName(model) : "Argument";
            string result = (!this.IsValidName(wantedName)) ? defaultName : wantedName;
            int idx = 0;
            // Suffixes count up from 1 on the base name, not on the last result; for example, with
            // "Code" and "Code1" taken, the loop tries "Code1", then "Code2" and returns it.
            while (Arguments.Find(new CModelFinder(result).FindArgument) != null)
            {
                idx += 1;
                // The base name is recomputed from wantedName on every pass, so when wantedName is
                // invalid the suggested default is reused with the new suffix.
                result = (!this.IsValidName(wantedName)) ? defaultName : wantedName;
                result += idx.ToString();
            }
            return result;
        }

        public string NewReturnName(CModel model, CReturn newReturn, string wantedName)
        {
            string defaultName = (newReturn != null) ? newReturn.SuggestName(model) : "Return";
            string result = (!IsValidName(wantedName)) ? defaultName : wantedName;
            int idx = 0;
            // Same suffixing rule as for arguments: "Return", "Return1", "Return2" and so on until
            // no return has that name.
            while (ReturnSet.Find(new CModelFinder(result).FindReturn) != null)
            {
                idx += 1;
                result = (!this.IsValidName(wantedName)) ? defaultName : wantedName;
                result += idx.ToString();
            }
            return result;
        }

        public CArgument AddArgumentID(CModel model)
        {
            // The finder ignores the empty name and matches on the ID flag, so at most one ID
            // argument is added per call sequence.
            CArgument arg = this.Arguments.Find(new CModelFinder(string.Empty).FindArgumentByID);
            if (arg == null)
            {
                arg = new CArgument();
                arg.IsID = true;
                arg.Name = this.NewArgumentName(model, arg, null);
                Arguments.Add(arg);
                model.FireEvent(new CNewArgumentEvent(arg));
            }
            return arg;
        }

        public CArgument AddArgumentRelation(CModel model, string relationName, string nodeName)
        {
            // A relation argument matches only when both the relation name and the node name
            // agree; the same relation on another node gets its own argument.
            CArgument arg = Arguments.FindAll(new CModelFinder(relationName).FindArgumentByRelation).Find(new CModelFinder(nodeName).FindArgumentByNode);
            if (arg == null)
            {
                arg = new CArgument();
                // Relation and specialization parameters are marked as IDs, which the rename
                // suggestions below rely on.
                arg.IsID = true;
                arg.RelationName = relationName;
                arg.NodeName = nodeName;
                arg.Name = NewArgumentName(model, arg, null);
                Arguments.Add(arg);
                model.FireEvent(new CNewArgumentEvent(arg));
            }
            return arg;
        }

        public CArgument AddArgumentSpecialization(CModel model, string specializationName)
        {
            CArgument arg = Arguments.Find(new CModelFinder(specializationName).FindArgumentBySpecialization);
            if (arg == null)
            {
                arg = new CArgument();
                arg.IsID = true;
                arg.SpecializationName = specializationName;
                arg.Name = NewArgumentName(model, arg, null);
                Arguments.Add(arg);
                model.FireEvent(new CNewArgumentEvent(arg));
            }
            return arg;
        }

        public CArgument AddArgumentAttribute(CModel model, string attributeName, string wantedName)
        {
            CArgument arg = Arguments.Find(new CModelFinder(attributeName).FindArgumentByAttribute);
            if (arg == null)
            {
                arg = new CArgument();
                arg.AttributeName = attributeName;
                arg.Name = NewArgumentName(model, arg, wantedName);
                Arguments.Add(arg);
                model.FireEvent(new CNewArgumentEvent(arg));
            }
            return arg;
        }

        public CArgument AddArgumentAttribute(CModel model, string attributeName)
        {
           return AddArgumentAttribute(model, attributeName, null);
        }

        /// <summary>
        /// Data arguments are never deduplicated; each call adds a new argument and only its name
        /// is made unique.
        /// </summary>
        public CArgument AddArgumentData(CModel model, EDataType dataType, string name)
        {
            CArgument arg = new CArgument();
            arg.DataType = dataType;
            arg.Name = NewArgumentName(model, null, name);
            this.Arguments.Add(arg);
            model.FireEvent(new CNewArgumentEvent(arg));
            return arg;
        }

        public CReturn AddReturnID(CModel model)
        {
            // The ID return lookup ignores the empty name and matches on the ID flag, so repeat
            // calls return the existing one.
            CReturn ret = ReturnSet.Find(new CModelFinder(string.Empty).FindReturnByID);
            if (ret == null)
            {
                ret = new CReturn();
                ret.IsID = true;
                ret.Name = NewReturnName(model, ret, null);
                ReturnSet.Add(ret);
                model.FireEvent(new CNewReturnEvent(ret));
            }
            return ret;
        }

        public CReturn AddReturnRelation(CModel model, string relationName, string nodeName)
        {
            // As with arguments, both relation and node name must match for reuse.
            CReturn ret = ReturnSet.FindAll(new CModelFinder(relationName).FindReturnByRelation).Find(new CModelFinder(nodeName).FindReturnByNode);

            if (ret == null)
            {
                ret = new CReturn();
                ret.IsID = true;
                ret.RelationName = relationName;
                ret.NodeName = nodeName;
                ret.Name = NewReturnName(model, ret, null);
                ReturnSet.Add(ret);
                model.FireEvent(new CNewReturnEvent(ret));
            }
            return ret;
        }

        public CReturn AddReturnSpecialization(CModel model, string specializationName)
        {
            CReturn ret = ReturnSet.Find(new CModelFinder(specializationName).FindReturnBySpecialization);
            if (ret == null)
            {
                ret = new CReturn();
                ret.IsID = true;
                ret.SpecializationName = specializationName;
                ret.Name = NewReturnName(model, ret, null);
                ReturnSet.Add(ret);
                model.FireEvent(new CNewReturnEvent(ret));
            }
            return ret;
        }

        public CReturn AddReturnAttribute(CModel model, string attributeName, string wantedName)
        {
            CReturn ret = ReturnSet.Find(new CModelFinder(attributeName).FindReturnByAttribute);
            if (ret == null)
            {
                ret = new CReturn();
                ret.AttributeName = attributeName;
                ret.Name = NewReturnName(model, ret, wantedName);
                ReturnSet.Add(ret);
                model.FireEvent(new CNewReturnEvent(ret));
            }
            return ret;
        }

        public CReturn AddReturnAttribute(CModel model, string attributeName)
        {
            return AddReturnAttribute(model, attributeName, null);
        }

        public CReturn AddReturnData(CModel model, EDataType dataType, string name)
        {
            // Data returns are never deduplicated; only the name is made unique.
            CReturn ret = new CReturn();
            ret.DataType = dataType;
            ret.Name = NewReturnName(model, null, name);
            this.ReturnSet.Add(ret);
            model.FireEvent(new CNewReturnEvent(ret));
            return ret;
        }

        public virtual EDataType? ParameterDataType(CModel model, CParameter parameter)
        {
            return parameter.SourceDataType(model, this);
        }

        protected string SuggestedNewNameByAttribute(CModel model, CParameter param, string newAttributeName)
        {
            // The parameter is changed in place only to ask for a name, then restored; SuggestName
            // must not keep state from the temporary value.
            string oldAttributeName = param.AttributeName;
            param.AttributeName = newAttributeName;
            string result = param.SuggestName(model);
            param.AttributeName = oldAttributeName;
            return result;
        }

        protected string SuggestedNewNameByRelation(CModel model, CParameter param, string newRelationName, string newNodeName)
        {
            string oldRelationName = param.RelationName;
            string oldNodeName = param.NodeName;
            // Only ID parameters take the new relation and node; for others the name is suggested
            // from the current values.
            if (param.IsID)
            {
                param.RelationName = newRelationName;
                param.NodeName = newNodeName;
            }
            string result = param.SuggestName(model);
            param.RelationName = oldRelationName;
            param.NodeName = oldNodeName;
            return result;
        }

        protected string SuggestedNewNameBySpecialization(CModel model, CParameter param, string newSpecializationName)
        {
            string oldSpecializationName = param.SpecializationName;
            // Only ID parameters take the new specialization name before the suggestion.
            if (param.IsID)
            {
                param.SpecializationName = newSpecializationName;
            }
            string result = param.SuggestName(model);
            param.SpecializationName = oldSpecializationName;
            return result;
        }

        #endregion

        #region IDataSource Members

        /// <summary>
        /// This is a virtual method to tell if the return set is a collection of rows. This method if overriden by the
        /// classes that implement collection generating queries.
        /// </summary>
        public virtual bool ReturnsArray(CModel model)
        {
            return false;
        }

        public virtual void Update(CModel model)
        {
        }

        #region IDataContext Members

        public IDataSource GetDataSource(string[] dataSourcePath)
        {
            return this;
        }

        public EDataType ValueType
        {
            get { return EDataType.dtString; }
        }

        public string ValueOf(string instanceID)
        {
            throw new CModelInstanceException(this.GetType().Name + ": a method definition has no data!");
        }

        #endregion

        public bool AggregatedValue()
        {
            return false;
        }

        public string Execute()
        {
            throw new CModelInstanceException(this.GetType().Name + ": a method definition can't be executed!");
        }

        public virtual bool DependsOn(CModel model, string interfaceName, string methodName)
        {
            // Dependence here means being that same method: the name must match and the owning
            // interface must have the given name.
            if (methodName.CompareTo(Name) == 0)
            {
                CInterface i = model.Publish.Interfaces.Find(new CModelFinderByRef(this).FindInterfaceByMethod);
                if (i != null && i.Name.CompareTo(interfaceName) == 0)
                {
                    return true;
                }
            }
            return false;
        }

        #endregion

        #region ICloneable Members

        public override bool IsDirty()
        {
            foreach (CArgument arg in this.Arguments)
            {
                if (arg.IsDirty())
                    return true;
            }
            foreach (CReturn r in this.ReturnSet)
            {
                if (r.IsDirty())
                    return true;
            }
            // Children are checked first; a dirty child reports true without updating the stored
            // counts.
            return this.DirtyContainer(null);
        }

        protected bool DirtyContainer(bool? dirty)
        {
            if (!dirty.HasValue)
            {
                // check container count because this is often an indication of insert/delete events
                if (this._nReturnSet != this.ReturnSet.Count ||
                    this._nArguments != this.Arguments.Count)
                    this.Dirty = true;
            }
            else
            {
                this._nReturnSet = this.ReturnSet.Count;
                this._nArguments = this.Arguments.Count;
                // Since dirty has a value on this branch, the fallback to false never applies.
                this.Dirty = dirty ?? false;
            }
            return this.Dirty;
        }

        public override void ToCopy(CModel model, List<CModelElement> copyList)
        {
        }

        #endregion

        #region CModelElement Members

        /// <summary>
        /// This method return the parent element as defined in the model.
        /// Parent is targeted well before the element is inserted in the model.
        /// So, model lookup happens only one time. GetParent could be called several
        /// times by event handlers. Thus, lookup is avoided by caching the value.
        /// 
        /// The interface is the parent of a method.
        /// </summary>
        /// <param name="model">The host model</param>
        /// <returns>The resulting parent node</returns>
        public override CModelElement GetParent(CModel model)
        {
            // The parent is cached after the first hit; a miss leaves it null so the search
            // repeats on the next call, and the cache is never refreshed if the method moves to
            // another interface.
            if (this.m_parent == null)
            {
                foreach (CInterface i in model.Publish.Interfaces)
                {
                    if (i.Methods.Find(new CModelFinderByRef(this).FindMethod) != null)
                    {
                        this.m_parent = i;
                        return this.m_parent;
                    }
                }
            }
            return this.m_parent;
        }

        #endregion

        #region CBaseCopy Members

        public CMethod CopyTo(CMethod target)
        {
            // The counts are copied before the lists are filled, so the copy's baseline matches
            // the source and not the copied items.
            target._nArguments = this._nArguments;
            target._nReturnSet = this._nReturnSet;
            foreach (CArgument arg in this.Arguments)
            {
                target.Arguments.Add(arg.CopyTo(new CArgument()));
            }
            target.Description = this.Description;
            target.ExtendedQuery = this.ExtendedQuery;
            target.FilterBy = this.FilterBy;
            target.IsPrivate = this.IsPrivate;
            target.Name = this.Name;
            target.OrderBy = this.OrderBy;
            foreach (CReturn r in ReturnSet)
            {
                target.ReturnSet.Add(r.CopyTo(new CReturn()));
            }
            target.UserManaged = this.UserManaged;
            // Setting each property marked the target dirty; the flag is cleared last so the fresh
            // copy starts clean.
            target.Dirty = false;
            return target;
        }

        #endregion
    }
}
