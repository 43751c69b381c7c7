using System;

namespace LANNENEX.Engine
{
	/// <summary>
    /// An implementation of service Rename.Entity. Renames an Entity.
    /// </summary>
	/// <remarks>
	/// Since <see cref="LANNENEX.Engine.CModelException"/> is not serializable, the MOCCA change services will
	/// fail on attempt to call this service in a distributed application.
	/// </remarks>
    public class CRenameEntityEvent : CRenameEvent
    {
		/// <summary>
		/// The parameterless constructor is protected, so only derived types, or code that reaches
		/// non-public constructors, can create this event without an element and a name. Every
		/// event in this file follows the same rule.
		/// </summary>
		protected CRenameEntityEvent()
        {
        }

        /// <summary>
        /// The parameter type limits this event to a CEntity. The element and the new name go
        /// unchanged to the CRenameEvent constructor, and neither is checked here.
        /// </summary>
        public CRenameEntityEvent(CEntity entity, string newName)
            : base(entity, newName)
        {
        }
    };

    /// <summary>
    /// An implementation of service Rename.Relation. Renames a Relation.
    /// </summary>
	/// <remarks>
	/// Since <see cref="LANNENEX.Engine.CModelException"/> is not serializable, the MOCCA change services will
	/// fail on attempt to call this service in a distributed application.
	/// </remarks>
    public class CRenameRelationEvent : CRenameEvent
    {
        protected CRenameRelationEvent()
        {
        }

        /// <summary>
        /// Only a CRelation is accepted. Renaming any other element kind needs its own event class.
        /// </summary>
        public CRenameRelationEvent(CRelation relation, string newName)
            : base(relation, newName)
        {
        }
    };

    /// <summary>
    /// An implementation of service Rename.Specialization. Renames a Specialization.
    /// </summary>
	/// <remarks>
	/// Since <see cref="LANNENEX.Engine.CModelException"/> is not serializable, the MOCCA change services will
	/// fail on attempt to call this service in a distributed application.
	/// </remarks>
    public class CRenameSpecializationEvent : CRenameEvent
    {
        protected CRenameSpecializationEvent()
        {
        }

        public CRenameSpecializationEvent(CSpecialization specialization, string newName)
            : base(specialization, newName)
        {
        }
    }

    /// <summary>
    /// An implementation of service Rename.View. Renames a View.
    /// </summary>
	/// <remarks>
	/// Since <see cref="LANNENEX.Engine.CModelException"/> is not serializable, the MOCCA change services will
	/// fail on attempt to call this service in a distributed application.
	/// </remarks>
    public class CRenameViewEvent : CRenameEvent
    {
        protected CRenameViewEvent()
        {
        }

        public CRenameViewEvent(CView view, string newName)
            : base(view, newName)
        {
        }
    }

    /// <summary>
    /// An implementation of service Rename.Interface. Renames an Interface.
    /// </summary>
	/// <remarks>
	/// Since <see cref="LANNENEX.Engine.CModelException"/> is not serializable, the MOCCA change services will
	/// fail on attempt to call this service in a distributed application.
	/// </remarks>
    public class CRenameInterfaceEvent : CRenameEvent
    {
        protected CRenameInterfaceEvent()
        {
        }

        /// <summary>
        /// The parameter is named interf because interface is a C# keyword.
        /// </summary>
        public CRenameInterfaceEvent(CInterface interf, string newName)
            : base(interf, newName)
        {
        }
    }

    /// <summary>
    /// An implementation of service Rename.Diagram. Renames a Diagram.
    /// </summary>
	/// <remarks>
	/// Since <see cref="LANNENEX.Engine.CModelException"/> is not serializable, the MOCCA change services will
	/// fail on attempt to call this service in a distributed application.
	/// </remarks>
    public class CRenameDiagramEvent : CRenameEvent
    {
        protected CRenameDiagramEvent()
        {
        }

        public CRenameDiagramEvent(CDiagram diagram, string newName)
            : base(diagram, newName)
        {
        }
    }

    /// <summary>
    /// An implementation of service Rename.Node. Renames a Node.
    /// </summary>
	/// <remarks>
	/// Since <see cref="LANNENEX.Engine.CModelException"/> is not serializable, the MOCCA change services will
	/// fail on attempt to call this service in a distributed application.
	/// </remarks>
    public class CRenameNodeEvent : CRenameEvent
    {
        protected CRenameNodeEvent()
        {
        }

        public CRenameNodeEvent(CNode node, string newName)
            : base(node, newName)
        {
        }
    }

	/// <summary>
	/// An implementation of service Rename.Attribute. Renames an Attribute.
	/// </summary>
	/// <remarks>
	/// Since <see cref="LANNENEX.Engine.CModelException"/> is not serializable, the MOCCA change services will
	/// fail on attempt to call this service in a distributed application.
	/// </remarks>
	public class CRenameAttributeEvent : CRenameEvent
	{
		protected CRenameAttributeEvent()
		{
		}

		/// <summary>
		/// Only a CAttribute is accepted here; a CViewAttribute is renamed through
		/// CRenameViewAttributeEvent instead.
		/// </summary>
		public CRenameAttributeEvent(CAttribute element, string newName)
			: base(element, newName)
		{
		}
	}

