using System;
using System.Xml;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using LANNENEX.Engine.Execute;

namespace LANNENEX.Engine
{
    /// <summary>
    /// An attribute with no data type is treated as a string wherever a type is needed: instance
    /// data conversion, validation, filtering and ValueType.
    /// </summary>
    public class CAttribute: CDataModelElement, IDataSource
    {
        /// <summary>
        /// Width and optional scale of a sized type, such as 10,2. Every constructor ends with
        /// Assure, so an instance never holds a width below 1, or a scale without a width or larger
        /// than the width.
        /// </summary>
        public class CDataSize
        {
            #region Constants
            /// <summary>
            /// Width is digits not starting with zero, optionally followed by a comma and a scale
            /// that may be zero, with nothing around them. "10,2" gives group 1 = 10 and group 3 =
            /// 2, while "010", "10," and " 10" do not match.
            /// </summary>
            protected const string m_pattern = @"^([1-9][0-9]*)(,([0-9]+))?$";
            #endregion

            #region MemberVariables
            protected int? m_width = null;
            protected int? m_scale = null;
            #endregion

            #region Properties

            public int? Width { get { return m_width; } }
            public int? Scale { get { return m_scale; } }

            #endregion

            #region Methods
            /// <summary>
            /// Only the width is checked. Assure drops a scale when there is no width, so no width
            /// means the whole size is empty.
            /// </summary>
            public bool IsNull()
            {
                return !Width.HasValue;
            }

            /// <summary>
            /// Only decimal and string types take a size, and a null type gives false. The
            /// instance's own width and scale play no part.
            /// </summary>
            public bool ValidForType(EDataType? dataType)
            {
                return dataType.HasValue && (dataType.Value == EDataType.dtDecimal || dataType.Value == EDataType.dtString);
            }

            /// <summary>
            /// True when this size is at least as large as the required size in each part the
            /// requirement sets. A part the requirement leaves null is ignored, but a set
            /// requirement fails against a null part here. Example: 10,2 fits 8 and 10,2 but not
            /// 8,3 (scale 2 &lt; 3), and an empty size fits only an empty requirement.
            /// </summary>
            public bool Fits(CDataSize size)
            {
                return
                    (
                        !size.m_width.HasValue
                            ||
                        (size.m_width.HasValue && m_width.HasValue && m_width.Value >= size.m_width.Value)
                    )
                    &&
                    (
                        !size.m_scale.HasValue
                            ||
                        (size.m_scale.HasValue && m_scale.HasValue && m_scale.Value >= size.m_scale.Value)
                    );
            }

            /// <summary>
            /// Gives "width" or "width,scale", e.g. "10,2", or the empty string when there is no
            /// width; this is the text ToXML writes and the string constructor parses back.
            /// </summary>
            public override string ToString()
            {
                return Width.HasValue
                    ?
                    (
                        Width.ToString() + (Scale.HasValue ? ("," + Scale.ToString()) : "")
                    )
                    :
                    ""
                ;
            }
            #endregion

            #region Constructors
            public CDataSize()
            {
                Assure();
            }

            /// <summary>
            /// Copies the values into a new object so the two sizes change independently;
            /// CAttribute.CopyFrom relies on this.
            /// </summary>
            public CDataSize(CDataSize dataSize)
            {
                m_width = dataSize.m_width;
                m_scale = dataSize.m_scale;
                Assure();
            }

            public CDataSize(int? width)
            {
                m_width = width;
                Assure();
            }

            public CDataSize(int? width, int? scale)
            {
                m_width = width;
                m_scale = scale;
                Assure();
            }
            
