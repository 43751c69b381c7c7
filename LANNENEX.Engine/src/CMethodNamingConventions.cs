#region Using directives

using System;
using System.Xml;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.RegularExpressions;


#endregion

namespace LANNENEX.Engine
{
	/// <summary>
	/// This class defines conventions for naming source code methods and their arguments.
	/// </summary>
	public class CMethodNamingConventions : CModelElement
	{
		#region Member attributes

		/// <summary>
		/// Default patterns; placeholders in angle brackets are filled in by Evaluate, and any
		/// unknown placeholder becomes an empty string.
		/// </summary>
		private string m_listEntity = "List<entity>";
		/// <summary>
		/// "&lt;pknode&gt;" is filled from the node name, so with entity "Order" and node
		/// "Customer" this gives "ListOrderByCustomer".
		/// </summary>
		private string m_listEntityByFk = "List<entity>By<pknode>";
		private string m_listEntityByAttribute = "List<entity>By<attribute>";
		private string m_listEntityByIndex = "List<entity>By<index>";
		private string m_newEntity = "New<entity>";
		private string m_deleteEntity = "Delete<entity>";
		private string m_getEntity = "Get<entity>";
		private string m_setEntity = "Set<entity>";
		private string m_downloadBlob = "Download<entity><attribute>";
		private string m_uploadBlob = "Upload<entity><attribute>";
		private string m_listView = "<view>";
		private string m_attributeArg = "<attribute>";
		private string m_pkArg = "ID";
		/// <summary>
		/// Used when neither a node nor an attribute is given, so IDArgumentName returns "ID" under
		/// the default Argument pattern.
		/// </summary>
		private string m_fkArg = "<pknode>ID";
		/// <summary>
		/// "&lt;typedargument&gt;" picks FkArg, AttributeArg or PkArg in that order of priority, so
		/// the default turns attribute "Name" into "Name".
		/// </summary>
		private string m_argument = "<typedargument>";
		/// <summary>
		/// "&lt;typedmethod&gt;" is replaced by the method name passed to MethodReturnValue, so
		/// "GetOrder" gives "returnGetOrder".
		/// </summary>
		private string m_returnValue = "return<typedmethod>";
		/// <summary>
		/// The top-level pattern for every method name; "&lt;typedmethod&gt;" picks one of the
		/// entity or view patterns above from the operation and arguments.
		/// </summary>
		private string m_method = "<typedmethod>";

		#endregion
		#region Properties. 
		#region Method naming conventions

		[Category("Entity methods")]
		[DisplayName("List entity")]
		public string ListEntity
		{
			get
			{
				return m_listEntity;
			}
			set
			{
				m_listEntity = value;
			}
		}

		[Category("Entity methods")]
		[DisplayName("List entity by FK")]
		public string ListEntityByFK
		{
			get
			{
				return m_listEntityByFk;
			}
			set
			{
				m_listEntityByFk = value;
			}
		}

		[Category("Entity methods")]
		[DisplayName("List entity by attribute")]
		public string ListEntityByAttribute
		{
			get
			{
				return m_listEntityByAttribute;
			}
			set
			{
				m_listEntityByAttribute = value;
			}
		}

		[Category("Entity methods")]
		[DisplayName("List entity by index")]
		public string ListEntityByIndex
		{
			get
			{
				return m_listEntityByIndex;
			}
			set
			{
				m_listEntityByIndex = value;
			}
		}

		[Category("Entity methods")]
		[DisplayName("New entity")]
		public string NewEntity
		{
			get
			{
				return m_newEntity;
			}
			set
			{
				m_newEntity = value;
			}
		}

		[Category("Entity methods")]
		[DisplayName("Delete entity")]
		public string DeleteEntity
		{
			get
			{
				return m_deleteEntity;
			}
			set
			{
				m_deleteEntity = value;
			}
		}	
		
		/// <summary>
		/// Read or load an instance of an entity from the database
		/// </summary>
		[Category("Entity methods")]
		[DisplayName("Get entity")]
		[Description("Load or read data of an entity instance")]
		public string GetEntity
		{
			get
			{
				return m_getEntity;
			}
			set
			{
				m_getEntity = value;
			}
		}

