using System.Collections.Generic;
using System.IO;

namespace LANNENEX.Engine
{
    /// <summary>
    /// This class extends a StringWriter to simply write strings and also provides methods to create some HTML structures
    /// </summary>
    public class CHtmlWriter : StringWriter
    {
        /// <summary>
        /// Set only by the public constructor; the protected one leaves it null, so Model then
        /// returns null and renderers that look up entities through it cannot work.
        /// </summary>
        private CModel      _model;
        /// <summary>
        /// Starts as null and is never set by this class itself; any renderer that reads Parent
        /// must cope with null until another renderer has assigned it.
        /// </summary>
        private CModelElement _parent = null;

        /// <summary>
        /// Return the model that's used
        /// </summary>
        public CModel Model { get { return this._model; } }

        /// <summary>
        /// Get or set the parent element to be rendered that's usable in all follow-up methods
        /// </summary>
        public CModelElement Parent { get { return _parent; } set { _parent = value; } }

        /// <summary>
        /// Encode a unencoded string for use in HTML contexts
        /// </summary>
        /// <param name="unencoded">the string value to encode</param>
        /// <returns>the encoded string</returns>
        public string Encode(string unencoded)
        {
            return unencoded.Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;");
        }
        #region Construction

        /// <summary>
        /// Leaves the model unset; only a derived class can use this constructor.
        /// </summary>
        protected CHtmlWriter()
            : base()
        {
        }

        /// <summary>
        /// Initialize a HTML writer
        /// </summary>
        /// <param name="model"></param>
        public CHtmlWriter(CModel model)
        {
            this._model = model;
        }

        #endregion