            /// <summary>
            /// This string has to be of the format <m_width>[,<m_scale>]
            /// </summary>
            public CDataSize(string dataSize)
            {
                // Text that does not match, a null string (Regex.Match throws and the exception is
                // swallowed) or a width too big for Int32 leaves both fields null, giving an empty
                // size instead of an error. If only the scale overflows, the width is kept. "5,7"
                // is accepted and Assure then drops the scale, giving 5.
                try
                {                    
                    Match m = Regex.Match(dataSize, m_pattern);

                    // A failed match still reports the pattern's group count, so it is the Success
                    // check that leaves the value null.
                    m_width = (m.Groups.Count < 2 || !m.Groups[1].Success) ? default(int?) : Convert.ToInt32(m.Groups[1].Value);
                    m_scale = (m.Groups.Count != 4 || !m.Groups[3].Success) ? default(int?) : Convert.ToInt32(m.Groups[3].Value);
                }
                catch (Exception)
                {
                }

                Assure();
            }
            /// <summary>
            /// Repairs rather than rejects: a width of 0 or less becomes null, and a scale is
            /// dropped when the width is missing or smaller, e.g. (3, 5) becomes 3 with no scale.
            /// Only the constructors call it, and the fields have no setters, so the invariant then
            /// holds for the object's lifetime.
            /// </summary>
            protected void Assure()
            {
                // m_width must be strictly positive
                if (m_width.HasValue && m_width.Value < 1)
                    m_width = default(int?);

                if (m_scale.HasValue)
                {
                    // if there is no m_width or m_scale is bigger than m_width, m_scale is cleared
                    if (!m_width.HasValue || (m_scale.Value > m_width.Value))
                        m_scale = default(int?);
                }
            }

            /// <summary>
            /// Applies the same rules as the string constructor but reports a problem instead of
            /// repairing it. It returns false for a non-match, a null string, an overflowing number
            /// or a scale above the width, so "5,7" is invalid here though the constructor turns it
            /// into 5.
            /// </summary>
            public static bool IsValid(string dataSize)
            {
                try
                {
                    Match m = Regex.Match(dataSize, m_pattern);

                    if (!m.Success)
                        return false;

                    int? width = (m.Groups.Count < 2 || !m.Groups[1].Success) ? default(int?) : Convert.ToInt32(m.Groups[1].Value);
                    int? scale = (m.Groups.Count != 4 || !m.Groups[3].Success) ? default(int?) : Convert.ToInt32(m.Groups[3].Value);

                    if ((width.HasValue && width.Value < 1) || (scale.HasValue && (!width.HasValue || (scale.Value > width.Value))))
                        return false;
                }
                catch(Exception)
                {
                    return false;
                }

                return true;
            }
            #endregion
        }
        
        #region MemberVariables
        private string m_name = string.Empty;
        private string m_dataTypeAlias = string.Empty;
        /// <summary>
        /// Null means untyped; see the note on the class.
        /// </summary>
        private EDataType? m_dataType = null;
        /// <summary>
        /// Starts as an empty size rather than null, so Size, DataSize and the duplicate check in
        /// FromXML use it without a null test.
        /// </summary>
        private CDataSize m_size = new CDataSize();
        private Boolean? m_mustBeUnique = null;
        private Boolean? m_mustExist = null;
        /// <summary>
        /// Unlike Name and DataTypeAlias, this and the next fields start as null, so in FromXML
        /// even an empty XML element counts as set.
        /// </summary>
        private String m_defaultValue = null;
        private String m_checkConstraint = null;
        private CFKAttribute m_fkAttribute = null;
        private String m_description = null;

        /// <summary>
        /// Maps instance ID to stored value, which may be null. Values hold the form returned by
        /// CConstantValue.ReadData for the attribute's type.
        /// </summary>
        private Dictionary<string, string> m_instances = new Dictionary<string, string>();
        #endregion

        #region Properties
        public override string ToString()
        {
            return Name;
        }

