/*
 * Exposes the scanner, fax and file-path settings as static read-only strings, each taken on
 * demand from the XML file whose path is held in the MiberaWorkflowConfiguration app setting.
 * Every getter takes the same three steps: load the whole file, select the first element matching
 * //MiberaDocumentScanner/<Name>, and store its inner text in the matching private field. Those
 * fields are the only shared state. Once a field holds non-empty text, later calls return it
 * without touching the file, so edits to the file are not seen while the process keeps its static
 * state.
 */
using System.Data.SqlClient;
using System.Xml;
using System.Configuration;

namespace MIBERA.Workflow.Configuration
{
    /// <summary>
    /// Settings for the document scanner, read from the same file as WebsiteConfig but under the
    /// MiberaDocumentScanner element. All values here are strings, cached after the first
    /// non-empty read.
    /// </summary>
    [ParentNode("MiberaDocumentScanner")]
    public static class DocumentScannerConfig
    {
        /// <summary>
        /// Each field starts as string.Empty, which the getters treat as not yet loaded. A setting
        /// whose element holds empty text therefore never counts as loaded, and it is re-read from
        /// disk on every call.
        /// </summary>
        private static string uploadServiceURL = string.Empty;
        private static string scannerLocation = string.Empty;
        private static string faxServiceURL = string.Empty;
       
        /// <summary>
        /// The inward and outward paths come in pairs, one virtual path and one file-system path.
        /// Each is read and cached on its own, so reading one never fills the other.
        /// </summary>
        private static string inwardVirtualFilePath = string.Empty;
        private static string inwardFilePath = string.Empty;
        private static string outwardVirtualFilePath = string.Empty;
        private static string outwardFilePath = string.Empty;


        [ChildNode("UploadServiceURL", "uploadServiceURL")]
        public static string UploadServiceURL
        {
            get
            {
                // If the file is missing or is not well-formed XML, Load throws here and the field
                // stays empty, so the next call tries again.
                if (string.IsNullOrEmpty(uploadServiceURL))
                {
                    XmlDocument xdConfig = new XmlDocument();
                    // Loads the entire settings file to read this one value. The path comes from
                    // the MiberaWorkflowConfiguration app setting shared with WebsiteConfig.
                    xdConfig.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    // The leading // matches a MiberaDocumentScanner element at any depth, and if
                    // there are several, the first in document order wins. With no match
                    // SelectSingleNode returns null, and the InnerText read below then throws
                    // NullReferenceException.
                    XmlNode node = xdConfig.SelectSingleNode("//MiberaDocumentScanner/UploadServiceURL");
                    // InnerText joins all text beneath the element, so text in nested child
                    // elements would be concatenated into the value. Leading and trailing spaces
                    // inside the element are kept as written.
                    uploadServiceURL = node.InnerText;
                }
                return uploadServiceURL;
            }
        }
        [ChildNode("ScannerLocation", "scannerLocation")]
        public static string ScannerLocation
        {
            get
            {
                if (string.IsNullOrEmpty(scannerLocation))
                {
                    XmlDocument xdConfig = new XmlDocument();
                    xdConfig.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    XmlNode node = xdConfig.SelectSingleNode("//MiberaDocumentScanner/ScannerLocation");
                    // The text is returned exactly as stored, with no check that it names a real
                    // path or location.
                    scannerLocation = node.InnerText;
                }
                return scannerLocation;
            }
        }

        [ChildNode("FaxServiceURL", "faxServiceURL")]
        public static string FaxServiceURL
        {
            get
            {
                // This value is read independently of UploadServiceURL, so the first call to each
                // property loads and parses the file again. The file may be parsed once per
                // setting before all of them are cached.
                if (string.IsNullOrEmpty(faxServiceURL))
                {
                    XmlDocument xdConfig = new XmlDocument();
                    xdConfig.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    XmlNode node = xdConfig.SelectSingleNode("//MiberaDocumentScanner/FaxServiceURL");
                    faxServiceURL = node.InnerText;
                }
                return faxServiceURL;
            }
        }

        [ChildNode("InwardVirtualFilePath", "inwardVirtualFilePath")]
        public static string InwardVirtualFilePath
        {
            get
            {
                if (string.IsNullOrEmpty(inwardVirtualFilePath))
                {
                    XmlDocument xdConfig = new XmlDocument();
                    xdConfig.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    XmlNode node = xdConfig.SelectSingleNode("//MiberaDocumentScanner/InwardVirtualFilePath");
                    inwardVirtualFilePath = node.InnerText;
                }
                return inwardVirtualFilePath;
            }
        }

        [ChildNode("InwardFilePath", "inwardFilePath")]
        public static string InwardFilePath
        {
            get
            {
                if (string.IsNullOrEmpty(inwardFilePath))
                {
                    XmlDocument xdConfig = new XmlDocument();
                    xdConfig.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    XmlNode node = xdConfig.SelectSingleNode("//MiberaDocumentScanner/InwardFilePath");
                    // The physical path is cached apart from InwardVirtualFilePath, and the two
                    // are never checked against each other.
                    inwardFilePath = node.InnerText;
                }
                return inwardFilePath;
            }
        }

        [ChildNode("OutwardVirtualFilePath", "outwardVirtualFilePath")]
        public static string OutwardVirtualFilePath
        {
            get
            {
                if (string.IsNullOrEmpty(outwardVirtualFilePath))
                {
                    XmlDocument xdConfig = new XmlDocument();
                    xdConfig.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    XmlNode node = xdConfig.SelectSingleNode("//MiberaDocumentScanner/OutwardVirtualFilePath");
                    outwardVirtualFilePath = node.InnerText;
                }
                return outwardVirtualFilePath;
            }
        }

        [ChildNode("OutwardFilePath", "outwardFilePath")]
        public static string OutwardFilePath
        {
            get
            {
                if (string.IsNullOrEmpty(outwardFilePath))
                {
                    XmlDocument xdConfig = new XmlDocument();
                    xdConfig.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    XmlNode node = xdConfig.SelectSingleNode("//MiberaDocumentScanner/OutwardFilePath");
                    // If the OutwardFilePath element is present but blank, the empty check above
                    // never sees a cached value, so the file is re-read on each access.
                    outwardFilePath = node.InnerText;
                }
                return outwardFilePath;
            }
        }

    }
}
