/*
 * Holds the name parts used to build a method name: view, entity, attribute, method, index and
 * primary-key node, plus the operation. Every string starts empty rather than null, and the
 * operation starts as opUnknown, so a caller only sets the parts it needs.
 */
using System;
using LANNENEX.Engine;
using SysIO = System.IO;

namespace LANNENEX.Engine
{
    public class CMethodNamingArgs
    {
        private string m_view = String.Empty;
        public string View
        {
            get { return m_view; }
            set { m_view = value; }
        }

        private string m_entity = String.Empty;
        public string Entity
        {
            get { return m_entity; }
            set { m_entity = value; }
        }

        private string m_attribute = String.Empty;
        public string Attribute
        {
            get { return m_attribute; }
            set { m_attribute = value; }
        }

        private string m_method = String.Empty;
        public string Method
        {
            get { return m_method; }
            set { m_method = value; }
        }

        private string m_index = String.Empty;
        public string Index
        {
            get { return m_index; }
            set { m_index = value; }
        }

        /// <summary>
        /// This stays opUnknown until a caller sets the operation.
        /// </summary>
        private EOperation m_operation = EOperation.opUnknown;
        public EOperation Operation
        {
            get { return m_operation; }
            set { m_operation = value; }
        }

        private string m_pknode = String.Empty;
        public string PkNode
        {
            get { return m_pknode; }
            set { m_pknode = value; }
        }

        public CMethodNamingArgs()
        {
        }
    }    
};