        public string Name { get { return m_name; } set { m_name = value; Dirty = true; } }
        public string DataTypeAlias { get { return m_dataTypeAlias; } set { m_dataTypeAlias = value; Dirty = true; } }
        public EDataType? DataType { get { return m_dataType; } set { m_dataType = value; Dirty = true; } }
        /// <summary>
        /// Width only; the scale is reached through Size.
        /// </summary>
        public int? DataSize { get { return Size.Width; } }
        public CDataSize Size { get { return m_size; } set { m_size = value; Dirty = true; } }
        public Boolean? MustBeUnique { get { return m_mustBeUnique; } set { m_mustBeUnique = value; Dirty = true; } }
        public Boolean? MustExist { get { return m_mustExist; } set { m_mustExist = value; Dirty = true; } }
        public String DefaultValue { get { return m_defaultValue; } set { m_defaultValue = value; Dirty = true; } }
        public String CheckConstraint { get { return m_checkConstraint; } set { m_checkConstraint = value; Dirty = true; } }
        public CFKAttribute FkAttribute { get { return m_fkAttribute; } set { m_fkAttribute = value; Dirty = true; } }
        public String Description { get { return m_description; } set { m_description = value; Dirty = true; } }
        /// <summary>
        /// Only the reference is read-only; adding to or removing from the dictionary goes through
        /// no setter, so it does not set Dirty.
        /// </summary>
        public Dictionary<string, string> Instances { get { return m_instances; } }
        #endregion

        #region Methods
        /// <summary>
        /// Asks the current size whether the current DataType accepts a size, so the answer depends
        /// only on the type.
        /// </summary>
        public bool MayHaveSize()
        {
            return Size.ValidForType(DataType);
        }

        /// <summary>
        /// Compares field by field. Deleted and Instances are not compared, so two attributes that
        /// differ only in instance values or deletion state count as equal. Name, alias, default
        /// and check use culture-sensitive CompareTo. A null Description and an empty one count as
        /// equal. The foreign key is compared through its own IsEqual.
        /// </summary>
        public bool IsEqual(CAttribute compareTo)
        {
            if
            (
                Name.CompareTo(compareTo.Name) == 0
                &&
                DataTypeAlias.CompareTo(compareTo.DataTypeAlias) == 0
                &&
                (Size.Width == null && compareTo.Size.Width == null || (Size.Width != null && compareTo.Size.Width != null && Size.Width.Value == compareTo.Size.Width.Value))
                &&
                (Size.Scale == null && compareTo.Size.Scale == null || (Size.Scale != null && compareTo.Size.Scale != null && Size.Scale.Value == compareTo.Size.Scale.Value))
                &&
                DataType == compareTo.DataType
                &&
                MustBeUnique == compareTo.MustBeUnique
                &&
                MustExist == compareTo.MustExist
                &&
                (
                    DefaultValue == null && compareTo.DefaultValue == null
                    ||
                    (
                        DefaultValue != null && compareTo.DefaultValue != null
                        &&
                        DefaultValue.CompareTo(compareTo.DefaultValue) == 0
                    )
                )
                && 
                (
                    CheckConstraint == null && compareTo.CheckConstraint == null
                    ||
                    (
                        CheckConstraint != null && compareTo.CheckConstraint != null
                        &&
                        CheckConstraint.CompareTo(compareTo.CheckConstraint) == 0
                    )
                )
                && 
                (
                    FkAttribute == null && compareTo.FkAttribute == null
                    ||
                    (
                        FkAttribute != null && compareTo.FkAttribute != null
                        &&
                        FkAttribute.IsEqual(compareTo.FkAttribute)
                    )
                )
                &&
                (
                    (string.IsNullOrEmpty(Description) && string.IsNullOrEmpty(compareTo.Description))
                    ||
                    string.Compare(Description, compareTo.Description) == 0
                )
            )
                return true;
            return false;
        }

