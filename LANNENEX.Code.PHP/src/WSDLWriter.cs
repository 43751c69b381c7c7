/*
 * Turns a CIFInterface into a WSDL 1.1 document for a document/literal SOAP service. The
 * constructor derives the service name and target namespace from the interface; each AddMethod
 * call then adds the method's request and response schema, two messages, a portType operation and
 * operations in both the SOAP 1.1 and SOAP 1.2 bindings. ToString serializes the tree as indented
 * XML.
 */
using LANNENEX.Interface;
using static LANNENEX.Interface.CIFMethod2;
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.IO;

namespace LANNENEX.Code.PHP
{
    class WSDLWriter : WSDL.WSDLDocument
    {
        /// <summary>
        /// The target namespace is an http URI built from the model prefix and the safe interface
        /// name; a null location makes both port addresses use that same string.
        /// </summary>
        public WSDLWriter(CIFInterface inter)
            : base(inter.SafeName, string.Format("http://{0}.WS.{1}/", inter.Model.ModelInfo.Prefix, inter.SafeName), null)
        { }

        /// <summary>
        /// Returns the documents (indented) xml - with a pretty format ;-)
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            // Two-space indentation; Namespaces true keeps the prefixed names and xmlns attributes
            // as built.
            XmlTextWriter xtw = new XmlTextWriter(new StringWriter(sb))
            {
                Formatting = Formatting.Indented,
                Indentation = 2,
                IndentChar = ' ',
                Namespaces = true,
            };

            WriteTo(xtw);

            // Closing flushes the writer's buffered output into the StringBuilder before it is
            // read.
            xtw.Close();

            return sb.ToString();
        }

        private WSDL.s.element SequenceElement(WSDL.s.sequence s_seq, string name, LANNENEX.Interface.CIFMethod2.VariableInfo varInf)
        {
            // Defaults are one required, single occurrence and no nillable attribute; the branches
            // below set the type and, for string and byte array, lower minOccurs to 0.
            int minOccurs = 1;
            int maxOccurs = 1;
            string type = String.Empty;
            string nillable = null;

            // Value types stay required and get nillable "true" only when the variable is marked
            // Nullable; for example, a nullable DateTime yields minOccurs 1, maxOccurs 1, nillable
            // true, type s:dateTime.
            if (typeof(string).Equals(varInf.Type))
            {
                type = "s:string";
                minOccurs = 0;
            }
            else if (typeof(bool).Equals(varInf.Type))
            {
                type = "s:boolean";
                if (varInf.Nullable)
                    nillable = "true";
            }
            else if (typeof(int).Equals(varInf.Type) || typeof(long).Equals(varInf.Type))
            {
                // int is written as s:int and long as s:long.
                type = typeof(long).Equals(varInf.Type) ? "s:long" : "s:int";
                if (varInf.Nullable)
                    nillable = "true";
            }
            else if (typeof(DateTime).Equals(varInf.Type))
            {
                type = "s:dateTime";
                if (varInf.Nullable)
                    nillable = "true";
            }
            else if (typeof(double).Equals(varInf.Type))
            {
                type = "s:double";
                if (varInf.Nullable)
                    nillable = "true";
            }
            else if (typeof(byte[]).Equals(varInf.Type))
            {
                type = "s:base64Binary";
                minOccurs = 0;
            }
            else if (typeof(decimal).Equals(varInf.Type))
            {
                type = "s:decimal";
                if (varInf.Nullable)
                    nillable = "true";
            }

            // The returned element is appended to the sequence; AddMethod ignores it.
            return s_seq.element(minOccurs.ToString(), maxOccurs.ToString(), name, nillable, type);
        }

