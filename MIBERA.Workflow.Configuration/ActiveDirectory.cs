/*
 * Reads six settings from the ActiveDirectory element of an XML file whose path is held in the
 * MiberaWorkflowConfiguration app setting. Each static property checks its own backing field and
 * loads and parses the whole file only while that field is empty. After that it keeps the element
 * text for the life of the process. The getters share no state with one another, so calls may come
 * in any order, but a file edited after a value is cached is not seen until restart.
 */
namespace MIBERA.Workflow.Configuration
{
    using MIBERA.Workflow.Configuration;
    using System;
    using System.Configuration;
    using System.Xml;

    [ParentNode("ActiveDirectory")]
    public static class ActiveDirectory
    {
        /// <summary>
        /// Each field starts as string.Empty, which its getter treats as not loaded. An element
        /// whose text is empty therefore never gets cached, and the file is parsed again on every
        /// read.
        /// </summary>
        private static string sDomain = string.Empty;
        private static string sDomainUsername = string.Empty;
        private static string sDomainPassword = string.Empty;
        private static string sPosition = string.Empty;
        private static string sManager = string.Empty;
        private static string sActiveDirectoryPassword = string.Empty;

        /// <summary>
        /// Gets a Value of Domian
        /// </summary>
        [ChildNode("Domain", "sDomain")]
        public static string Domain
        {
            get
            {
                // Two threads that read before the cache is set may both load the file. Each
                // stores the text it read.
                if (String.IsNullOrEmpty(sDomain))
                {
                    XmlDocument document = new XmlDocument();

                    // The app setting must name a readable, well-formed file. Otherwise Load
                    // throws and the field stays empty, so the next read tries again.
                    document.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    // The leading // matches an ActiveDirectory element at any depth.
                    // SelectSingleNode returns only the first match in document order, so a second
                    // Domain element is ignored.
                    XmlNode node = document.SelectSingleNode("//ActiveDirectory/Domain");
                    // If the Domain element is missing, SelectSingleNode returns null and reading
                    // InnerText throws NullReferenceException. InnerText also joins the text of
                    // any child elements.
                    sDomain = node.InnerText;
                }

                return sDomain;
            }
        }
        
        /// <summary>
        /// Gets a Value of DomianUsername
        /// </summary>
        [ChildNode("DomainUsername", "sDomainUsername")]
        public static string DomainUsername
        {
            get
            {
                if (String.IsNullOrEmpty(sDomainUsername))
                {
                    XmlDocument document = new XmlDocument();

                    document.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    XmlNode node = document.SelectSingleNode("//ActiveDirectory/DomainUsername");
                    sDomainUsername = node.InnerText;
                }

                return sDomainUsername;
            }
        }

        /// <summary>
        /// Gets a Value of DomianPassword
        /// </summary>
        [ChildNode("DomainPassword", "sDomainPassword")]
        public static string DomainPassword
        {
            get
            {
                if (String.IsNullOrEmpty(sDomainPassword))
                {
                    XmlDocument document = new XmlDocument();

                    document.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    XmlNode node = document.SelectSingleNode("//ActiveDirectory/DomainPassword");
                    sDomainPassword = node.InnerText;
                }

                return sDomainPassword;
            }
        }

        /// <summary>
        /// Gets a Value of position attribute name
        /// </summary>
        [ChildNode("PositionAttribute", "sPosition")]
        public static string PositionAttribute
        {
            get
            {
                if (String.IsNullOrEmpty(sPosition))
                {
                    XmlDocument document = new XmlDocument();

                    document.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    XmlNode node = document.SelectSingleNode("//ActiveDirectory/PositionAttribute");
                    sPosition = node.InnerText;
                }

                return sPosition;
            }
        }

        /// <summary>
        /// Gets a Value of manager attribute name
        /// </summary>
        [ChildNode("ManagerAttribute", "sManager")]
        public static string ManagerAttribute
        {
            get
            {
                if (String.IsNullOrEmpty(sManager))
                {
                    XmlDocument document = new XmlDocument();

                    document.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    XmlNode node = document.SelectSingleNode("//ActiveDirectory/ManagerAttribute");
                    sManager = node.InnerText;
                }

                return sManager;
            }
        }

        /// <summary>
        /// ActiveDirectoryPassword follows the same load-once pattern as the other properties. The
        /// second ChildNode argument is the backing field's name as a plain string, so renaming the
        /// field does not update it.
        /// </summary>
        [ChildNode("ActiveDirectoryPassword", "sActiveDirectoryPassword")]
        public static string ActiveDirectoryPassword
        {
            get
            {
                if (String.IsNullOrEmpty(sActiveDirectoryPassword))
                {
                    XmlDocument document = new XmlDocument();

                    document.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    XmlNode node = document.SelectSingleNode("//ActiveDirectory/ActiveDirectoryPassword");
                    sActiveDirectoryPassword = node.InnerText;
                }

                return sActiveDirectoryPassword;
            }
        }

    }
}