        /// <summary>
        /// Fills an attribute from a lannenex:attribute element and rejects any field that occurs
        /// twice. The duplicate checks rely on the fields still holding their initial values, so it
        /// is meant for a freshly constructed attribute.
        /// </summary>
        public override void FromXML(CXmlReader reader, XmlNode node)
        {
            // Rejects any node other than a lannenex:attribute element before any field is
            // touched.
            if (node.Name.CompareTo("lannenex:attribute") != 0 || node.NodeType != XmlNodeType.Element)
                throw new CModelException(GetType().Name + ": node of wrong type: " + node.NodeType + " " + node.Name);

            // Only element children are read; text, whitespace and XML comments between them are
            // skipped.
            foreach (XmlNode subNode in node.ChildNodes)
            {
                if (subNode.NodeType == XmlNodeType.Element)
                {
                    switch (subNode.Name)
                    {
                        case "lannenex:name":
                            // Name starts as the empty string, so an empty lannenex:name does not
                            // count as set and a later lannenex:name is accepted.
                            if (Name != string.Empty)
                                throw new CModelException(GetType().Name + ": multiple occurances of " + subNode.Name + " in " + node.Name + "!");
                            Name = subNode.InnerText;
                            break;
                        case "lannenex:dataTypeAlias":
                            // An empty alias reads as unset, so an empty alias element may be
                            // followed by another.
                            if (!string.IsNullOrEmpty(DataTypeAlias))
                                throw new CModelException(GetType().Name + ": multiple occurances of " + subNode.Name + " in " + node.Name + "!");
                            DataTypeAlias = subNode.InnerText;
                            break;
                        case "lannenex:dataType":
                            if (DataType != null)
                                throw new CModelException(GetType().Name + ": multiple occurances of " + subNode.Name + " in " + node.Name + "!");
                            DataType = EDataTypeInnerText(subNode);
                            break;
                        case "lannenex:dataSize":
                            // IsNull looks only at the width, so a dataSize whose text failed to
                            // parse leaves Size empty and a second dataSize is then accepted; e.g.
                            // "abc" followed by "10,2" gives 10,2.
                            if (!Size.IsNull())
                                throw new CModelException(GetType().Name + ": multiple occurances of " + subNode.Name + " in " + node.Name + "!");
                            // Parsed leniently through the string constructor, so bad text gives
                            // an empty size rather than an exception.
                            Size = new CDataSize(subNode.InnerText);
                            break;
                        case "lannenex:mustBeUnique":
                            if (MustBeUnique != null)
                                throw new CModelException(GetType().Name + ": multiple occurances of " + subNode.Name + " in " + node.Name + "!");
                            MustBeUnique = BoolInnerText(subNode);
                            break;
                        case "lannenex:mustExist":
                            if (MustExist != null)
                                throw new CModelException(GetType().Name + ": multiple occurances of " + subNode.Name + " in " + node.Name + "!");
                            MustExist = BoolInnerText(subNode);
                            break;
                        case "lannenex:default":
                            if (DefaultValue != null)
                                throw new CModelException(GetType().Name + ": multiple occurances of " + subNode.Name + " in " + node.Name + "!");
                            DefaultValue = subNode.InnerText;
                            break;
                        case "lannenex:check":
                            if (CheckConstraint != null)
                                throw new CModelException(GetType().Name + ": multiple occurances of " + subNode.Name + " in " + node.Name + "!");
                            CheckConstraint = subNode.InnerText;
                            break;
                        case "lannenex:fkAttribute":
                            if (FkAttribute != null)
                                throw new CModelException(GetType().Name + ": multiple occurances of " + subNode.Name + " in " + node.Name + "!");
                            // The nested element is parsed by CFKAttribute.FromXML on a new
                            // object, and the object is assigned first so the duplicate check sees
                            // it.
                            FkAttribute = new CFKAttribute();
                            FkAttribute.FromXML(reader, subNode);
                            break;
                        case "lannenex:description":
                            if (Description != null)
                                throw new CModelException(GetType().Name + ": multiple occurances of " + subNode.Name + " in " + node.Name + "!");
                            Description = subNode.InnerText;
                            break;
                        // Deleted has no duplicate check; a later lannenex:deleted overrides an
                        // earlier one.
                        case "lannenex:deleted":
                            Deleted = BoolInnerText(subNode);
                            break;
                        case "lannenex:instance":
                            {
                                // ID and Value are local to each lannenex:instance, so every
                                // instance element is parsed on its own and the duplicate checks
                                // below apply within one instance.
                                string ID = null;
                                string Value = null;
                                foreach (XmlNode iNode in subNode.ChildNodes)
                                {
                                    if (iNode.NodeType == XmlNodeType.Element)
                                    {
                                        switch (iNode.Name)
                                        {
                                            case "lannenex:ID":
                                                if (ID != null)
                                                    throw new CModelException(GetType().Name + ": multiple occurances of " + iNode.Name + " in " + subNode.Name + "!");
                                                ID = iNode.InnerText;
                                                break;
                                            case "lannenex:data":
                                                if (Value != null)
                                                    throw new CModelException(GetType().Name + ": multiple occurances of " + iNode.Name + " in " + subNode.Name + "!");
                                                // The data is read with the attribute's type, so
                                                // lannenex:dataType must come before any lannenex:instance
                                                // in the XML; otherwise the value is read as a
                                                // string.
                                                Value = new CConstantValue(DataType == null ? EDataType.dtString : DataType.Value).ReadData(iNode.InnerText);
                                                break;
                                            default:
                                                reader.Raise(GetType().Name + ": unknown element " + iNode.Name + " in " + subNode.Name + "!");
                                                break;
                                        }
                                    }
                                }
                                // An instance without lannenex:data is stored with a null value, while
                                // an instance without lannenex:ID is rejected.
                                if (ID == null)
                                    throw new CModelException(GetType().Name + ": lannenex:ID not specified!");
                                // Checked here so that a repeated ID raises CModelException;
                                // Dictionary.Add would throw ArgumentException instead.
                                if (Instances.ContainsKey(ID))
                                    throw new CModelException(GetType().Name + ": multiple occurances of instance lannenex:ID = '" + ID + "'!");
                                Instances.Add(ID, Value);
                            }
                            break;
                        default:
                            reader.Raise(GetType().Name + ": unknown element " + subNode.Name + " in " + node.Name + "!");
                            break;
                    }
                }
            }
            // Checked after the loop, so the order of the child elements does not affect these
            // rules.
            if (Name == string.Empty)
                throw new CModelException(GetType().Name + ": element lannenex:name missing or empty");
            // Type-dependent specifiers need a data type. Alias, description, foreign key and
            // instances are allowed without one.
            if
            (
                DataType == null
                &&
                (
                    DataSize != null
                    || MustBeUnique != null
                    || MustExist != null
                    || DefaultValue != null
                    || CheckConstraint != null
                )
            )
                throw new CModelException(GetType().Name + ": attribute has specifiers but no datatype!");

            // The setters set Dirty while the fields were filled; clearing it here marks the
            // loaded state as unchanged.
            Dirty = false;
        }

