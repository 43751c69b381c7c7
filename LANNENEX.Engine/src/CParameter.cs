using System;
using System.Xml;

namespace LANNENEX.Engine
{
	public abstract class CParameter : CModelElement
	{
		/// <summary>
		/// Starts as an empty string rather than null, because FromXML uses string.Empty both to
		/// detect a repeated lannenex:name and to reject a missing one.
		/// </summary>
		private string m_name = string.Empty;
		/// <summary>
		/// Null means no explicit type, in which case most Source* methods derive the type from the
		/// model instead.
		/// </summary>
		private EDataType? m_dataType;
		private bool? m_mustExist;
		private string m_attributeName;
		private bool m_isID = false;
		private string m_relationName;
		private string m_nodeName;
		private string m_specializationName;
		/// <summary>
		/// Null means unset. The PostProcess getter substitutes "{0}", so FromXML and ToXML test
		/// this field directly to tell an unset value from a stored one.
		/// </summary>
		private string m_postProcess;

		public string Name
		{
			get
			{
				return m_name;
			}
			set
			{
				m_name = value;
				Dirty = true;
			}
		}

		public EDataType? DataType
		{
			get
			{
				return m_dataType;
			}
			set
			{
				m_dataType = value;
				Dirty = true;
			}
		}

		public bool? MustExist
		{
			get
			{
				return m_mustExist;
			}
			set
			{
				m_mustExist = value;
				Dirty = true;
			}
		}

		public string AttributeName
		{
			get
			{
				return m_attributeName;
			}
			set
			{
				m_attributeName = value;
				Dirty = true;
			}
		}

		public bool IsID
		{
			get
			{
				return m_isID;
			}
			set
			{
				m_isID = value;
				Dirty = true;
			}
		}

		public string RelationName
		{
			get
			{
				return m_relationName;
			}
			set
			{
				m_relationName = value;
				Dirty = true;
			}
		}

		public string NodeName
		{
			get
			{
				return m_nodeName;
			}
			set
			{
				m_nodeName = value;
				Dirty = true;
			}
		}

		public string SpecializationName
		{
			get
			{
				return m_specializationName;
			}
			set
			{
				m_specializationName = value;
				Dirty = true;
			}
		}

		public string PostProcess
		{
			get
			{
				// An unset value reads as "{0}" instead of null, but the field itself stays null,
				// so ToXML still omits the element.
				if (m_postProcess == null)
					return "{0}";

				return m_postProcess;
			}
			set
			{
				m_postProcess = value;
				Dirty = true;
			}
		}

		/// <summary>
		/// Picks a default argument name by precedence: attribute name, then explicit data type,
		/// then for ID parameters the relation node, the specialization's super entity, or a
		/// generic ID name. Anything else yields an empty string. Example: with IsID true and both
		/// RelationName and NodeName set, the result is NodeArgumentName(NodeName) even if
		/// SpecializationName is also set.
		/// </summary>
		public string SuggestName(CModel model)
		{
			if (AttributeName != null)
			{
				return model.Naming.MethodNaming.AttributeArgumentName(AttributeName);
			}
			else
				if (DataType != null)
				{
					// An explicit type outranks the ID fields, so a typed ID parameter is named
					// after its type string.
					return StringEDataType(DataType);
				}
				else
					if (IsID)
					{
						if ((RelationName != null) &&
							(NodeName != null))
						{
							return model.Naming.MethodNaming.NodeArgumentName(NodeName);
						}
						else
							if (SpecializationName != null)
							{
								// The specialization is looked up in the snapshot, and the
								// argument is named after its SuperEntity rather than the
								// specialization itself.
								string entity = model.Snapshot.Specializations.Find(new CModelFinder(SpecializationName).FindSpecialization).SuperEntity;
								return model.Naming.MethodNaming.NodeArgumentName(entity);
							}
							else
								return model.Naming.MethodNaming.IDArgumentName();
					}
					else
						return string.Empty;
		}

		override public string ToString()
		{
			return Name;
		}

		// // // // // // // // // // // // // XML // // // // // // // // // // // // // 

		private void CheckTypeSpecifier()
		{
		}

