/*
 * Reads a SOAP service's WSDL to list its methods and parameter types, and calls a method by
 * posting form values. GetServiceInformation downloads the WSDL and treats each top-level schema
 * element not ending in "Response" as a method. Each method's nested schema elements become its
 * parameters, typed through ConvertStringToDataType. sCallWebServiceMethod takes ParameterInfo
 * items with Name, DataType and Value, posts them to the service URL plus method name, and returns
 * the text of the XML reply. ServiceInformation and ServiceMethodInfo hold the parsed result.
 */
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using System.Text;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Workflow.Activities;
using System.Workflow.ComponentModel;

namespace WebServiceActivityUtility
{
    public static class WebServiceParser
    {

        #region Public methods

        public static ServiceInformation GetServiceInformation(string sServiceUrl)
        {

            ServiceInformation oRet = new ServiceInformation();
            WebClient client = new WebClient();

            // The service URL is given without a query string, e.g. "X" is fetched as "X?wsdl".
            string doc = client.DownloadString(string.Format("{0}?wsdl", sServiceUrl));

            XDocument xDoc = XDocument.Parse(doc);

            XNamespace wsdlNS = "http://schemas.xmlsoap.org/wsdl/";
            XNamespace xsdNS = "http://www.w3.org/2001/XMLSchema";

            // Only the first schema inside the WSDL types element is read; a WSDL without a types
            // element makes this throw NullReferenceException.
            var xsdTypes = xDoc.Root.Element(wsdlNS + "types").Element(
                            xsdNS + "schema");

            var xsdElements = xsdTypes.Elements(xsdNS + "element");

            // Both helpers throw NullReferenceException for an element lacking the attribute, so
            // every element read here needs a name, and every parameter a type.
            Func<XElement, string> getName = delegate(XElement el) { return el.Attribute("name").Value; };
            Func<XElement, string> getType = delegate(XElement el) { return el.Attribute("type").Value; };


            // For top-level elements "Add" and "AddResponse", only "Add" becomes a method name.
            var methodNames = from el in xsdElements
                              select new { el, name = getName(el) } into e
                              where !e.name.EndsWith("Response")
                              select e.name;

            oRet.ServiceMethods = new List<ServiceMethodInfo>();
            foreach (string methodName in methodNames)
            {
                ServiceMethodInfo oMethod = new ServiceMethodInfo();

                // Single throws if two top-level elements share the method name.
                XElement xElMethod = xsdElements.Single(
                    el => getName(el) == methodName);


                // Descendants takes nested elements at any depth, so the fields of a complex
                // parameter are listed as parameters of the method as well.
                oMethod.Parameters = xElMethod.Descendants(xsdNS + "element")
                            .Select(par => new ParameterInfo() { Name = getName(par), DataType = ConvertStringToDataType(getType(par)) }).ToList();
                oMethod.Name = methodName;
                oRet.ServiceMethods.Add(oMethod);
            }

            return oRet;
        }


        public static Type ConvertStringToDataType(string sValue)
        {
            // Unmatched names keep typeof(Type); matching ignores case but needs the literal "s:"
            // prefix, so "xs:int" or a custom type maps to typeof(Type), which
            // sCallWebServiceMethod sends nothing for.
            Type retValue = typeof(Type);
            switch (sValue.ToLower())
            {
                case "s:int":
                    retValue = typeof(int);
                    break;
                case "s:string":
                    retValue = typeof(string);
                    break;
                case "s:datetime":
                    retValue = typeof(DateTime);
                    break;
                case "s:boolean":
                    retValue = typeof(bool);
                    break;
                case "s:double":
                    retValue = typeof(double);
                    break;
                case "s:decimal":
                    retValue = typeof(decimal);
                    break;
            }
            return retValue;
        }



