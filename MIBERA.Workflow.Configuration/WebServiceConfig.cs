/*
 * Exposes the MiberaWebService section of the XML settings file named by the
 * MiberaWorkflowConfiguration appSettings key as static properties. Most getters cache their value
 * in a private static field after the first successful read. They use an empty string, or -1 for
 * FaxTimerInterval, as the not-loaded marker, so later edits to the file are not seen by them.
 * ServiceIdle is the exception: it reads the file on every get, and its setter rewrites that
 * element and saves the file, so the next get sees the new value. The setter also passes the new
 * value to Configuration.Change before saving.
 */
using System;
using System.Xml;
using System.Configuration;

namespace MIBERA.Workflow.Configuration
{
    /// <summary>
    /// This class is used to add all the Mibera Web Service configurations
    /// </summary>
    [ParentNode("MiberaWebService")]
    public static class WebServiceConfig
    {
        #region Fields (11) 

        private static string faxIncomingFolder = string.Empty;
        private static string faxIncomingFolderVirtualPath = string.Empty;
        private static string faxIncomingFolderBackUp = string.Empty;
        private static string scannedDocumentsFolder = string.Empty;
        private static string scannedDocumentsFolderBackUp = string.Empty;
        private static string indexCatalog = string.Empty;
        private static bool serviceIdle;
        /// <summary>
        /// -1 is the not-loaded marker, which leaves 0 usable as a real setting. A configured value
        /// of -1 is therefore read from the file on every access.
        /// </summary>
        private static int faxTimerInterval = -1;
        private static string documentExtension = string.Empty;
        private static string metaDataServiceURL = string.Empty;
        private static string scannedDocumentsVirtualPath = string.Empty;

        #endregion Fields 

        #region Properties (11) 

        /// <summary>
        /// service status idle or not
        /// </summary>
        [ChildNode("ServiceIdle", "serviceIdle")]
        public static bool ServiceIdle
        {
            get
            {
                // No cache check here: every get reloads the file, so a value written by the
                // setter, or a hand edit to the file, is picked up at once.
                XmlDocument doc = new XmlDocument();
                doc.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                XmlNode xmlNode = doc.SelectSingleNode("//MiberaWebService/ServiceIdle");
                // The setter always writes "True" or "False", which Convert.ToBoolean reads back.
                // Any other text in the element throws FormatException here.
                serviceIdle = Convert.ToBoolean(xmlNode.InnerText);
                return serviceIdle;
            }
            set
            {
                // The current file is loaded first so that the save below writes back every other
                // section and element as it is now, with only ServiceIdle changed.
                XmlDocument doc = new XmlDocument();
                doc.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                // A missing ServiceIdle element gives a null node, and the next line throws before
                // anything is changed or saved.
                XmlNode xmlNode = doc.SelectSingleNode("//MiberaWebService/ServiceIdle");
                xmlNode.InnerText = value.ToString();
                // Configuration.Change receives the section name, the element name and the new
                // text. It runs before the save, so if it throws, the file on disk keeps its old
                // value.
                Configuration.Change("MiberaWebService","ServiceIdle", value.ToString());
                // The whole document is written back over the file. If the write fails, it throws
                // here after Change has already run.
                doc.Save(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
            }
        }


        /// <summary>
        /// get the fax incoming folder.
        /// </summary>
        [ChildNode("FaxIncomingFolder", "faxIncomingFolder")]
        public static string FaxIncomingFolder
        {
            get
            {
                // An empty string means not loaded. An empty FaxIncomingFolder element leaves it
                // empty, so the file is reloaded on each access.
                if(string.IsNullOrEmpty(faxIncomingFolder))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    XmlNode xmlNode = doc.SelectSingleNode("//MiberaWebService/FaxIncomingFolder");
                    faxIncomingFolder = xmlNode.InnerText;
                }
                return faxIncomingFolder;
            }
        }

        /// <summary>
        /// get the fax incoming folder virtual path.
        /// </summary>
        [ChildNode("FaxIncomingFolderVirtualPath", "faxIncomingFolderVirtualPath")]
        public static string FaxIncomingFolderVirtualPath
        {
            get
            {
                if (string.IsNullOrEmpty(faxIncomingFolderVirtualPath))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    XmlNode xmlNode = doc.SelectSingleNode("//MiberaWebService/FaxIncomingFolderVirtualPath");
                    // Cached apart from FaxIncomingFolder, so the physical folder and its virtual
                    // path are read and can change independently in the file.
                    faxIncomingFolderVirtualPath = xmlNode.InnerText;
                }
                return faxIncomingFolderVirtualPath;
            }
        }

