/*
 * Describes a base model, shown as "Imported from model": its name, GUID, sequence number, and an
 * optional time stamp and hint. These are read from and written to a lannenex:base element and
 * rendered as a key-value table. Name, GUID and sequence number are required both when reading and
 * when writing. GetParent finds the owning model info lazily by checking whether the model's
 * ModelInfo.Base is this object.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Globalization;
using System.Net;

namespace LANNENEX.Engine
{

    public class CModelBase : CModelElement
    {
        string m_name = "";
        string m_guid = "";
        /// <summary>
        /// -1 means not set, and reading or writing rejects a base still at -1; 0 is a valid value.
        /// </summary>
        int m_sequenceNumber = -1;
        string m_timeStamp = null;
        /// <summary>
        /// When null, no hint element is written.
        /// </summary>
        string m_hint = null;

        public string Name {
			get { return m_name; }
			set { m_name = value; Dirty=true;}
		}
        public string Guid {
			get { return m_guid; }
			set { m_guid = value; Dirty=true;}
		}
        public int SequenceNumber {
			get { return m_sequenceNumber; }
			set { m_sequenceNumber = value; Dirty=true;}
		}
        public string TimeStamp {
			get { return m_timeStamp; }
			set { m_timeStamp = value; Dirty=true;}
		}
        public string Hint {
			get { return m_hint; }
			set { m_hint = value; Dirty=true;}
		}
        
        /// <summary>
        /// The node must be an element named lannenex:base. Name and GUID throw on a repeat that
        /// follows a non-empty value, while sequence number, time stamp and hint keep their last
        /// occurrence. Dirty is cleared at the end because the setters set it.
        /// </summary>
        public override void FromXML(CXmlReader reader, System.Xml.XmlNode node) {

            if(node.Name.CompareTo("lannenex:base") != 0 || node.NodeType != System.Xml.XmlNodeType.Element){
                throw new CModelException(this.GetType().Name+": node of wrong type: "+node.NodeType.ToString()+ " " +node.Name);
            }
            foreach(System.Xml.XmlNode child in node.ChildNodes){
                if (child.NodeType == System.Xml.XmlNodeType.Element){

                    switch (child.Name) {
                    case "lannenex:name":
                        if (this.Name != "") {
                            throw new CModelException(this.GetType().Name + ": multiple occurances of "+child.Name+" in " +node.Name+"!");
                        }
                        Name = child.InnerText;
                        break;
                    case "lannenex:guid":
                        if (this.Guid != "") {
                            throw new CModelException(this.GetType().Name + ": multiple occurances of "+child.Name+" in " +node.Name+"!");
                        }
                        Guid = child.InnerText;
                        break;
                    case "lannenex:sequenceNumber":
                        try {
                            // Text such as "12a", or a number beyond the int range, makes the
                            // conversion throw; the error is wrapped in a CModelException.
                            SequenceNumber = System.Convert.ToInt32(child.InnerText);
                        } catch (Exception e) {
                            throw new CModelException(this.GetType().Name + ": model base sequence number not an integer!", e);
                        }
                        break;
                    case "lannenex:timeStamp":
                        TimeStamp = child.InnerText;
                        break;
                    case "lannenex:hint":
                        Hint = child.InnerText;
                        break;
                    default:
                        reader.Raise(this.GetType().Name + ": unknown element " +child.Name+" in " +node.Name+"!");
                        break;
                    }
                }
            }
            if (Name == string.Empty) {
                throw new CModelException(this.GetType().Name + ": model base has no name!");
            }
            if (Guid == string.Empty) {
                throw new CModelException(this.GetType().Name + ": model base has no GUID!");
            }
            if (SequenceNumber == -1) {
                throw new CModelException(this.GetType().Name + ": model base has no sequence number!");
            }
            this.Dirty = false;
        }

        /// <summary>
        /// Runs the same required-field checks as FromXML before writing anything, so a failure
        /// leaves no half-written element.
        /// </summary>
        public override void ToXML(CXmlWriter writer) {
            if (Name == string.Empty) {
                throw new CModelException(this.GetType().Name + ": model base has no name!");
            }
            if (Guid == string.Empty) {
                throw new CModelException(this.GetType().Name + ": model base has no GUID!");
            }
            if (SequenceNumber == -1) {
                throw new CModelException(this.GetType().Name + ": model base has no sequence number!");
            }

            writer.WriteStartElement("lannenex:base");
            writer.WriteElementString("lannenex:name",this.Name);
            writer.WriteElementString("lannenex:guid",this.Guid);
            writer.WriteElementString("lannenex:sequenceNumber",this.SequenceNumber.ToString());
            writer.WriteElementString("lannenex:timeStamp",this.TimeStamp ?? DateTime.Now.ToString("s",CultureInfo.InvariantCulture));
            if (Hint != null) {
                writer.WriteElementString("lannenex:hint",this.Hint);
            }
            writer.WriteEndElement();
            this.Dirty = false;
        }

        public override void ToDocument(CHtmlWriter writer) {
            
            // The values are HTML-encoded; the sequence number needs no encoding.
            Dictionary<string, string> pairs = new Dictionary<string, string>();
            pairs.Add("Model:",WebUtility.HtmlEncode(Name ?? string.Empty));
            pairs.Add("GUID:", WebUtility.HtmlEncode(Guid ?? string.Empty));
            pairs.Add("Seq#:",SequenceNumber.ToString());
            pairs.Add("At:", WebUtility.HtmlEncode(TimeStamp ?? DateTime.Now.ToString("s",CultureInfo.InvariantCulture)));
            writer.WriteKeyValueTable("<b>Imported from model</b>",pairs);
        }

        /// <summary>
        /// The parent is cached once found. When this object is not the model's Base, the cached
        /// value, which is null until it is found, is returned.
        /// </summary>
        public override CModelElement GetParent(CModel model) {
            if (m_parent == null) {
                if (model.ModelInfo.Base == this) {
                    m_parent = model.ModelInfo;
                    return m_parent;
                }
            }
            return m_parent;
        }
   }

}