        /// <summary>
        /// Call web service method with POST method
        /// </summary>
        public static string sCallWebServiceMethod(string sServiceUrl, string sMethodName, List<ParameterInfo> oParams)
        {
            WebClient client = new WebClient();
            NameValueCollection values = new NameValueCollection();
            int i = 0;
            // TryParse sets its out value to the type's default when parsing fails, so a value
            // parsed for an earlier parameter never carries into a later one.
            int nInt = 0;
            double nDouble = 0;
            DateTime oDateTime;
            bool bValue = false;
            decimal nDecimal = 0;
            for (i = 0; i < oParams.Count; i++)
            {
                // Int, double, DateTime, bool and decimal values that fail to parse are sent as
                // their default values, e.g. "abc" for an int is sent as "0". A null value for
                // these types throws; a null string is sent as an empty string. Numbers and dates
                // are read in the process's culture and sent in the invariant one, which the
                // service reads whatever its own.
                if (oParams.ElementAt(i).DataType == typeof(int))
                {
                    
                    Int32.TryParse(oParams.ElementAt(i).Value.ToString(), out nInt);
                    values.Add(oParams[i].Name, nInt.ToString());
                }

                else if (oParams.ElementAt(i).DataType == typeof(string))
                {
                    if (oParams.ElementAt(i).Value != null)
                    {
                        values.Add(oParams[i].Name, oParams.ElementAt(i).Value.ToString());
                    }
                    else
                    {
                        values.Add(oParams[i].Name, "");
                    }
                }

                else if (oParams.ElementAt(i).DataType == typeof(double))
                {
                    double.TryParse(oParams.ElementAt(i).Value.ToString(), out nDouble);
                    values.Add(oParams[i].Name, nDouble.ToString(CultureInfo.InvariantCulture));
                }

                else if (oParams.ElementAt(i).DataType == typeof(DateTime))
                {
                    DateTime.TryParse(oParams.ElementAt(i).Value.ToString(),out oDateTime);
                    // Invariant formatting gives the "MM/dd/yyyy HH:mm:ss" pattern.
                    values.Add(oParams[i].Name, oDateTime.ToString(CultureInfo.InvariantCulture));
                }

                else if (oParams.ElementAt(i).DataType == typeof(bool))
                {
                    bool.TryParse(oParams.ElementAt(i).Value.ToString(), out bValue);
                    // Booleans are sent as "True" or "False".
                    values.Add(oParams[i].Name, bValue.ToString());
                }

                else if (oParams.ElementAt(i).DataType == typeof(decimal))
                {
                    decimal.TryParse(oParams.ElementAt(i).Value.ToString(), out nDecimal);
                    values.Add(oParams[i].Name, nDecimal.ToString(CultureInfo.InvariantCulture));
                }
            }

            // Authenticates as the identity the process runs under.
            client.Credentials = System.Net.CredentialCache.DefaultCredentials;
            // UploadValues posts the values form-encoded to the method URL, e.g. service "X" and
            // method "Add" post to "X/Add".
            var responseBytes = client.UploadValues(string.Format("{0}/{1}", sServiceUrl, sMethodName), values);

            // The reply is decoded as UTF-8 whatever charset the response declares.
            var sResponse = Encoding.UTF8.GetString(responseBytes);
            XDocument loaded = XDocument.Parse(sResponse);
            // Returns all text inside the root element, e.g. a reply root holding 5 returns "5";
            // elements nested in it have their text joined.
            return loaded.Elements().Single().Value;
        }
        
        #endregion
    }

    /// <summary>
    /// ServiceMethods stays null until GetServiceInformation assigns a list.
    /// </summary>
    public class ServiceInformation
    {
        private List<ServiceMethodInfo> _serviceMethods;

        public List<ServiceMethodInfo> ServiceMethods
        {
            get { return _serviceMethods; }
            set { _serviceMethods = value; }
        }
    }

    /// <summary>
    /// One service method as parsed from the WSDL: its element name and its parameters.
    /// </summary>
    public class ServiceMethodInfo
    {
        private string _methodName;
        private List<ParameterInfo> _parameters;

        public string Name
        {
            get { return _methodName; }
            set { _methodName = value; }
        }

        public List<ParameterInfo> Parameters
        {
            get { return _parameters; }
            set { _parameters = value; }
        }
    }
}