		/// <summary>
		/// Repeated single-valued elements throw, but repeated lannenex:mustExist and lannenex:isID
		/// silently overwrite, so the last one wins.
		/// </summary>
		override public void FromXML(CXmlReader reader, XmlNode node)
		{
			// Only element children are handled, so text, whitespace and comment nodes are
			// skipped.
			foreach (XmlNode childNode in node.ChildNodes)
			{
				if (childNode.NodeType == XmlNodeType.Element)
				{
					switch (childNode.Name)
					{
						case "lannenex:name":
							// A repeat is detected by the field already holding something other
							// than its initial value.
							if (Name != string.Empty)
								throw new CModelException(GetType().Name + ": multiple occurances of " + childNode.Name + " in " + node.Name + "!");
							Name = childNode.InnerText;
							break;

						// All three element names set the same DataType, so any two of them in one
						// node count as a duplicate.
						case "lannenex:dataType":
						case "lannenex:argumentType":
						case "lannenex:returnType":
							if (DataType != null)
								throw new CModelException(GetType().Name + ": multiple occurances of " + childNode.Name + " in " + node.Name + "!");
							DataType = EDataTypeInnerText(childNode);
							break;

						case "lannenex:mustExist":
							MustExist = BoolInnerText(childNode);
							break;

						case "lannenex:attributeName":
							if (AttributeName != null)
								throw new CModelException(GetType().Name + ": multiple occurances of " + childNode.Name + " in " + node.Name + "!");
							AttributeName = childNode.InnerText;
							break;

						case "lannenex:isID":
							IsID = BoolInnerText(childNode);
							break;

						case "lannenex:relationName":
							if (RelationName != null)
								throw new CModelException(GetType().Name + ": multiple occurances of " + childNode.Name + " in " + node.Name + "!");
							RelationName = childNode.InnerText;
							break;

						case "lannenex:nodeName":
							if (NodeName != null)
								throw new CModelException(GetType().Name + ": multiple occurances of " + childNode.Name + " in " + node.Name + "!");
							NodeName = childNode.InnerText;
							break;

						case "lannenex:specializationName":
							if (SpecializationName != null)
								throw new CModelException(GetType().Name + ": multiple occurances of " + childNode.Name + " in " + node.Name + "!");
							SpecializationName = childNode.InnerText;
							break;

						case "lannenex:postProcess":
							// Tests the field and not PostProcess, because the getter never
							// returns null and every element would otherwise look like a repeat.
							if (m_postProcess != null)
								throw new CModelException(GetType().Name + ": multiple occurances of " + childNode.Name + " in " + node.Name + "!");
							PostProcess = childNode.InnerText;
							break;

						default:
							// Unknown elements are reported through the reader instead of thrown,
							// so loading continues or stops according to what Raise does.
							reader.Raise(GetType().Name + ": unknown element " + childNode.Name + " in " + node.Name + "!");
							break;
					}
				}
			}

			// Also rejects a lannenex:name element that is present but empty.
			if (Name == string.Empty)
				throw new CModelException(GetType().Name + ": element lannenex:name missing or empty");

			CheckTypeSpecifier();

			// Cleared last because each setter called above has set Dirty to true.
			Dirty = false;
		}

		/// <summary>
		/// Writes only what FromXML can read back, always using lannenex:dataType for the type
		/// regardless of which of the three names it was read from.
		/// </summary>
		override public void ToXML(CXmlWriter writer)
		{
			writer.WriteElementString("lannenex:name", Name);

			if (DataType != null)
			{
				writer.WriteElementString("lannenex:dataType", StringEDataType(DataType));

				// mustExist is written only inside the typed branch, so a MustExist value on an
				// untyped parameter is not saved.
				if (MustExist != null)
					writer.WriteElementString("lannenex:mustExist", MustExist.ToString());
			}

			if (AttributeName != null)
				writer.WriteElementString("lannenex:attributeName", AttributeName);

			// isID and its companions are written only when IsID is true. relationName and
			// nodeName are written only as a pair, so one without the other is dropped on save.
			if (IsID)
			{

				writer.WriteElementString("lannenex:isID", IsID.ToString());

				if ((RelationName != null) &&
					(NodeName != null))
				{
						writer.WriteElementString("lannenex:relationName", RelationName);
						writer.WriteElementString("lannenex:nodeName", NodeName);
				}

				if (SpecializationName != null)
				{
					writer.WriteElementString("lannenex:specializationName", SpecializationName);
				}
			}

			// Uses the field so that the "{0}" default returned by the getter is never persisted.
			if (m_postProcess != null)
			{
				writer.WriteElementString("lannenex:postProcess", m_postProcess);
			}

			Dirty = false;
		}

