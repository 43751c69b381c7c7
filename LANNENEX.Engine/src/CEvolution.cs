/*
 * Holds one recorded change to a model: a sequence number, a time stamp and the XML it was loaded
 * from. Subclasses override Evolve and HasEffect. CompareSeqNo orders evolutions ascending by
 * sequence number, and GetParent finds the owning model by reference.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Globalization;

namespace LANNENEX.Engine
{
	public class CEvolution : CModelElement
	{
        // Implementation
        private int? m_sequenceNumber;
        private string m_timeStamp;
        private string m_xml;

		// Construction
		public CEvolution()
			: base()
		{
			// The "s" format with the invariant culture gives a sortable, culture-independent
			// local time of the form yyyy-MM-ddTHH:mm:ss.
			m_timeStamp		= DateTime.Now.ToString("s", CultureInfo.InvariantCulture);
		}

		public CEvolution(CEvolution copyFrom)
			: base ( )
		{
			// An unset source number is copied as 0, which still counts as set. Xml is not copied
			// and stays null.
			SequenceNumber = copyFrom.SequenceNumber;
			TimeStamp      = copyFrom.TimeStamp;
		}

        // Properties
        public int SequenceNumber
        {
            get
            {
				// An unset number reads as 0.
				return (m_sequenceNumber == null) ? 0 : m_sequenceNumber.GetValueOrDefault();
            }

			set
			{
                m_sequenceNumber = value;
			}
		}

        public string TimeStamp
        {
            get
            {
				return (m_timeStamp);
            }

            set
            {
				m_timeStamp = value;
			}
		}

		public string Xml
		{
			get
			{
				return (m_xml);
			}
		}

        // Operations
        public override void FromXML(CXmlReader reader, XmlNode parentNode)
        {
            // Parse the XML sub-tree to populate this CEvolution
            if (m_sequenceNumber != null )
            {
                // Any earlier assignment, including through the setter or the copy constructor,
                // makes the number non-null, so loading works only on a fresh instance.
                throw new CModelException(this.GetType().Name + ": operation sequence number ambiguity!");
            }
            foreach (XmlNode childNode in parentNode.ChildNodes)
            {
                if (childNode.NodeType != XmlNodeType.Element)
                {
                    continue;
                }

                switch (childNode.Name)
                {
                    case "lannenex:sequenceNumber":
                        try
                        {
                            // Empty or non-numeric text, or a value beyond the int range, makes
                            // Convert throw. That error is wrapped as a CModelException.
                            m_sequenceNumber = Convert.ToInt32(childNode.InnerText);
                        }
                        catch (Exception e)
                        {
                            throw new CModelException(this.GetType().Name + ": sequence number not an integer!", e);
                        }
                        break;

                    case "lannenex:timeStamp":
                        m_timeStamp = childNode.InnerText;
                        break;
                }
            }

            // The sequence number is mandatory. A missing timeStamp keeps the value set by the
            // constructor.
            if (m_sequenceNumber == null )
            {
                throw new CModelException(this.GetType().Name + ": operation sequence number not specified!");
            }

            // The whole source element, including unknown children, is kept as text for later use.
            m_xml = parentNode.OuterXml;
        }

        public override void ToXML(CXmlWriter writer)
        {
            writer.WriteElementString("lannenex:sequenceNumber", m_sequenceNumber.ToString());
            writer.WriteElementString("lannenex:timeStamp", m_timeStamp);
        }

        public virtual void Evolve(CModel modelBeforeChange)
        {
        }

		public virtual bool HasEffect( CModel model )
		{
			return true;
		}

		public static int CompareSeqNo(CEvolution left, CEvolution right)
        {
            // Returns 1, 0 or -1 for ascending order, the shape List.Sort expects from a
            // Comparison delegate.
            return (left.SequenceNumber > right.SequenceNumber) ? 1 : (left.SequenceNumber == right.SequenceNumber) ? 0 : -1;
        }

		public override CModelElement GetParent(CModel model)
		{
			// The parent is resolved lazily, by searching the model's evolutions for this exact
			// instance, and cached once found. An instance not in the list keeps a null parent.
			if(m_parent == null && model.Evolutions.Find(delegate(CEvolution e) { return (object.ReferenceEquals(e, this)); }) != null)
			{
				m_parent			= model;
			}
			return m_parent;
		}
	}
}
