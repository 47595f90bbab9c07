/*
 * Exposes the MiberaDms section of an XML settings file, whose location comes from the
 * MiberaWorkflowConfiguration appSettings key, as read-only static properties. Each getter keeps
 * its value in a private static field. It loads the file only while that field still holds its
 * "not loaded" value: an empty string, false, or null. After a successful read the value stays
 * fixed for the life of the process, and later edits to the file are not seen. The getters are
 * independent of each other, so no call order is needed, and each one loads the file by itself.
 * The attribute on each property pairs the XML element name with the backing field name, matching
 * the XPath and the field used in that getter.
 */
using System;
using System.Xml;
using System.Linq;
using System.Configuration;

namespace MIBERA.Workflow.Configuration
{
    /// <summary>
    /// This class is used to add all the mibera dms configurations
    /// </summary>
    [ParentNode("MiberaDms")]
    public static class DmsConfig
    {
        /// <summary>
        /// Backing fields for the getters below. An empty string marks a value not yet read, so an
        /// element whose text is empty is reloaded from disk on every access.
        /// </summary>
        private static string cabinietsPath = string.Empty;
        private static string sOCRPath = string.Empty;
        private static string sOCRVirtualPath = string.Empty;
        private static string cabenitsVirtualPath = string.Empty;
        private static string customer = string.Empty;
        private static string warehousecode = string.Empty;
        /// <summary>
        /// False doubles as the not-loaded marker, so only a true setting is ever cached.
        /// </summary>
        private static bool bDMSAndWorkflowIntegration = false;
        /// <summary>
        /// Null until GroupIDs first succeeds. After that, even an empty array is kept, so an empty
        /// GroupIDs element is read only once.
        /// </summary>
        private static int[] nArrGroupIDs;
        private static string integrationCabinetPath = string.Empty;
        private static string integrationCabenitsVirtualPath = string.Empty;
        #region Properties

        /// <summary>
        /// get ocr path
        /// </summary>
        [ChildNode("OCRPath", "sOCRPath")]
        public static string OCRPath
        {
            get
            {
                if (string.IsNullOrEmpty(sOCRPath))
                {
                    XmlDocument doc = new XmlDocument();
                    // The path of the XML settings file comes from the
                    // MiberaWorkflowConfiguration appSettings key, and the whole file is parsed
                    // again for this one value.
                    doc.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    // The leading // finds MiberaDms at any depth, and only the first match is
                    // used. With no OCRPath element the result is null, reading InnerText throws
                    // NullReferenceException, and the field stays empty so the next access tries
                    // again.
                    XmlNode xmlNode = doc.SelectSingleNode("//MiberaDms/OCRPath");
                    // InnerText includes any whitespace around the path inside the element, and it
                    // is kept as part of the cached value.
                    sOCRPath = xmlNode.InnerText;
                }
                // Returns the cached string; every caller after the first gets the same value
                // until the process ends.
                return sOCRPath;
            }
        }

        /// <summary>
        /// get ocr virtual path
        /// </summary>
        [ChildNode("OCRVirtualPath", "sOCRVirtualPath")]
        public static string OCRVirtualPath
        {
            get
            {
                if (string.IsNullOrEmpty(sOCRVirtualPath))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    XmlNode xmlNode = doc.SelectSingleNode("//MiberaDms/OCRVirtualPath");
                    sOCRVirtualPath = xmlNode.InnerText;
                }
                return sOCRVirtualPath;
            }
        }