        /// <summary>
        /// Writes the elements in a fixed order. Name and alias are always present, the alias
        /// possibly empty, and the other optional elements appear only when set, so reading the
        /// output back passes FromXML's duplicate checks.
        /// </summary>
        public override void ToXML(CXmlWriter writer)
        {
            writer.WriteStartElement("lannenex:attribute");

            // <lannenex:name>
            writer.WriteElementString("lannenex:name", Name);

            // <lannenex:dataTypeAlias>
            writer.WriteElementString("lannenex:dataTypeAlias", DataTypeAlias);

            // <lannenex:dataType>
            if (DataType != null)
                writer.WriteElementString("lannenex:dataType", StringEDataType(DataType));

            // <lannenex:dataSize>
            if (!Size.IsNull())
                writer.WriteElementString("lannenex:dataSize", Size.ToString());

            // <lannenex:mustBeUnique>
            if (MustBeUnique != null)
                writer.WriteElementString("lannenex:mustBeUnique", MustBeUnique.ToString());

            // <lannenex:mustExist>
            if (MustExist != null)
                writer.WriteElementString("lannenex:mustExist", MustExist.ToString());

            // <lannenex:default>
            if (DefaultValue != null)
                writer.WriteElementString("lannenex:default", DefaultValue);

            // <lannenex:check>
            if (CheckConstraint != null)
                writer.WriteElementString("lannenex:check", CheckConstraint);

            // <lannenex:fkAttribute>
            if (FkAttribute != null)
                FkAttribute.ToXML(writer);

            // <lannenex:description>
            if (Description != null)
                writer.WriteElementString("lannenex:description", Description);

            // <lannenex:deleted>
            if (Deleted)
                writer.WriteElementString("lannenex:deleted", Deleted.ToString());

            // <lannenex:instance>       
            foreach (KeyValuePair<string,string> instance in Instances)
            {
                // Instances are written in the dictionary's enumeration order. An instance with a
                // null value gets only an ID element, which FromXML reads back as null; any other
                // value passes through CConstantValue.WriteData for the attribute's type.
                writer.WriteStartElement("lannenex:instance");
                
                // <lannenex:ID>
                writer.WriteElementString("lannenex:ID", instance.Key);

                // <lannenex:data>
                if (instance.Value != null)
                    writer.WriteElementString("lannenex:data", new CConstantValue(DataType == null ? EDataType.dtString : DataType.Value).WriteData(instance.Value));

                writer.WriteEndElement();
            }
            writer.WriteEndElement();

            // What was written now matches the in-memory state, so the element is marked clean.
            Dirty = false;
        }