        /// <summary>
        /// Add a webservice method to the WSDL specification
        /// </summary>
        /// <param name="meth"></param>
        public void AddMethod(MethodInfo meth)
        {
            //add params-xml
            var s_elem = s_schema.element(meth.Name);
            {
                // The request element named after the method gets an anonymous sequence with one
                // field per parameter, in the dictionary's value order; nothing checks for an
                // existing method name, so adding one twice declares everything twice.
                var s_comp = s_elem.complexType();
                {
                    var s_seq = s_comp.sequence();
                    {
                        //iterate over the args, adding a node each time
                        foreach (var arg in meth.Parameters.Values)
                            SequenceElement(s_seq, arg.Name, arg);
                    }
                }
            }

            var s_res_elem = s_schema.element(meth.Name + "Response");
            {
                var s_res_comp = s_res_elem.complexType();
                {
                    var s_res_seq = s_res_comp.sequence();
                    {
                        //without result fields the method returns a simple int
                        if (meth.ResultFields == null)
                            s_res_seq.element("1", "1", meth.Name + "Result", null, "s:int");
                        else
                        {
                            // For a method Get returning an array, the result type is
                            // ArrayOfReturnGet and the result element may be absent; otherwise it
                            // is the MethodReturnValue name and the element is required.
                            var toptype = meth.ReturnsArray ? "ArrayOfReturn" + meth.Name : meth.Method.Model.Naming.MethodNaming.MethodReturnValue(meth.Name);
                            s_res_seq.element(meth.ReturnsArray ? "0" : "1", "1", meth.Name + "Result", null, "tns:" + toptype);

                            if (meth.ReturnsArray)
                            {
                                // The array type holds zero or more items whose element name and
                                // type are both the MethodReturnValue name.
                                var s_res_seq_inner = s_schema.complexType(toptype).sequence();
                                s_res_seq_inner.element("0", "unbounded", meth.Method.Model.Naming.MethodNaming.MethodReturnValue(meth.Name), null, "tns:" + meth.Method.Model.Naming.MethodNaming.MethodReturnValue(meth.Name));
                            }

                            // The row type is declared for arrays and single results alike, so the
                            // array item type above resolves.
                            var s_res_seq_inner2 = s_schema.complexType(meth.Method.Model.Naming.MethodNaming.MethodReturnValue(meth.Name)).sequence();
                            if (meth.ResultFields.Count > 0)
                            {
                                //iterate over the result-values in a method
                                foreach (KeyValuePair<string, LANNENEX.Interface.CIFMethod2.VariableInfo> elem in meth.ResultFields)
                                    SequenceElement(s_res_seq_inner2, elem.Key, elem.Value);
                            }
                            else
                                //simulate a path to nowhere
                                s_res_seq_inner2.element("1", "1", "methodReturnsNothing", null, "s:int");
                        }
                        //add a namespaced method-soap-input message
                        var wsdl_message_in = message(meth.Name + "SoapIn");
                        // The input part points at the request element; the output part below
                        // points at the {method}Response element.
                        wsdl_message_in.part("parameters", "tns:" + meth.Name);

                        //add a namespaced method-soap-output message
                        var wsdl_message_out = message(meth.Name + "SoapOut");
                        wsdl_message_out.part("parameters", "tns:" + meth.Name + "Response");

                        //add an operational prototype to bootstrap the soap-process
                        var wsdl_operation = wsdl_portType.operation(meth.Name);
                        wsdl_operation.input("tns:" + meth.Name + "SoapIn");
                        wsdl_operation.output("tns:" + meth.Name + "SoapOut");

                        //add the soap operation so it looks like that we will invoke the method nativly
                        var wsdl_operationSoap = wsdl_binding.operation(meth.Name);
                        // soapAction is the target namespace followed directly by the method name;
                        // with document style and literal bodies, the message parts travel as the
                        // schema elements declared above.
                        wsdl_operationSoap.soap_operation(TargetNamespace + meth.Name, "document");
                        {
                            var wsdl_input = wsdl_operationSoap.input();
                            wsdl_input.soap_body("literal");

                            var wsdl_output = wsdl_operationSoap.output();
                            wsdl_output.soap_body("literal");
                        }

                        //add the soap operation so it looks like that we will invoke the method nativly
                        var wsdl_operationSoap12 = wsdl_binding12.operation(meth.Name);
                        // The SOAP 1.2 binding gets the same operation name, action and literal
                        // bodies through the soap12-prefixed elements.
                        wsdl_operationSoap12.soap12_operation(TargetNamespace + meth.Name, "document");
                        {
                            var wsdl_input = wsdl_operationSoap12.input();
                            wsdl_input.soap12_body("literal");

                            var wsdl_output = wsdl_operationSoap12.output();
                            wsdl_output.soap12_body("literal");
                        }
                    }
                }
            }
        }
    }
}