        /// <summary>
        /// get fax incoming backup folder
        /// </summary>
        [ChildNode("FaxIncomingFolderBackUp", "faxIncomingFolderBackUp")]
        public static string FaxIncomingFolderBackUp
        {
            get
            {
                if(string.IsNullOrEmpty(faxIncomingFolderBackUp))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    XmlNode xmlNode = doc.SelectSingleNode("//MiberaWebService/FaxIncomingFolderBackUp");
                    // Read only once per process, like the other folder paths; a changed backup
                    // folder in the file takes effect only after a restart.
                    faxIncomingFolderBackUp = xmlNode.InnerText;
                }
                return faxIncomingFolderBackUp;
            }
        }

        /// <summary>
        /// Get the scanned documents folder
        /// </summary>
        [ChildNode("ScannedDocumentsFolder", "scannedDocumentsFolder")]
        public static string ScannedDocumentsFolder
        {
            get
            {
                if(string.IsNullOrEmpty(scannedDocumentsFolder))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    XmlNode xmlNode = doc.SelectSingleNode("//MiberaWebService/ScannedDocumentsFolder");
                    // With no ScannedDocumentsFolder element, InnerText on the null node throws
                    // NullReferenceException, and the field stays empty so the next access
                    // retries.
                    scannedDocumentsFolder = xmlNode.InnerText;
                }
                return scannedDocumentsFolder;
            }
        }

        /// <summary>
        /// Get the scanned documents backup folder
        /// </summary>
        [ChildNode("ScannedDocumentsFolderBackUp", "scannedDocumentsFolderBackUp")]
        public static string ScannedDocumentsFolderBackUp
        {
            get
            {
                if (string.IsNullOrEmpty(scannedDocumentsFolderBackUp))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    XmlNode xmlNode = doc.SelectSingleNode("//MiberaWebService/ScannedDocumentsFolderBackUp");
                    scannedDocumentsFolderBackUp = xmlNode.InnerText;
                }
                return scannedDocumentsFolderBackUp;
            }
        }

        /// <summary>
        /// get index catalog
        /// </summary>
        [ChildNode("IndexCatalog", "indexCatalog")]
        public static string IndexCatalog
        {
            get
            {
                if(string.IsNullOrEmpty(indexCatalog))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    XmlNode xmlNode = doc.SelectSingleNode("//MiberaWebService/IndexCatalog");
                    // The catalog name is returned exactly as written in the element, whitespace
                    // included.
                    indexCatalog = xmlNode.InnerText;
                }
                return indexCatalog;
            }
        }

        /// <summary>
        /// get fax timer interval
        /// </summary>
        [ChildNode("FaxTimerInterval", "faxTimerInterval")]
        public static int FaxTimerInterval
        {
            get
            {
                // Compares against the -1 marker rather than 0, so a configured 0 is cached like
                // any other number.
                if(faxTimerInterval==-1)
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    XmlNode xmlNode = doc.SelectSingleNode("//MiberaWebService/FaxTimerInterval");
                    // Convert.ToInt32 throws FormatException for non-numeric text and
                    // OverflowException for values outside the Int32 range. In either case the
                    // field stays -1 and the next access retries. No unit or range is checked
                    // here.
                    faxTimerInterval = Convert.ToInt32(xmlNode.InnerText);
                }
                return faxTimerInterval;
            }
        }

        /// <summary>
        /// Get document extension
        /// </summary>
        [ChildNode("DocumentExtension", "documentExtension")]
        public static string DocumentExtension
        {
            get 
            {
                if(string.IsNullOrEmpty(documentExtension))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    XmlNode xmlNode = doc.SelectSingleNode("//MiberaWebService/DocumentExtension");
                    // Stored as written, so whether the value starts with a dot depends only on
                    // the XML file.
                    documentExtension = xmlNode.InnerText;
                }
                return documentExtension;
            }
        }

        /// <summary>
        /// Get meta data service url
        /// </summary>
        [ChildNode("MetaDataServiceURL", "metaDataServiceURL")]
        public static string MetaDataServiceURL
        {
            get 
            {
                if(string.IsNullOrEmpty(metaDataServiceURL))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    XmlNode xmlNode = doc.SelectSingleNode("//MiberaWebService/MetaDataServiceURL");
                    // Kept as a plain string; no URL parsing or validation happens here, so a
                    // malformed value is returned unchanged.
                    metaDataServiceURL = xmlNode.InnerText;
                }
                return metaDataServiceURL;
            }
        }
        /// <summary>
        /// Get scanned documents virtual path
        /// </summary>
        [ChildNode("ScannedDocumentsVirtualPath", "scannedDocumentsVirtualPath")]
        public static string ScannedDocumentsVirtualPath
        {
            get
            {
                if (string.IsNullOrEmpty(scannedDocumentsVirtualPath))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    XmlNode xmlNode = doc.SelectSingleNode("//MiberaWebService/ScannedDocumentsVirtualPath");
                    // Last of the cached paths; like the others, it keeps the first non-empty
                    // value for the rest of the process.
                    scannedDocumentsVirtualPath = xmlNode.InnerText;
                }
                return scannedDocumentsVirtualPath;
            }
        }
        #endregion Properties 

    }
}