        /// <summary>
        /// When an alias is set, it replaces the type display, and a size in brackets is shown only
        /// for the type named "string", with width only. An unset MustExist is shown as allowing
        /// NULL. Default, check and description are passed through writer.Encode.
        /// </summary>
        public override void ToDocument(CHtmlWriter writer)
        {
            writer.WriteLine("<div class=\"attribute\">");                                       // <attribut>

            writer.WriteLine("<div class=\"attributeDefinition\">");                            // <attribute definition>

            if (!string.IsNullOrEmpty(DataTypeAlias))
                writer.Write("<span class=\"attributeAlias\">" + DataTypeAlias + "</span>");
            else
                if (DataType != null)
                {
                    writer.Write("<span class=\"attributeDataType\">" + StringEDataType(DataType) + "</span>");

                    if (StringEDataType(DataType).CompareTo("string") == 0 && DataSize != null)
                        writer.Write("<span class=\"attributeSize\">[" + DataSize.ToString() + "]</span>");
                }

            if (MustBeUnique != null && MustBeUnique == true)
                writer.Write(", must be <span class=\"attributeUnique\">UNIQUE</span>");

            if (MustExist != null && MustExist == true)
                writer.Write(", must be <span class=\"attributeNotNull\">NOT NULL</span>");
            else
                writer.Write(", allows <span class=\"attributeNull\">NULL</span>");

            writer.WriteLine("</div>");                                                         // </attribute definition>

            if (FkAttribute != null)
                FkAttribute.ToDocument(writer);

            if (DefaultValue != null)
                writer.Write("<div class=\"attributeDefaultValue\">Default is: <code class=\"attributeDefaultValueCode\">" + writer.Encode(DefaultValue) + "</code></div>");

            if (CheckConstraint != null)
                writer.Write("<div class=\"attributeConstrained\">Constrained by: <code class=\"attributeConstrainedCode\">" + writer.Encode(CheckConstraint) + "</code></div>");

            if (Description != null)
                writer.Write("<div class=\"attributeDescription\">" + writer.Encode(Description) + "</div>");

            writer.WriteLine("</div>");                                                         // </attribut>
        }
        #endregion

        #region Constructors
        public CAttribute()
            : base()
        {
        }

        /// <summary>
        /// Fills the fields through CopyFrom, whose setters mark the new attribute dirty.
        /// </summary>
        public CAttribute(CAttribute copy)
        {
            CopyFrom(copy);
        }