		/// <summary>
		/// Set or save instance of an entity in the database
		/// </summary>
		[Category("Entity methods")]
		[DisplayName("Set entity")]
		[Description("Saves (writes) entity instance data")]
		public string SetEntity
		{
			get
			{
				return m_setEntity;
			}
			set
			{
				m_setEntity = value;
			}
		}

		[Category("Entity methods")]
		[DisplayName("Download blob")]
		public string DownloadBlob
		{
			get
			{
				return m_downloadBlob;
			}
			set
			{
				m_downloadBlob = value;
			}
		}

		[Category("Entity methods")]
		[DisplayName("Upload blob")]
		public string UploadBlob
		{
			get
			{
				return m_uploadBlob;
			}
			set
			{
				m_uploadBlob = value;
			}
		}	
		#endregion // Method naming conventions
		#region Argument naming conventions

		[Category("Argument")]
		[DisplayName("Attribute argument")]
		public string AttributeArg
		{
			get
			{
				return m_attributeArg;
			}
			set
			{
				m_attributeArg = value;
			}
		}

		[Category("Argument")]
		[DisplayName("Pk argument")]
		public string PkArg
		{
			get
			{
				return m_pkArg;
			}
			set
			{
				m_pkArg = value;
			}
		}

		[Category("Argument")]
		[DisplayName("Fk argument")]
		public string FkArg
		{
			get
			{
				return m_fkArg;
			}
			set
			{
				m_fkArg = value;
			}
		}

		[Category("Argument")]
		[DisplayName("Argument name")]
		public string Argument
		{
			get
			{
				return m_argument;
			}
			set
			{
				m_argument = value;
			}
		}
		#endregion // Argument naming conventions
		#region Views naming conventions
		
		[Category("View methods")]
		[DisplayName("List view")]
		public string ListView
		{
			get
			{
				return m_listView;
			}
			set
			{
				m_listView = value;
			}
		}
		#endregion // Views naming conventions
		#region Operators naming conventions

		[Category("Method")]
		[DisplayName("Return value type")]
		public string ReturnValue
		{
			get
			{
				return m_returnValue;
			}
			set
			{
				m_returnValue = value;
			}
		}

		[Category("Method")]
		[DisplayName("Method name")]
		public string Method
		{
			get
			{
				return m_method;
			}
			set
			{
				m_method = value;
			}
		}

		#endregion // Operators naming conventions
		#endregion

		#region Methods

		/// <summary>
		/// Default constructor
		/// </summary>
		public CMethodNamingConventions()
		{

		}

		/// <summary>
		/// Copy constructor
		/// </summary>
		/// <param name="copyFrom">Source</param>
		public CMethodNamingConventions(CMethodNamingConventions copyFrom)
		{
			// The setters do not set Dirty, so Dirty is copied last so the copy reports the same
			// state as its source.
			DeleteEntity = copyFrom.DeleteEntity;
			DownloadBlob = copyFrom.DownloadBlob;
			GetEntity = copyFrom.GetEntity;
			ListEntity = copyFrom.ListEntity;
			ListEntityByFK = copyFrom.ListEntityByFK;
			ListEntityByAttribute = copyFrom.ListEntityByAttribute;
			ListEntityByIndex = copyFrom.ListEntityByIndex;
			ListView = copyFrom.ListView;
			Method = copyFrom.Method;
			NewEntity = copyFrom.NewEntity;
			ReturnValue = copyFrom.ReturnValue;
			SetEntity = copyFrom.SetEntity;
			UploadBlob = copyFrom.UploadBlob;
			AttributeArg = copyFrom.AttributeArg;
			PkArg = copyFrom.PkArg;
			FkArg = copyFrom.FkArg;
			Argument = copyFrom.Argument;
			Dirty = copyFrom.Dirty;
		}

