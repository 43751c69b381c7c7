using System;

namespace LANNENEX.Engine
{
    /// <summary>
    /// Names the model XML element that holds a property and the kind of its value
    /// ("string", "bool", or "set:element" for a list written under that element).
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class CModelPropertyNameAttribute : Attribute
    {
        private string m_name;
        private string m_type;

        public CModelPropertyNameAttribute(string name) : this(name, "string") { }

        public CModelPropertyNameAttribute(string name, string type)
        {
            m_name = name;
            m_type = type;
        }

        public string Name { get { return m_name; } }
        public string Type { get { return m_type; } }
    }
}