	/// <summary>
	/// Rename event for a CViewAttribute. It follows the same pattern as the other events: a
	/// protected empty constructor, and a public one that passes the element and the new name to
	/// CRenameEvent.
	/// </summary>
	public class CRenameViewAttributeEvent : CRenameEvent
	{
			protected CRenameViewAttributeEvent()
		{
		}

		public CRenameViewAttributeEvent(CViewAttribute element, string newName)
			: base(element, newName)
		{
		}
	}

	/// <summary>
	/// An implementation of service Rename.Method. Renames a Method.
	/// </summary>
	/// <remarks>
	/// Since <see cref="LANNENEX.Engine.CModelException"/> is not serializable, the MOCCA change services will
	/// fail on attempt to call this service in a distributed application.
	/// </remarks>
	public class CRenameMethodEvent : CRenameEvent
	{
		protected CRenameMethodEvent()
		{
		}

		public CRenameMethodEvent(CMethod method, string newName)
			: base(method, newName)
		{
		}
	}

	/// <summary>
	/// An implementation of service Rename.Return. Renames a Return parameter.
	/// </summary>
	/// <remarks>
	/// Since <see cref="LANNENEX.Engine.CModelException"/> is not serializable, the MOCCA change services will
	/// fail on attempt to call this service in a distributed application.
	/// </remarks>
	public class CRenameReturnEvent : CRenameEvent
	{
		protected CRenameReturnEvent()
		{
		}

		/// <summary>
		/// CReturn and CArgument are separate element kinds, so renaming a return value and
		/// renaming an argument use different events.
		/// </summary>
		public CRenameReturnEvent(CReturn element, string newName)
			: base(element, newName)
		{
		}
	}

	/// <summary>
	/// An implementation of service Rename.Argument. Renames an Argument.
	/// </summary>
	/// <remarks>
	/// Since <see cref="LANNENEX.Engine.CModelException"/> is not serializable, the MOCCA change services will
	/// fail on attempt to call this service in a distributed application.
	/// </remarks>
	public class CRenameArgumentEvent : CRenameEvent
	{
		protected CRenameArgumentEvent()
		{
		}

		public CRenameArgumentEvent(CArgument element, string newName)
			: base(element, newName)
		{
		}
	}

	/// <summary>
	/// An implementation of service Rename.ExtendWith. Renames an ExtendWith parameter.
	/// </summary>
	/// <remarks>
	/// Since <see cref="LANNENEX.Engine.CModelException"/> is not serializable, the MOCCA change services will
	/// fail on attempt to call this service in a distributed application.
	/// </remarks>
	public class CRenameExtendWithEvent : CRenameEvent
	{
		protected CRenameExtendWithEvent()
		{
		}

		/// <summary>
		/// The same CExtendWith element can be renamed with this event or relinked with
		/// CRelinkExtendWithEvent; the two are separate changes.
		/// </summary>
		public CRenameExtendWithEvent(CExtendWith element, string newName)
			: base(element, newName)
		{
		}
	}

	/// <summary>
    /// An implementation of service Rename.Application. Renames an Application.
    /// </summary>
	/// <remarks>
	/// Since <see cref="LANNENEX.Engine.CModelException"/> is not serializable, the MOCCA change services will
	/// fail on attempt to call this service in a distributed application.
	/// </remarks>
    public class CRenameApplicationEvent : CRenameEvent
    {
        protected CRenameApplicationEvent()
        {
        }

        public CRenameApplicationEvent(CApplication application, string newName)
            : base(application, newName)
        {
        }
    }

	/// <summary>
    /// An implementation of service Rename.Index. Renames an Index.
    /// </summary>
	/// <remarks>
	/// Since <see cref="LANNENEX.Engine.CModelException"/> is not serializable, the MOCCA change services will
	/// fail on attempt to call this service in a distributed application.
	/// </remarks>
    public class CRenameIndexEvent : CRenameEvent
    {
		protected CRenameIndexEvent()
        {
        }

		public CRenameIndexEvent(CIndex index, string newName)
			: base(index, newName)
        {
        }
    }

    /// <summary>
    /// An implementation of service Relink.Node. Relinks a Node.
    /// </summary>
	/// <remarks>
	/// Since <see cref="LANNENEX.Engine.CModelException"/> is not serializable, the MOCCA change services will
	/// fail on attempt to call this service in a distributed application.
	/// </remarks>
    public class CRelinkNodeEvent : CRelinkEvent
    {
        protected CRelinkNodeEvent()
        {
        }

        /// <summary>
        /// Relink events derive from CRelinkEvent rather than CRenameEvent. The target entity is
        /// given as a string, not as a CEntity, and goes unchanged to the base constructor.
        /// </summary>
        public CRelinkNodeEvent(CNode element, string newEntity)
            : base(element, newEntity)
        {
        }
    }

	/// <summary>
    /// An implementation of service Relink.ExtendWith. Relinks an ExtendWith.
    /// </summary>
	/// <remarks>
	/// Since <see cref="LANNENEX.Engine.CModelException"/> is not serializable, the MOCCA change services will
	/// fail on attempt to call this service in a distributed application.
	/// </remarks>
    public class CRelinkExtendWithEvent : CRelinkEvent
    {
        protected CRelinkExtendWithEvent()
        {
        }

        /// <summary>
        /// As for nodes, the new entity is passed by name as a string.
        /// </summary>
        public CRelinkExtendWithEvent(CExtendWith element, string newEntity)
            : base(element, newEntity)
        {
        }
    }
}