		/// <summary>
		/// Indicates if this instance of the convention is equal to another in terms of implementation
		/// </summary>
		/// <param name="cmp">Object to compare to</param>
		/// <returns>true if equal implementation</returns>
		public bool IsEqual(CMethodNamingConventions cmp)
		{	 
			// Checks every pattern that Evaluate can use; a pattern added later must be added here
			// too, or two differing instances will compare equal.
			return cmp != null &&
				   cmp.DeleteEntity == DeleteEntity &&
				   cmp.DownloadBlob == DownloadBlob &&
				   cmp.GetEntity == GetEntity &&
				   cmp.ListEntity == ListEntity &&
				   cmp.ListEntityByFK == ListEntityByFK &&
				   cmp.ListEntityByAttribute == ListEntityByAttribute &&
				   cmp.ListEntityByIndex == ListEntityByIndex &&
				   cmp.ListView == ListView &&
				   cmp.Method == Method &&
				   cmp.NewEntity == NewEntity &&
				   cmp.ReturnValue == ReturnValue &&
				   cmp.SetEntity == SetEntity &&
				   cmp.UploadBlob == UploadBlob &&
				   cmp.AttributeArg == AttributeArg &&
				   cmp.PkArg == PkArg &&
				   cmp.FkArg == FkArg &&
				   cmp.Argument == Argument;
		}

		/// <summary>
		/// Evaluates a naming with given variables
		/// </summary>
		/// <param name="property">The naming pattern to name</param>
		/// <param name="names">Method arguments</param>
		/// <returns>The pattern with the variables filled in</returns>
		public string Evaluate(string property, CMethodNamingArgs names)
		{
			// Dictionary.Add throws on a duplicate key, so each placeholder may appear only once
			// in this table.
			Dictionary<string, string> table = new Dictionary<string, string>();

			table.Add("<entity>", names.Entity);
			table.Add("<attribute>", names.Attribute);
			table.Add("<pknode>", names.PkNode);
			table.Add("<index>", names.Index);
			table.Add("<view>", names.View);
			// An explicit method name wins. Otherwise, with no entity, the view pattern is used.
			// For a list, a node beats an attribute, which beats an index. An operation not
			// handled here gives an empty name.
			table.Add(
				"<typedmethod>",
				!string.IsNullOrEmpty(names.Method)?
					names.Method :
					(!string.IsNullOrEmpty(names.Entity)?
						(names.Operation == EOperation.opDelete?
							DeleteEntity :
							(names.Operation == EOperation.opDownload?
								DownloadBlob :
								(names.Operation == EOperation.opGet?
									GetEntity :
									(names.Operation == EOperation.opList?
										(!string.IsNullOrEmpty(names.PkNode)?
											ListEntityByFK :
											(!string.IsNullOrEmpty(names.Attribute)?
												ListEntityByAttribute :
												(!string.IsNullOrEmpty(names.Index)?
													ListEntityByIndex :
													ListEntity
												)
											)
										) :
										(names.Operation == EOperation.opNew?
											NewEntity :
											(names.Operation == EOperation.opSet?
												SetEntity :
												(names.Operation == EOperation.opUpload?
													UploadBlob :
													""
												)
											)
										)
									)
								)
							)
						) :
						ListView
					)
			);
			// Same priority as for list methods: node first, then attribute, then the primary key
			// argument.
			table.Add(
				"<typedargument>",
				!string.IsNullOrEmpty(names.PkNode) ?
					FkArg :
					(!string.IsNullOrEmpty(names.Attribute) ?
						AttributeArg :
						PkArg
					)
			);			

			// Matches one placeholder at a time, from "<" to the next ">", and IgnoreCase does not
			// affect the literal brackets.
			Regex p = new Regex(@"<[^>]*>", RegexOptions.IgnoreCase);
			Match m = p.Match(property);
			// The text is searched again from the start after each replacement, so a value that
			// itself contains "<...>" is expanded in turn. A value that brings back its own
			// placeholder never ends, and a lone "<" with no ">" is left as it is.
			while(m.Success)
			{
				// Replace changes every copy of the same placeholder in one pass. Unknown
				// placeholders become empty, and so does a null argument, because Replace treats
				// null as empty.
				property = property.Replace(m.Value, table.ContainsKey(m.Value)?table[m.Value]:"");
				m = p.Match(property);
			}
			return property;
		}