		/// <summary>
		/// Renders the parameter from its resolved type and nullability rather than the stored
		/// fields. writer.Parent must be a CMethod or null for the cast to succeed.
		/// </summary>
		public override void ToDocument(CHtmlWriter writer)
		{
			CMethod method = (CMethod)writer.Parent;
			EDataType? dataType = SourceDataType(writer.Model, method);
			bool? mustExist = SourceMustExist(writer.Model, method);

			writer.WriteLine(@"<span class=""parameter"">");

			// A resolved dtID is displayed as "key"; any other resolved type goes through
			// StringEDataType.
			writer.Write(@"<code class=""parameterType"">" + ((dataType != null && dataType == EDataType.dtID) ? "key" : StringEDataType(dataType)) + "</code>");

			// Only untyped parameters inside a method get their source described:
			// entity.attribute, an instance of an entity, or an instance of a relation between two
			// entities.
			if (DataType == null && method != null)
			{
				CEntity entity = SourceEntity(writer.Model, method);

				if (entity != null)
				{
					CAttribute attribute = SourceAttribute(writer.Model, method);

					if (attribute != null)
					{
						// The size suffix appears only when the attribute's type allows a size and
						// a size is actually set.
						if (attribute.MayHaveSize() && !attribute.Size.IsNull())
							writer.Write(@"<code class=""parameterType"">[" + attribute.Size.ToString() + "]</code>");

						writer.Write(" " + entity.Name + "." + attribute.Name);
					}
					else
						writer.Write(" to instance of " + entity.Name);
				}
				else
				{
					CRelation relation = SourceRelation(writer.Model, method);

					if (relation != null)
					{
						writer.Write(" to instance of relation between " + relation.Node1.EntityName + " and " + relation.Node2.EntityName);
					}
					else
					{
						if (SourceParameter(writer.Model, method) == null)
						{
							writer.Write(" <span class=\"parameterUndefined\">UNDEFINED</span>");
						}
					}
				}
			}

			// Only an explicit false marks the parameter nullable; a null (unresolved) value
			// prints nothing.
			if (mustExist != null && mustExist == false)
			{
				writer.Write(@" (<code class=""parameterNullable"">nullable</code>) ");
			}

			writer.WriteLine(@"</span>");
		}

		/// <summary>
		/// Resolves the entity an untyped parameter refers to, returning null for typed parameters
		/// or when no rule applies. Method kinds are compared by exact type, so a subclass of a
		/// listed method class falls through to null.
		/// </summary>
		public CEntity SourceEntity(CModel model, CMethod method)
		{
			if (DataType == null)
			{
				if (method.GetType() == typeof(CEntityMethod) ||
					method.GetType() == typeof(CRelationMethod))
				{
					// A relation node reference selects the entity on the node whose Name equals
					// NodeName. For example, if NodeName matches Node2.Name, the entity named by
					// Node2.EntityName is returned.
					if (RelationName != null &&
						NodeName != null)
					{
						CRelation relation = model.Snapshot.Relations.Find(new CModelFinder(RelationName).FindRelation);

						if (relation.Node1.Name.CompareTo(NodeName) == 0)
						{
							return model.Snapshot.Entities.Find(new CModelFinder(relation.Node1.EntityName).FindEntity);
						}
						else
							if (relation.Node2.Name.CompareTo(NodeName) == 0)
							{
								return model.Snapshot.Entities.Find(new CModelFinder(relation.Node2.EntityName).FindEntity);
							}
					}

					// With no matching node, an entity method falls back to its own entity, while
					// a relation method ends with null.
					if (method.GetType() == typeof(CEntityMethod))
						return model.Snapshot.Entities.Find(new CModelFinder(((CEntityMethod)method).EntityName).FindEntity);
				}
				else
					if (method.GetType() == typeof(CViewMethod))
					{
						CView view = model.Publish.Views.Find(new CModelFinder(((CViewMethod)method).ViewName).FindView);

						// A view parameter without an attribute refers to the view's base entity.
						// With one, the named view attribute resolves its own source entity.
						if (AttributeName == null)
							return model.Snapshot.Entities.Find(new CModelFinder(view.EntityName).FindEntity);

						return view.ViewAttributes.Find(new CModelFinder(AttributeName).FindViewAttribute).SourceEntity(model, view);
					}
					else
						if (method.GetType() == typeof(CComposedMethod))
						{
							// The composition maps this parameter to a parameter of an inner
							// method, and resolution repeats against that method, so chained
							// compositions are followed until a non-composed method answers.
							CParameter parameter = ((CComposedMethod)method).Composition.SourceParameter(model, this);

							if (parameter != null)
								return parameter.SourceEntity(model, ((CComposedMethod)method).Composition.FindMethodOfAParameter(model, parameter));
						}
			}

			return null;
		}

