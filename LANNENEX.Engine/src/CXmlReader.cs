using System.Collections.Generic;

namespace LANNENEX.Engine
{
    /// <summary>
    /// Collects problems found while reading XML; Strict decides whether they stop the load.
    /// </summary>
    public class /*#5000. */ CXmlReader
    {   
        private string m_fileName = string.Empty;
        
        public string /*#5020*/FileName/*#5023*/{ /*#5021*/get { return m_fileName; } /*#5022*/set { m_fileName = value; } }

        /**
         * If there is a problem with LANNENEX XML, it can be either coerced (not strict mode) where the message is collected in the warnings list
         * or any error will break parsing with an exception
         */
        private /*#5010. */ List<CModelException> m_warnings = new List<CModelException>();

        public /*#5030*/List<CModelException> /*#5033*/Warnings/*#5031*/{ /*#5032*/get { return m_warnings; } }
        
        private /*#5040. */ bool m_strict;

        public /*#5050*/bool /*#5053*/Strict/*#5051*/{ /*#5052*/get { return m_strict; } /*#5054*/set { m_strict = value; } }

        /// <summary>
        /// In strict mode the first problem throws. Otherwise loading continues and the message is
        /// stored.
        /// </summary>
        public /*#5220. */ void Raise(string message)
        {
            if (m_strict)
            {
                throw new CModelException(message);
            }
            else
            {
                m_warnings.Add(new CModelException(message));
            }
        }
        
        /// <summary>
        /// Empty string when there are no warnings.
        /// </summary>
        public /*#5210. */ string WarningMessages(string separator)
        {   
            List<string> warningsText = new List<string>();
            foreach (CModelException /*nb*/exception/*ne*/ in /*nb*/m_warnings/*ne*/)
            {
                warningsText.Add(exception.Message);
            }
            return string.Join(separator, warningsText.ToArray());
        }
    }
}