        /// <summary>
        /// Returns this so calls can be chained. Size and FkAttribute are copied into new objects,
        /// so the two attributes share neither; the instance entries are added into this
        /// attribute's own dictionary. Instances.Add throws ArgumentException if this attribute
        /// already holds one of copy's IDs, so the target should be a fresh attribute.
        /// </summary>
        public CAttribute CopyFrom(CAttribute copy)
        {
            Name = copy.Name;
            DataTypeAlias = copy.DataTypeAlias;
            DataType = copy.DataType;
            Size = new CDataSize(copy.Size);
            MustBeUnique = copy.MustBeUnique;
            MustExist = copy.MustExist;
            DefaultValue = copy.DefaultValue;
            CheckConstraint = copy.CheckConstraint;

            if (copy.FkAttribute != null)
                FkAttribute = new CFKAttribute(copy.FkAttribute);
            else
                FkAttribute = null;
            Deleted = copy.Deleted;

            foreach (KeyValuePair<string,string> instance in copy.Instances)
                Instances.Add(instance.Key, instance.Value);

            Description = copy.Description;

            return this;
        }
        #endregion

        public CAttribute Rename(CModel model, CEntity owner, string newName)
        {
            throw new CModelException("CAttribute.Rename method not implemented!");
        }

        #region Checkers
        /// <summary>
        /// Validates proposed values before they are stored. instances lists the IDs to check, and
        /// changes maps IDs to proposed values, null allowed. Three passes run in this order, and
        /// each throws on the first failure: a type check of the changed values, then not-null when
        /// MustExist is true, then uniqueness when MustBeUnique is true.
        /// </summary>
        public void CheckInstances(List<string> instances, Dictionary<string, string> changes)
        {
            // Only listed IDs that also appear in changes are type-checked; a null fails here only
            // through IsAValidValue, that is when MustExist is true.
            foreach (string instance in instances)
                if (changes.ContainsKey(instance) && !IsAValidValue(changes[instance]))
                {
                    if (changes[instance] == null)
                        throw new CInstanceInvalidDataTypeException(GetType().Name + ": Attribute '" + Name + "' of instance '" + instance + "' cannot have value null!");
                    else
                        throw new CInstanceInvalidDataTypeException(GetType().Name + ": Attribute '" + Name + "' of instance '" + instance + "' is of type '" + DataType.ToString() + "' and cannot have value '" + changes[instance] + "'!");
                }

            // A listed ID that is not in changes falls back to its stored value, so an instance
            // with no stored entry fails even if its value was not changed.
            if (MustExist != null && MustExist == true)
                foreach (string instance in instances)
                    if (changes.ContainsKey(instance))
                    {
                        if (changes[instance] == null)
                            throw new CInstanceMustExistException(GetType().Name + ": Attribute '" + Name + "' of instance '" + instance + "' must exist (not null)!");
                    }
                    else
                        if (!Instances.ContainsKey(instance) || Instances[instance] == null)
                            throw new CInstanceMustExistException(GetType().Name + ": Attribute '" + Name + "' of instance '" + instance + "' must exist (not null)!");

            // Each listed ID's effective value (the proposed one if present, else the stored one)
            // is normalised by InvariantValue and compared with every other changed value and
            // every other stored value; null values never collide. Example: instances [a], changes
            // {a: "5"} and stored {b: "5"} throws for a against b, while stored {a: "5"} alone
            // passes because the same key is skipped.
            if (MustBeUnique != null && MustBeUnique == true)
                foreach (string instance in instances)
                {
                    string thisValue = InvariantValue(changes.ContainsKey(instance) ? changes[instance] : (Instances.ContainsKey(instance) ? Instances[instance] : null));
                    if (thisValue == null)
                        continue;
                    foreach (KeyValuePair<string,string> change in changes)
                        if (change.Key.CompareTo(instance) != 0 && String.Compare(InvariantValue(change.Value), thisValue) == 0)
                            throw new CInstanceMustBeUniqueException(GetType().Name + ": Attribute '" + Name + "' of instance '" + instance + "' must be unique! Collides with instance '" + change.Key + "'.");
                    foreach (KeyValuePair<string,string> item in Instances)
                        if (item.Key.CompareTo(instance) != 0 && String.Compare(InvariantValue(item.Value), thisValue) == 0)
                            throw new CInstanceMustBeUniqueException(GetType().Name + ": Attribute '" + Name + "' of instance '" + instance + "' must be unique! Collides with instance '" + item.Key + "'.");
                }

        }