        /// <summary>
        /// Use only as internal method !
        /// </summary>
        /// <param name="title">the document's title</param>
        /// <param name="cssURL">CSS URL or null</param>
        public void WriteHead(string title, string cssURL)
        {
            // The DOCTYPE must come first in the buffer, so WriteHead has to be the first call on
            // a new writer.
            this.WriteLine("<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">");
            this.WriteLine("<html>");
            this.WriteLine("<head>");
            // A null title falls back to the fixed documentation title; any title given is
            // encoded, so markup in a model name appears as text in the browser tab.
            this.WriteLine("<title>" + Encode(title == null ? "LANNENEX - information model documentation" : title) + "</title>");
            // link external style sheet
            if (cssURL != null)
                this.WriteLine("<link rel=\"stylesheet\" type=\"text/css\" href=\"" + cssURL + "\" >");
            // embed predefined style sheet 
            else
            {
                this.WriteLine("<style type=\"text/css\">");
                // Print output gets a wide page margin but keeps the default font size.
                this.WriteLine("@media print");
                this.WriteLine("{");
                this.WriteLine("body {font-family: verdana,arial,helvetica,sans-serif; margin: 50px; }");
                this.WriteLine("}");

                // On screen the base font is shrunk to .7em, which the em sizes of the classes
                // below scale from.
                this.WriteLine("@media screen");
                this.WriteLine("{");
                this.WriteLine("body {font-family: verdana,arial,helvetica,sans-serif; font-size: .7em; }");
                this.WriteLine("}");

                // Styles shared by screen and print; this block stays open until the closing brace
                // written just before the style tag ends.
                this.WriteLine("@media screen, print");
                this.WriteLine("{");
                this.WriteLine("table {border: 0;}");

                // Headings for the model, its items and its naming conventions share the blue
                // colour; their sizes step down from 2em to 1.17em.
                this.WriteLine(".modelName {color:#365F91;display:block; font-size:2em; margin:.67em 0 0 0;font-weight:bolder;}");
                this.WriteLine(".modelItem {display:block; font-size:1.17em; margin:.83em 0 0 0;font-weight:bolder;}");
                this.WriteLine(".modelItemLabel {color:#365F91;display:block; font-size:1.5em; margin:.75em 0 0 0;font-weight:bolder;}");
                this.WriteLine(".modelNamingConvention {color:#365F91;display:block; font-size:1.5em; margin:.75em 0 0 0;font-weight:bolder;}");

                this.WriteLine(".indexHeading {display:block; font-size:1.17em; margin:.83em 0 0 0;font-weight:bolder;}");
                this.WriteLine(".indexLink {}");

                this.WriteLine(".modelDecription {}");

                this.WriteLine(".diagram {}");
                this.WriteLine(".diagramHeader {color:#365F91;font-size:2em; margin:.67em 0 0 0;font-weight:bolder;}");
                this.WriteLine(".diagramTextLabel {color:brown;display:block; font-size:1.17em; margin:.83em 0 0 0;font-weight:bolder;}");
                this.WriteLine(".diagramItemLabel {color:#365F91;display:block; font-size:1.17em; margin:.83em 0 0 0;font-weight:bolder;}");
                this.WriteLine(".diagramItem {display:block; font-size:1.17em; margin:.83em 0 0 0;font-weight:bolder;}");

                // Label classes for entity sections repeat the same padding, colour and weight,
                // while the Name classes add right padding so the name column keeps a gap from the
                // value column in two-column tables.
                this.WriteLine(".entity {}");
                this.WriteLine(".entityComplex {font-style: italic;}");
                this.WriteLine(".entityInstances {font-style: italic;}");
                this.WriteLine(".entityAttributeLabel {padding-top:.5em;color:#365F91;font-weight: bold;}");
                this.WriteLine(".entityAttributeName {padding-right:10px;vertical-align: top}");
                this.WriteLine(".entityAttribute {padding-bottom:5px;}");
                this.WriteLine(".entityIndexLabel {padding-top:.5em;color:#365F91;font-weight: bold;}");
                this.WriteLine(".entityIndexName {padding-right:10px;vertical-align: top}");
                this.WriteLine(".entityIndex {}");
                this.WriteLine(".entityRelatedLabel {padding-top:.5em;color:#365F91;font-weight: bold;}");
                this.WriteLine(".entitySubName {padding-right:10px;vertical-align: top}");
                this.WriteLine(".entitySub {}");
                this.WriteLine(".entitySuperName {padding-right:10px;vertical-align: top}");
                this.WriteLine(".entitySuper {}");
                this.WriteLine(".entityRelatedSelf {font-style: italic; vertical-align: top}");
                this.WriteLine(".entityRelated {vertical-align: top}");
                this.WriteLine(".entityRelationHint {font-style: italic;}");
                this.WriteLine(".entityViewsLabel {padding-top:.5em;color:#365F91;font-weight: bold;}");
                this.WriteLine(".entityViewName {padding-right:10px;vertical-align: top}");
                this.WriteLine(".entityView {}");
                this.WriteLine(".entityInterfacesLabel {padding-top:.5em;color:#365F91;font-weight: bold;}");
                this.WriteLine(".entityInterfaceName {padding-right:10px;vertical-align: top}");
                this.WriteLine(".entityInterface {}");

                this.WriteLine(".attribute {}");
                this.WriteLine(".attributeDefinition {}");
                this.WriteLine(".attributeAlias  {font-weight: bold;}");
                this.WriteLine(".attributeDataType  {}");
                this.WriteLine(".attributeSize {}");
                this.WriteLine(".attributeUnique  {font-weight: bold;}");
                this.WriteLine(".attributeNotNull  {font-weight: bold;}");
                this.WriteLine(".attributeNull  {font-weight: bold;}");
                this.WriteLine(".attributeDefaultValue {}");
                this.WriteLine(".attributeDefaultValueCode {}");
                this.WriteLine(".attributeConstrained {}");
                this.WriteLine(".attributeConstrainedCode {}");
                this.WriteLine(".attributeDescription {color:brown;}");
                this.WriteLine(".fkAttribute {}");

                this.WriteLine(".specialization {}");
                this.WriteLine(".specializationCardinality  {font-weight: bold;}");

                this.WriteLine(".indexUniqueFlag {font-weight: bold;}");
                this.WriteLine(".indexColumns {}");

                this.WriteLine(".view {}");
                this.WriteLine(".viewDescription{font-style: italic;}");
                this.WriteLine(".viewFilter {}");
                this.WriteLine(".viewFilterCode {}");
                this.WriteLine(".viewAttributesLabel {padding-top:.5em;color:#365F91;font-weight: bold;}");
                this.WriteLine(".viewAttributeName {padding-right:10px;vertical-align: top}");
                this.WriteLine(".viewAttribute {}");
                this.WriteLine(".viewExtendedByLabel {padding-top:.5em;color:#365F91;font-weight: bold;}");
                this.WriteLine(".viewExtendedByName {padding-right:10px;vertical-align: top}");
                this.WriteLine(".viewExtendedBy {}");
                this.WriteLine(".viewGroupByLabel {padding-top:.5em;color:#365F91;font-weight: bold;}");
                this.WriteLine(".viewGroupBy {}");
                this.WriteLine(".viewDependentLabel {padding-top:.5em;color:#365F91;font-weight: bold;}");
                this.WriteLine(".viewDependentName {padding-right:10px;vertical-align: top}");
                this.WriteLine(".viewDependent {}");
                this.WriteLine(".viewDependentInterfaceLabel {padding-top:.5em;color:#365F91;font-weight: bold;}");
                this.WriteLine(".viewDependentInterfaceName {padding-right:10px;vertical-align: top}");
                this.WriteLine(".viewDependentInterface {}");

                this.WriteLine(".interface {}");
                this.WriteLine(".interfacePrivate {}");
                this.WriteLine(".interfacePrivateFlag  {font-weight: bold;}");
                this.WriteLine(".interfaceMethodsLabel  {padding-top:.5em;color:#365F91;font-weight: bold;}");
                this.WriteLine(".interfaceMethodName {padding-right:10px;vertical-align: top}");
                this.WriteLine(".interfaceMethod {}");

                this.WriteLine(".customDescription {}");
                this.WriteLine(".customClass {}");
                this.WriteLine(".customClassName {}");
                this.WriteLine(".customClassInclude {}");
                this.WriteLine(".customClassNotImplemented {color:red;}");

                this.WriteLine(".viewMethod {}");
                this.WriteLine(".viewMethodRef {}");
                this.WriteLine(".viewMethodFilter {}");
                this.WriteLine(".viewMethodOrder {}");
                this.WriteLine(".viewMethodExtended {}");

                this.WriteLine(".entitiyMethod {}");
                this.WriteLine(".entityMethodOperation {}");
                this.WriteLine(".entityMethodFilter {}");
                this.WriteLine(".entityMethodOrder {}");
                this.WriteLine(".entityMethodExtended {}");

                this.WriteLine(".composition {}");
                this.WriteLine(".compositionCall {}");
                this.WriteLine(".compositionCallName  {font-weight: bold;}");
                this.WriteLine(".compositionLeft {width: 20px;}");
                this.WriteLine(".compositionMember {}");
                this.WriteLine(".compositionSource {}");
                this.WriteLine(".compositionForeach {font-weight: bold;}");
                this.WriteLine(".composed {}");
                this.WriteLine(".composedDescription {}");

                this.WriteLine(".method {padding-bottom:5px;border: 0;}");
                this.WriteLine(".methodDescription {color:brown;}");
                this.WriteLine(".methodPrivate {}");
                this.WriteLine(".methodPrivateFlag  {font-weight: bold;}");

                this.WriteLine(".argumentHeader {padding-top:.5em;color:#365F91;font-weight: bold;}");
                this.WriteLine(".argumentName {padding-right:10px;vertical-align: top}");
                this.WriteLine(".argumentDefinition {}");

                this.WriteLine(".returnHeader {padding-top:.5em;color:#365F91;font-weight: bold;}");
                this.WriteLine(".returnsArray {vertical-align: top}");
                this.WriteLine(".returnName {vertical-align: top}");
                this.WriteLine(".returnDefinition {}");

                this.WriteLine(".dependsOnHeader  {padding-top:.5em;color:#365F91;font-weight: bold;}");
                this.WriteLine(".dependsOnName {padding-right:10px;}");
                this.WriteLine(".dependsOnRef {}");

                this.WriteLine(".parameter {}");
                this.WriteLine(".parameterType  {font-weight: bold;}");
                this.WriteLine(".parameterUndefined {color:red;}");
                this.WriteLine(".parameterNullable {}");

                this.WriteLine(".text {color: brown;}");

                this.WriteLine(".documentation {}");
                this.WriteLine(".documentationTitle {color:brown;}");
                this.WriteLine(".documentationBody {color:brown;}");

                this.WriteLine(".modelInfo {}");
                this.WriteLine(".vendor {}");
                this.WriteLine(".vendorLabel {padding-top:.5em;color:#365F91;font-weight: bold;}");

                this.WriteLine(".namingConvention {}");
                this.WriteLine(".namingConventionDescription {}");
                this.WriteLine(".namingConventionName {font-weight: bold;}");
                this.WriteLine(".namingConventionsLabel {padding-top:.5em;color:#365F91;font-weight: bold;}");

                // Closes the shared screen-and-print block opened above; leaving it out would put
                // all the class rules inside an unterminated media query.
                this.WriteLine("}");

                this.WriteLine("</style>");
            }

            // The head is closed and the body opened here, so everything written after WriteHead
            // lands in the body until WriteTail is called.
            this.WriteLine("</head>");
            this.WriteLine("<body>");
        }

        /// <summary>
        /// Get appropriate footer
        /// </summary>
        public void WriteTail()
        {
            // Closes exactly the two elements that WriteHead left open; calling it without
            // WriteHead yields unbalanced markup.
            this.WriteLine("</body>");
            this.WriteLine("</html>");
        }

        /// <summary>
        /// Generate a table (inlcuding table start and end) out of a simple dictionary containing key value paris that might be null values
        /// </summary>
        /// <param name="headingOrNull">the heading of the table</param>
        /// <param name="dict">the key value parirs for the table rows</param>
        public void WriteKeyValueTable(string headingOrNull, Dictionary<string, string> dict)
        {
            // Start table
            this.WriteLine("<table cellpadding=\"0\" cellspacing=\"0\">");
            // Table title
            if (headingOrNull != null)
                this.WriteLine("<tr><td colspan=\"2\">" + headingOrNull + "</td></tr>");
            // Print table elements
            foreach (KeyValuePair<string, string> kvp in dict)
            {
                // Rows follow the dictionary's enumeration order; a null value gives an empty
                // cell, and only values are encoded while the keys and the heading are written as
                // given, so those may carry HTML such as links.
                this.WriteLine("<tr><td style=\"padding-right: 10px;\">" + kvp.Key + "</td><td>" + (kvp.Value != null ? Encode(kvp.Value) : string.Empty) + "</td></tr>");
            }
            // End table
            this.WriteLine("</table>");
        }
    }
}