		/// <summary>
		/// True when the referenced entity must be present, which is also the default for typed
		/// parameters and unmatched cases. For entity methods it is false only when the parameter
		/// goes through a relation node whose relation reports FKMandatory() as false.
		/// </summary>
		public bool SourceEntityMandatory(CModel model, CMethod method)
		{
			if (DataType == null)
			{
				if (method.GetType() == typeof(CEntityMethod))
				{
					return (
							RelationName == null ||
							NodeName == null ||
							model.Snapshot.Relations.Find(new CModelFinder(RelationName).FindRelation).FKMandatory()
							);
				}
				else
					if (
					method.GetType() == typeof(CRelationMethod)
					)
					{
						return true;
					}
					else
						if (method.GetType() == typeof(CViewMethod))
						{
							CView view = model.Publish.Views.Find(new CModelFinder(((CViewMethod)method).ViewName).FindView);

							if (AttributeName == null)
								return true;

							return view.ViewAttributes.Find(new CModelFinder(AttributeName).FindViewAttribute).SourceEntityMandatory(model, view);
						}
						else
							if (method.GetType() == typeof(CComposedMethod))
							{
								CParameter parameter = ((CComposedMethod)method).Composition.SourceParameter(model, this);

								if (parameter != null)
									return parameter.SourceEntityMandatory(model, ((CComposedMethod)method).Composition.FindMethodOfAParameter(model, parameter));
							}
			}

			return true;
		}

		/// <summary>
		/// Resolves only for parameters with an AttributeName and a resolvable entity. Entity
		/// methods look the name up among the entity's attributes, view methods let the view
		/// attribute trace its origin, composed methods recurse, and any other kind returns null.
		/// </summary>
		public CAttribute SourceAttribute(CModel model, CMethod method)
		{
			if (AttributeName != null)
			{
				CEntity entity = SourceEntity(model, method);

				if (entity != null)
				{
					if (method.GetType() == typeof(CEntityMethod))
					{
						return entity.Attributes.Find(new CModelFinder(AttributeName).FindAttribute);
					}
					else
						if (method.GetType() == typeof(CViewMethod))
						{
							CView view = model.Publish.Views.Find(new CModelFinder(((CViewMethod)method).ViewName).FindView);
							return view.ViewAttributes.Find(new CModelFinder(AttributeName).FindViewAttribute).SourceAttribute(model, view);
						}
						else
							if (method.GetType() == typeof(CComposedMethod))
							{
								CParameter parameter = ((CComposedMethod)method).Composition.SourceParameter(model, this);
								if (parameter != null)
									return parameter.SourceAttribute(model, ((CComposedMethod)method).Composition.FindMethodOfAParameter(model, parameter));
							}
				}
			}

			return null;
		}

		/// <summary>
		/// Only relation methods resolve directly, and they resolve to the method's own relation
		/// regardless of this parameter's fields.
		/// </summary>
		public CRelation SourceRelation(CModel model, CMethod method)
		{
			if (DataType == null)
			{
				if (method.GetType() == typeof(CRelationMethod))
				{
					return model.Snapshot.Relations.Find(new CModelFinder(((CRelationMethod)method).RelationName).FindRelation);
				}
				else
					if (method.GetType() == typeof(CComposedMethod))
					{
						CParameter parameter = ((CComposedMethod)method).Composition.SourceParameter(model, this);

						if (parameter != null)
							return parameter.SourceRelation(model, ((CComposedMethod)method).Composition.FindMethodOfAParameter(model, parameter));
					}
			}
			return null;
		}