        /// <summary>
        /// Passes a non-null value through CConstantValue.WriteData for the attribute's type, so
        /// uniqueness compares that written form rather than the raw text; null stays null.
        /// </summary>
        protected string InvariantValue(string v)
        {
            if (v == null)
                return null;
            return new CConstantValue(DataType == null ? EDataType.dtString : DataType.Value).WriteData(v);
        }
        #endregion



        #region IDataSource Members

        /// <summary>
        /// An untyped attribute reports string, matching the fallback used by the other members.
        /// </summary>
        public EDataType ValueType
        {
            get
            {
                return m_dataType == null ? EDataType.dtString : m_dataType.Value;
            }
        }

        /// <summary>
        /// Instance IDs with no entry and entries stored as null both read as null.
        /// </summary>
        public string ValueOf(string instanceID)
        {
            // An ID that has no stored value reads as null.
            string value;
            return Instances.TryGetValue(instanceID, out value) ? value : null;
        }

        /// <summary>
        /// Builds a comparison of this attribute, as a data source, against the constant filter,
        /// and lets CFilterSet apply it to filterSet. The comparer and the constant both use the
        /// attribute's type (string when untyped), and notOperator is passed on to CComparer.
        /// </summary>
        public List<string> Filter(List<string> filterSet, bool notOperator, EFilterOperation compareOperator, string filter)
        {
            return new CFilterSet(
                new COperatorComparsion(
                    this,
                    new CComparer(notOperator, compareOperator, DataType == null ? EDataType.dtString : DataType.Value),
                    new CConstantValue(DataType == null ? EDataType.dtString : DataType.Value, filter)
                )
            ).Filter(filterSet);
        }

        /// <summary>
        /// A null is valid unless MustExist is true. A non-null value is tested by converting it to
        /// the attribute's type and discarding the result, and any exception means invalid. For an
        /// int attribute, "12" is valid while "1.5" and "" are not. Strings, and any type without a
        /// case here, always pass.
        /// </summary>
        public bool IsAValidValue(string value)
        {
            if ((MustExist != null && MustExist == true) && value == null)
                return false;

            if (value == null)
                return true;

            try
            {
                switch (DataType == null ? EDataType.dtString : DataType.Value)
                {
                    case EDataType.dtInt:
                        Convert.ToInt64(value);
                        break;
                    // The float, decimal and date conversions follow the current culture's number
                    // and date formats.
                    case EDataType.dtFloat:
                        Convert.ToDouble(value);
                        break;
                    case EDataType.dtDecimal:
                        Convert.ToDecimal(value);
                        break;
                    case EDataType.dtDateTime:
                        Convert.ToDateTime(value);
                        break;
                    case EDataType.dtBool:
                        BoolText(value);
                        break;
                    case EDataType.dtString:
                        break;
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        #endregion

        #region IDataSource Members
        public bool AggregatedValue()
        {
            return false;
        }
        #endregion

        #region CModelElement overrides

        /// <summary>
        /// Finds the entity in the model's snapshot whose Attributes list holds this exact object,
        /// matched by reference rather than IsEqual, and caches it in m_parent. Once cached, the
        /// parent is returned without searching again. If no entity holds the attribute, null is
        /// returned and the search repeats on the next call.
        /// </summary>
        public override CModelElement GetParent(CModel model)
        {
            if (m_parent == null)
            {
                foreach (CEntity entity in model.Snapshot.Entities)
                    if (entity.Attributes.Find(delegate(CAttribute a) { return ReferenceEquals(a, this); }) != null)
                    {
                        m_parent = entity;
                        return m_parent;
                    }
            }

            return m_parent;
        }

        /// <summary>
        /// The foreign key keeps its own dirty flag, so a change made directly on it shows here
        /// even though FkAttribute's setter was not called.
        /// </summary>
        public override bool IsDirty()
        {
            return base.IsDirty() || (FkAttribute != null && FkAttribute.IsDirty());
        }
        #endregion
    }
}
