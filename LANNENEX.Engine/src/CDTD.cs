namespace LANNENEX.Engine
{
    /// <summary>
    /// The document type declarations written at the top of model and conventions files.
    /// </summary>
    public static class CDTD
    {
        private const string m_nsURI = "http://www.selvoro/ns/lannenex/";

        public static string DTD()
        {
            string dtd = string.Empty;
            dtd += "<!--DTD for LANNENEX model XML -->\r\n";
            dtd += "<!ELEMENT lannenex:model ANY>\r\n";
            dtd += "<!ATTLIST lannenex:model xmlns:lannenex CDATA #FIXED \"" + m_nsURI + "\">\r\n";
            dtd += ConventionsDTD(false);
            return dtd;
        }

        /// <param name="standalone">true for a conventions file of its own, where lannenex:conventions is the root.</param>
        public static string ConventionsDTD(bool standalone)
        {
            string dtd = string.Empty;
            if (standalone)
            {
                dtd += "<!--DTD for LANNENEX naming conventions XML -->\r\n";
                dtd += "<!ELEMENT lannenex:conventions ANY>\r\n";
                dtd += "<!ATTLIST lannenex:conventions xmlns:lannenex CDATA #FIXED \"" + m_nsURI + "\">\r\n";
            }
            dtd += "<!ELEMENT lannenex:naming ANY>\r\n";
            return dtd;
        }
    }
}