		/// <summary>
		/// Evaluates a code block name for an entity
		/// </summary>
		/// <param name="op">Type of block, i.e. list, get or upload</param>
		/// <param name="entityName">Entity name</param>
		/// <returns>Block name</returns>
		public string EntityMethodName(EOperation op, string entityName)
		{
			CMethodNamingArgs args = new CMethodNamingArgs();
			args.Operation = op;
			args.Entity = entityName;
			
			// Only the entity and operation are set, so a list operation uses the plain ListEntity
			// pattern.
			return Evaluate(Method, args);
		}

		/// <summary>
		/// Evaluates a code block name for a node
		/// </summary>
		/// <param name="op">Type of block, i.e. list, get or upload</param>
		/// <param name="entityName">Entity name</param>
		/// <param name="NodeName">Node name</param>
		/// <returns>Block name</returns>
		public string EntityNodeMethodName(EOperation op, string entityName, string NodeName)
		{
			CMethodNamingArgs args = new CMethodNamingArgs();
			args.Operation = op;
			args.Entity = entityName;
			args.PkNode = NodeName;

			// A node makes a list operation use ListEntityByFK; with the defaults, opList on
			// "Order" and "Customer" gives "ListOrderByCustomer".
			return Evaluate(Method, args);
		}

		/// <summary>
		/// Evaluates a code block name for an attribute
		/// </summary>
		/// <param name="op">Type of block, i.e. list, get or upload</param>
		/// <param name="entityName">Entity name</param>
		/// <param name="attributeName">Attribute name</param>
		/// <returns>Block name</returns>
		public string EntityAttributeMethodName(EOperation op, string entityName, string attributeName)
		{
			CMethodNamingArgs args = new CMethodNamingArgs();
			args.Operation = op;
			args.Entity = entityName;
			args.Attribute = attributeName;

			return Evaluate(Method, args);
		}

		/// <summary>
		/// Evaluates a code block name for an index
		/// </summary>
		/// <param name="op">Type of block, i.e. list, get or upload</param>
		/// <param name="entityName">Entity name</param>
		/// <param name="indexName">Index name</param>
		/// <returns>Block name</returns>
		public string EntityIndexMethodName(EOperation op, string entityName, string indexName)
		{
			CMethodNamingArgs args = new CMethodNamingArgs();
			args.Operation = op;
			args.Entity = entityName;
			args.Index = indexName;

			return Evaluate(Method, args);
		}

		/// <summary>
		/// Evaluates a code block name for a relation
		/// </summary>
		/// <param name="op">Type of block, i.e. list, get or upload</param>
		/// <param name="relationName">Relation name</param>
		/// <returns>Block name</returns>
		public string RelationMethodName(EOperation op, string relationName)
		{
			// A relation is named as if its name were an entity name.
			return EntityMethodName(op, relationName);
		}

		/// <summary>
		/// Evaluates a code block name for a view
		/// </summary>
		/// <param name="viewName">View name</param>
		/// <returns>Block name</returns>
		public string ViewMethodName(string viewName)
		{
			CMethodNamingArgs args = new CMethodNamingArgs();
			args.View = viewName;
			
			// Without an entity, "<typedmethod>" always resolves to the ListView pattern, whatever
			// the operation is.
			return Evaluate(Method, args);
		}

		/// <summary>
		/// Name a return value
		/// </summary>
		/// <param name="methodName">Method name</param>
		/// <returns>Method return value name</returns>
		public string MethodReturnValue(string methodName)
		{
			CMethodNamingArgs args = new CMethodNamingArgs();
			args.Method = methodName;

			return Evaluate(ReturnValue, args);
		}