		/// <summary>
		/// Follows composition links down to the innermost parameter. It returns this when the
		/// parameter is typed, the method is not composed, or the composition maps to nothing.
		/// </summary>
		public CParameter SourceParameter(CModel model, CMethod method)
		{
			if (DataType == null &&
				method.GetType() == typeof(CComposedMethod))
			{
				CParameter parameter = ((CComposedMethod)method).Composition.SourceParameter(model, this);

				if (parameter != null)
					return parameter.SourceParameter(model, ((CComposedMethod)method).Composition.FindMethodOfAParameter(model, parameter));
			}

			return this;
		}

		/// <summary>
		/// An explicit type wins. Otherwise, an entity-backed parameter takes its attribute's type,
		/// or dtID when it refers to the entity itself; a relation-backed parameter gets dtID; a
		/// composed method defers to the mapped parameter; anything else yields null.
		/// </summary>
		public EDataType? SourceDataType(CModel model, CMethod method)
		{
			EDataType? dataType = DataType;

			if (dataType != null)
			{
				return DataType;
			}

			if (method != null)
			{
				if (SourceEntity(model, method) != null)
				{
					CAttribute attribute = SourceAttribute(model, method);
					if (attribute != null)
					{
						return attribute.DataType;
					}
					else
						return EDataType.dtID;
				}
				else
					if (SourceRelation(model, method) != null)
					{
						return EDataType.dtID;
					}
					else
						if (method.GetType() == typeof(CComposedMethod))
						{
							CParameter parameter = ((CComposedMethod)method).Composition.SourceParameter(model, this);

							if (parameter != null)
								return parameter.SourceDataType(model, ((CComposedMethod)method).Composition.FindMethodOfAParameter(model, parameter));
						}
			}

			return null;
		}

		public bool? SourceMustExist(CModel model, CMethod method)
		{
			if (DataType == null)
			{
				if (method != null)
				{
					if (SourceEntity(model, method) != null)
					{
						if (SourceEntityMandatory(model, method))
						{
							CAttribute attribute = SourceAttribute(model, method);
							return (attribute != null && attribute.MustExist != null) ? ((bool?)attribute.MustExist) : true;
						}
						else
							return false;
					}
					else
						if (SourceRelation(model, method) != null)
						{
							return true;
						}
						else
							if (method.GetType() == typeof(CComposedMethod))
							{
								CParameter parameter = ((CComposedMethod)method).Composition.SourceParameter(model, this);

								if (parameter != null)
									return parameter.SourceMustExist(model, ((CComposedMethod)method).Composition.FindMethodOfAParameter(model, parameter));
							}
				}
			}
			else
			{
				return MustExist;
			}

			return null;
		}

		/// <summary>
		/// Decides whether the parameter may be omitted. Typed parameters and parameters of custom
		/// or view methods are always optional. In composed methods only a CReturn is optional, and
		/// in relation methods only non-ID parameters are. Entity methods decide by operation.
		/// </summary>
		public bool IsOptional(CModel model, CMethod method)
		{
			if (DataType != null)
			{
				return true;
			}
			else
				if (method.GetType() == typeof(CCustomMethod) ||
					method.GetType() == typeof(CViewMethod))
				{
					return true;
				}
				else
					if (method.GetType() == typeof(CComposedMethod))
					{
						return (this.GetType() == typeof(CReturn));
					}
					else
						if (method.GetType() == typeof(CRelationMethod))
						{
							return !IsID;
						}
						else
							if (method.GetType() == typeof(CEntityMethod))
							{
								CEntityMethod entityMethod = (CEntityMethod)method;
								CAttribute attribute = SourceAttribute(model, method);

								switch (entityMethod.Operation)
								{
									case EOperation.opDelete:
										// For delete, get and set, the plain ID argument (IsID
										// with no attribute and no relation) is required and
										// everything else is optional.
										return IsID && AttributeName == null && RelationName == null && this.GetType() == typeof(CArgument) ? false : true;

									case EOperation.opDownload:
										return false;

									case EOperation.opGet:
										return IsID && AttributeName == null && RelationName == null && this.GetType() == typeof(CArgument) ? false : true;

									case EOperation.opList:
										return true;

									// For new, the plain ID return and every other return are
									// required. An argument is optional when its entity is not
									// mandatory. Otherwise it depends on its attribute, and an
									// argument with no attribute is required.
									case EOperation.opNew:
										if (!(IsID && AttributeName == null && RelationName == null && this.GetType() == typeof(CReturn)))
										{
											if (this.GetType() == typeof(CArgument))
											{
												if (SourceEntityMandatory(model, method))
												{
													if (attribute != null)
													{
														// Optional when MustExist is explicitly false or a
														// default value exists. For example, MustExist true
														// with DefaultValue "0" gives true, while MustExist
														// null with no default gives false.
														return (attribute.MustExist.HasValue ? !attribute.MustExist.Value || !string.IsNullOrEmpty(attribute.DefaultValue) : false) || !string.IsNullOrEmpty(attribute.DefaultValue);
													}
													else
													{
														return false;
													}
												}
												else
													return true;
											}
											else
												return false;
										}
										else
											return false;

									case EOperation.opSet:
										return IsID && AttributeName == null && RelationName == null && this.GetType() == typeof(CArgument) ? false : true;

									case EOperation.opUpload:
										return false;
								}
							}

			// Reached by entity-method operations not listed above, which count as optional.
			return true;
		}