        /// <summary>
        /// To Get the cabinet path value from configuration file
        /// </summary>        
        [ChildNode("CabinetsPath", "cabinietsPath")]
        public static string CabinetsPath
        {
            get
            {
                if (string.IsNullOrEmpty(cabinietsPath))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    // Same lookup as OCRPath, against the CabinetsPath element.
                    XmlNode xmlNode = doc.SelectSingleNode("//MiberaDms/CabinetsPath");
                    cabinietsPath = xmlNode.InnerText;
                }
                return cabinietsPath;
            }
        }

        /// <summary>
        /// To Get the integration cabinet path value from configuration file
        /// </summary>        
        [ChildNode("IntegrationCabinetPath", "integrationCabinetPath")]
        public static string IntegrationCabinetPath
        {
            get
            {
                if (string.IsNullOrEmpty(integrationCabinetPath))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    // Cached separately from CabinetsPath, so the integration cabinet can point at
                    // a different location.
                    XmlNode xmlNode = doc.SelectSingleNode("//MiberaDms/IntegrationCabinetPath");
                    integrationCabinetPath = xmlNode.InnerText;
                }
                return integrationCabinetPath;
            }
        }

        /// <summary>
        /// To Get the cabinet virtual path value from configuration file
        /// </summary>        
        [ChildNode("CabenitsVirtualPath", "cabenitsVirtualPath")]
        public static string CabenitsVirtualPath
        {
            get
            {
                if (string.IsNullOrEmpty(cabenitsVirtualPath))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    // The XPath uses the CabenitsVirtualPath spelling, and XPath matching is
                    // exact, so the element in the XML file must be spelled the same way.
                    XmlNode xmlNode = doc.SelectSingleNode("//MiberaDms/CabenitsVirtualPath");
                    cabenitsVirtualPath = xmlNode.InnerText;
                }
                return cabenitsVirtualPath;
            }
        }

        /// <summary>
        /// To Get the integration cabinet virtual path value from configuration file
        /// </summary>        
        [ChildNode("IntegrationCabenitsVirtualPath", "integrationCabenitsVirtualPath")]
        public static string IntegrationCabenitsVirtualPath
        {
            get
            {
                if (string.IsNullOrEmpty(integrationCabenitsVirtualPath))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    // Follows the same spelling as CabenitsVirtualPath, with the Integration
                    // prefix.
                    XmlNode xmlNode = doc.SelectSingleNode("//MiberaDms/IntegrationCabenitsVirtualPath");
                    integrationCabenitsVirtualPath = xmlNode.InnerText;
                }
                return integrationCabenitsVirtualPath;
            }
        }

        /// <summary>
        /// To Get the customer value from configuration file
        /// </summary>        
        [ChildNode("Customer", "customer")]
        public static string Customer
        {
            get
            {
                if (string.IsNullOrEmpty(customer))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    XmlNode xmlNode = doc.SelectSingleNode("//MiberaDms/Customer");
                    customer = xmlNode.InnerText;
                }
                return customer;
            }
        }

        /// <summary>
        /// To Get the warehousecode value from configuration file
        /// </summary>        
        [ChildNode("Warehousecode", "warehousecode")]
        public static string Warehousecode
        {
            get
            {
                if (string.IsNullOrEmpty(warehousecode))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    XmlNode xmlNode = doc.SelectSingleNode("//MiberaDms/Warehousecode");
                    // Warehousecode is kept as text; no format or length is checked here.
                    warehousecode = xmlNode.InnerText;
                }
                return warehousecode;
            }
        }

        /// <summary>
        /// To Get the DMSAndWorkflowIntegration value from configuration file
        /// </summary>        
        [ChildNode("DMSAndWorkflowIntegration", "bDMSAndWorkflowIntegration")]
        public static bool DMSAndWorkflowIntegration
        {
            get
            {
                // A false setting fails this test every time, so each read of a disabled flag
                // reloads and reparses the whole file.
                if (!bDMSAndWorkflowIntegration)
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    XmlNode xmlNode = doc.SelectSingleNode("//MiberaDms/DMSAndWorkflowIntegration");
                    // Convert.ToBoolean accepts "true" or "false" in any case, with surrounding
                    // whitespace. Other text such as "1" or "yes" throws FormatException, and
                    // nothing is cached.
                    bDMSAndWorkflowIntegration = Convert.ToBoolean(xmlNode.InnerText);
                }
                return bDMSAndWorkflowIntegration;
            }
        }

        /// <summary>
        /// To Get the GroupIDs value from configuration file
        /// </summary>        
        [ChildNode("GroupIDs", "nArrGroupIDs")]
        public static int[] GroupIDs
        {
            get
            {
                if (nArrGroupIDs == null)
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    XmlNode xmlNode = doc.SelectSingleNode("//MiberaDms/GroupIDs");
                    // Splitting "1,2,3" gives {"1","2","3"}; empty entries are dropped, so an empty
                    // element gives an empty array.
                    string[] strArrGroupIDs = xmlNode.InnerText.Split(new char[]{','}, StringSplitOptions.RemoveEmptyEntries);
                    // Convert.ToInt32 allows surrounding spaces, so "4, ,7," splits to {"4","
                    // ","7"}. The " " entry is not empty, so it throws FormatException before the
                    // assignment, leaving the field null. "4,,7," gives {4, 7}.
                    nArrGroupIDs = strArrGroupIDs.Select(value => Convert.ToInt32(value)).ToArray();
                }
                // The cached array itself is returned, so a caller that changes one of its
                // elements changes what every later caller sees.
                return nArrGroupIDs;
            }
        }


        #endregion
    }
}