		/// <summary>
		/// Name an argument for an attribute
		/// </summary>
		/// <param name="attribute">Attribute name</param>
		/// <returns>Argument name</returns>
		public string AttributeArgumentName(string attribute)
		{
			CMethodNamingArgs args = new CMethodNamingArgs();
			args.Attribute = attribute;
		
			return Evaluate(Argument, args);
		}

		/// <summary>
		/// Name an argument for a node
		/// </summary>
		/// <param name="node">Node name</param>
		/// <returns>Argument name</returns>
		public string NodeArgumentName(string node)
		{
			CMethodNamingArgs args = new CMethodNamingArgs();
			args.PkNode = node;

			return Evaluate(Argument, args);
		}

		/// <summary>
		/// Name an argument for an instance
		/// </summary>
		/// <returns>Argument name</returns>
		public string IDArgumentName()
		{
			// With no node and no attribute set, "<typedargument>" resolves to PkArg.
			return Evaluate(Argument, new CMethodNamingArgs());
		}

		#endregion // Methods
		#region Overridden implementation
		/// <summary>
		/// Fiill this instance with data from XML
		/// </summary>
		/// <param name="reader">Reader to perform the creation, including exception handling</param>
		/// <param name="node">Xml node defining the model element</param>
		public override void FromXML(CXmlReader reader, XmlNode node)
		{
			// Child elements are matched by their exact prefixed name, so the "lannenex" prefix must
			// be the same as the one ToXML writes.
			if(node.Name.CompareTo("lannenex:srcNaming") != 0 || node.NodeType != XmlNodeType.Element)
				throw new CModelException(GetType().Name + ": node of wrong type: " + node.NodeType + " " + node.Name);

			// An element that is not present keeps its current value, so a partial file still
			// loads with the defaults for the rest.
			foreach(XmlNode child in node.ChildNodes)
			{
				if(child.NodeType == XmlNodeType.Element)
				{
					switch(child.Name)
					{
						case "lannenex:srcListEntity":
							// Writes the field directly; these fields have no Dirty side effect,
							// and Dirty is cleared at the end anyway.
							m_listEntity = child.InnerText;
							break;
						case "lannenex:srcListEntityByFk":
							m_listEntityByFk = child.InnerText;
							break;
						case "lannenex:srcListEntityByAttribute":
							m_listEntityByAttribute = child.InnerText;
							break;
						case "lannenex:srcListEntityByIndex":
							m_listEntityByIndex = child.InnerText;
							break;
						case "lannenex:srcNewEntity":
							m_newEntity = child.InnerText;
							break;
						case "lannenex:srcDeleteEntity":
							m_deleteEntity = child.InnerText;
							break;
						case "lannenex:srcGetEntity":
							m_getEntity = child.InnerText;
							break;
						case "lannenex:srcSetEntity":
							m_setEntity = child.InnerText;
							break;
						case "lannenex:srcDownloadBlob":
							m_downloadBlob = child.InnerText;
							break;
						case "lannenex:srcUploadBlob":
							m_uploadBlob = child.InnerText;
							break;
						// Accepted and ignored so that files containing these elements load
						// without raising an unknown-element error; nothing here reads or stores
						// them.
						case "lannenex:srcGetEntityByAttribute":
						case "lannenex:srcGetEntityByFk":
						case "lannenex:srcGetEntityByIndex":					
							break;
						case "lannenex:srcAttributeArg":
							m_attributeArg = child.InnerText;
							break;
						case "lannenex:srcPkArg":
							m_pkArg = child.InnerText;
							break;
						case "lannenex:srcFkArg":
							m_fkArg = child.InnerText;
							break;
						case "lannenex:srcArgument":
							m_argument = child.InnerText;
							break;
						case "lannenex:srcListView":
							m_listView = child.InnerText;
							break;
						case "lannenex:srcReturnValue":
							m_returnValue = child.InnerText;
							break;
						case "lannenex:srcMethod":
							m_method = child.InnerText;
							break;
						default:
							// Raise reports through the reader's own handling, not by throwing
							// here, so the remaining children are still read.
							reader.Raise(GetType().Name + ": unknown element " + child.Name + " in " + node.Name + "!");
							break;
					}
				}
			}

			Dirty = false;
		}