		/// <summary>
		/// Copies every field and returns the target. PostProcess is copied through the getter, so
		/// an unset source leaves the target holding "{0}" explicitly, which its ToXML then writes.
		/// </summary>
		public CParameter CopyTo(CParameter target)
		{
			target.AttributeName = AttributeName;
			target.DataType = DataType;
			target.IsID = IsID;
			target.MustExist = MustExist;
			target.Name = Name;
			target.NodeName = NodeName;
			target.PostProcess = PostProcess;
			target.RelationName = RelationName;
			target.SpecializationName = SpecializationName;
			// Cleared after the setters above marked it, so the copy starts out clean.
			target.Dirty = false;
			return target;
		}
	}

	/// <summary>
	/// Supplies List&lt;CParameter&gt;.Find predicates built from a model, a method and either an
	/// attribute or a view attribute. Each constructor fills only one of the two, so
	/// FindByAttribute needs the attribute constructor and FindByViewAttribute the view-attribute
	/// one.
	/// </summary>
	public class CParameterFinder
	{
		private CModel m_model;
		private CMethod m_method;
		private CAttribute m_attribute;
		private CViewAttribute m_viewAttribute;

		protected CParameterFinder()
		{
		}

		public CParameterFinder(CModel model, CMethod method, CAttribute attribute)
		{
			m_model = model;
			m_method = method;
			m_attribute = attribute;
		}

		public CParameterFinder(CModel model, CMethod method, CViewAttribute viewAttribute)
		{
			m_model = model;
			m_method = method;
			m_viewAttribute = viewAttribute;
		}

		public bool FindByAttribute(CParameter param)
		{
			// Matches only inside an entity method whose exact class name is CEntityMethod. The
			// attribute names must be equal, and the entity owning m_attribute must be the very
			// same object as the method's entity.
			return ((m_method.GetType().Name.CompareTo("CEntityMethod") == 0) &&
					(param.AttributeName != null) &&
					(param.AttributeName.CompareTo(m_attribute.Name) == 0) &&
				   ((object)m_model.Snapshot.Entities.Find(new CModelFinderByRef(m_attribute).FindEntityByAttribute) ==
					(object)m_model.Snapshot.Entities.Find(new CModelFinder((((CEntityMethod)m_method).EntityName)).FindEntity)));
		}

		public bool FindByViewAttribute(CParameter param)
		{
			// Same idea for views: the names must match, and the method's view must be the same
			// object as the view that owns m_viewAttribute.
			if (m_method.GetType().Name.CompareTo("CViewMethod") == 0 &&
				param.AttributeName != null &&
				param.AttributeName.CompareTo(m_viewAttribute.Name) == 0)
			{
				CViewMethod viewMethod = (CViewMethod)m_method;
				return ((object)m_model.Publish.Views.Find(new CModelFinder(viewMethod.ViewName).FindView) ==
						(object)m_model.Publish.Views.Find(new CModelFinderByRef(m_viewAttribute).FindViewByViewAttribute));
			}
			return false;
		}
	}
}
