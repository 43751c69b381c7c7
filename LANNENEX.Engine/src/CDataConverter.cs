/*
 * Static helpers that turn XML inner text into booleans, data types, flow-control values, integers
 * and string lists, plus a reverse mapping from a data type to its text. Unrecognised text throws
 * CModelException, except in two cases: flow control falls back to None, and list splitting
 * accepts any text.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace LANNENEX.Engine
{
    public class /*#2100. */ CDataConverter
    {   
        public static /*#3100. */ bool BoolInnerText(XmlNode n)
        {   
            // Lowercases before matching, so "Yes", "TRUE" or "Off" are accepted. There is no
            // trimming, so " yes" with a leading space throws.
            return BoolText(n.InnerText.ToLower());
        }
        
        /// <summary>
        /// The comparison is case-sensitive, so callers must pass lowercase text, as BoolInnerText
        /// does.
        /// </summary>
        public static /*#3130. */ bool BoolText(string t)
        {   
            if (t.CompareTo("yes") == 0) { return true; }
            if (t.CompareTo("1") == 0) { return true; }//u YAML bool je string 1
            if (t.CompareTo("true") == 0) { return true; }
            if (t.CompareTo("on") == 0) { return true; }
            if (t.CompareTo("no") == 0) { return false; }
            if (t.CompareTo("0") == 0) { return false; }//u YAML bool je string 0
            if (t.CompareTo("false") == 0) { return false; }
            if (t.CompareTo("off") == 0) { return false; }
            throw new CModelException("BoolText: text '" + t + "' isn't a boolean value!");
        }

        //for XML and YAML
        public static /*#3200. */ EDataType EDataTypeInnerText(XmlNode n)
        {   
            // Matching is case-insensitive. The accepted words are exactly the ones
            // StringEDataType produces, so a type written out reads back as the same value.
            string dataType = n.InnerText.ToLower();
            if (dataType.CompareTo("string") == 0) { return EDataType.dtString; }
            if (dataType.CompareTo("id") == 0) { return EDataType.dtID; }
            if (dataType.CompareTo("int") == 0) { return EDataType.dtInt; }
            if (dataType.CompareTo("bool") == 0) { return EDataType.dtBool; }
            if (dataType.CompareTo("float") == 0) { return EDataType.dtFloat; }
            if (dataType.CompareTo("text") == 0) { return EDataType.dtText; }
            if (dataType.CompareTo("blob") == 0) { return EDataType.dtBlob; }
            if (dataType.CompareTo("datetime") == 0) { return EDataType.dtDateTime; }
            if (dataType.CompareTo("decimal") == 0) { return EDataType.dtDecimal; }
            throw new CModelException("EDataTypeInnerText: inner text of element " + n.Name + " isn't in EDataType!");
        }


        public static /*#3300. */ EFlowControl EFlowControlInnerText(XmlNode n)
        {   
            // Any other text, including an empty element, yields EFlowControl.None without an
            // error.
            string flowControl = n.InnerText.ToLower();
            if (flowControl.CompareTo("if") == 0) { return EFlowControl.If; }
            if (flowControl.CompareTo("ifnot") == 0) { return EFlowControl.IfNot; }
            return EFlowControl.None;
        }

        /// <summary>
        /// A null input returns null instead of throwing. An enum value not listed in the switch
        /// falls through to the exception.
        /// </summary>
        public static /*#3400. */ string StringEDataType(EDataType? dt)
        {
            //(#3433):
            if (dt == null)
            {   //(#3434):
                return null;
            }

            switch (dt)
            {
            case EDataType.dtBlob:
                return "blob";
            case EDataType.dtBool:
                return "bool";
            case EDataType.dtDateTime:
                return "datetime";
            case EDataType.dtFloat:
                return "float";
            case EDataType.dtID:
                return "id";
            case EDataType.dtInt:
                return "int";
            case EDataType.dtString:
                return "string";
            case EDataType.dtText:
                return "text";
            case EDataType.dtDecimal:
                return "decimal";
            }

            throw new CModelException("StringEDataType: unsupported EDataType: " + dt.ToString() + "!");
        }

        public static /*#3600. */ int IntInnerText(XmlNode n)
        {   
            try
            {
                // For example, "42" gives 42. Empty text, "4.5", or a number beyond the Int32
                // range throws, and the error is rewrapped below with the element name and the
                // original exception as the inner exception.
                return Convert.ToInt32(n.InnerText);
            }
            catch (Exception e)
            {
                throw new CModelException("IntInnerText: inner text of element " + n.Name + " isn't an integer!", e);
            }
        }
        
        /// <summary>
        /// Splits on commas and trims each piece. For example, "a, b ,c" gives ["a","b","c"]. Empty
        /// text gives a list with one empty string, and "a,,b" keeps an empty middle entry.
        /// </summary>
        public static /*#3700. */ List<string> ListFromInnerText(XmlNode n)
        {   
            List<string> l = new List<string>();
            foreach (string s in n.InnerText.Split(new char[] { ',' }))
            {   
                l.Add(s.Trim());
            }

            return l;
        }
    }
}