		/// <summary>
		/// Write information stored in properties to an XML writer
		/// </summary>
		/// <param name="writer">Xml writer to perform the writing operation</param>
		public override void ToXML(CXmlWriter writer)
		{
			writer.WriteStartElement("lannenex:srcNaming");

			writer.WriteElementString("lannenex:srcListEntity", m_listEntity);
			writer.WriteElementString("lannenex:srcNewEntity", m_newEntity);
			writer.WriteElementString("lannenex:srcDeleteEntity", m_deleteEntity);
			writer.WriteElementString("lannenex:srcGetEntity", m_getEntity);
			writer.WriteElementString("lannenex:srcSetEntity", m_setEntity);
			writer.WriteElementString("lannenex:srcDownloadBlob", m_downloadBlob);
			writer.WriteElementString("lannenex:srcUploadBlob", m_uploadBlob);
			writer.WriteElementString("lannenex:srcListView", m_listView);
			writer.WriteElementString("lannenex:srcReturnValue", m_returnValue);
			writer.WriteElementString("lannenex:srcMethod", m_method);
			writer.WriteElementString("lannenex:srcListEntityByFk", m_listEntityByFk);
			writer.WriteElementString("lannenex:srcListEntityByAttribute", m_listEntityByAttribute);
			writer.WriteElementString("lannenex:srcListEntityByIndex", m_listEntityByIndex);
			writer.WriteElementString("lannenex:srcAttributeArg", m_attributeArg);
			writer.WriteElementString("lannenex:srcPkArg", m_pkArg);
			writer.WriteElementString("lannenex:srcFkArg", m_fkArg);
			writer.WriteElementString("lannenex:srcArgument", m_argument);
		
			writer.WriteEndElement();

			Dirty = false;
		}

		/// <summary>
		/// Write information stored in properties to a document
		/// </summary>
		/// <param name="writer">Document to perform the writing operation</param>
		public override void ToDocument(CHtmlWriter writer)
		{
			// Keys must be unique because Dictionary.Add throws on a duplicate.
			Dictionary<string, string> table = new Dictionary<string, string>();

			table.Add("List entity", m_listEntity);
			table.Add("List entity by FK", m_listEntityByFk);
			table.Add("List entity by attribute", m_listEntityByAttribute);
			table.Add("List entity by index", m_listEntityByIndex);
			table.Add("New entity", m_newEntity);
			table.Add("Delete entity", m_deleteEntity);
			table.Add("Get entity", m_getEntity);
			table.Add("Set entity", m_setEntity);
			table.Add("Download blob", m_downloadBlob);
			table.Add("Upload blob", m_uploadBlob);
			table.Add("Attribute argument", m_attributeArg);
			table.Add("PK argument", m_pkArg);
			table.Add("FK argument", m_fkArg);
			table.Add("Argument", m_argument);
			table.Add("List view", m_listView);
			table.Add("Return value", m_returnValue);
			table.Add("Method", m_method);
			
			writer.WriteKeyValueTable(@"<div class=""namingConventionsLabel"">Source code naming convention</div>", table);
		}

		/// <summary>
		/// Indicate that this object or one if its children is dirty
		/// </summary>
		/// <returns>true if dirty</returns>
		public override bool IsDirty()
		{
			return base.IsDirty();
		}

		/// <summary>
		/// Get parent in a safe manner. If not in hierarchy, the parent will be added.
		/// </summary>
		/// <param name="model">Root of the model hierarchy</param>
		/// <returns>Parent if found</returns>
		public override CModelElement GetParent(CModel model)
		{
			if(m_parent == null)
			{
				// Reference comparison: this instance is only accepted as the one held by the
				// model's naming settings.
				if(model.Naming.MethodNaming == this)
				{
					m_parent = model.Naming;
				}
				else
				{
					throw new NotImplementedException();
				}
			}
			return m_parent;
		}
		#endregion
	}
}
