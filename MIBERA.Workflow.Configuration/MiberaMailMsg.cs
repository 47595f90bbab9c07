/*
 * Serves the mail and notification settings held under the MiberaMailMsg element of the XML file
 * named by the MiberaWorkflowConfiguration app setting. The getters fall into three groups. Most
 * strings, SmtpPort and the two nullable flags load the file only until their static field holds a
 * value, then return that value for the life of the process. SplitMailBody, EmailPassword,
 * EnableSsl, Host, IsExchange and EnableSendMsg load the file on every read, so edits take effect
 * at once. ServiceLog caches only a true value. No getter depends on another.
 */
namespace MIBERA.Workflow.Configuration
{
    using MIBERA.Workflow.Configuration;
    using System;
    using System.Configuration;
    using System.Xml;

    /// <summary>
    /// Every getter loads the XML file named by the "MiberaWorkflowConfiguration" app setting and
    /// reads a child of MiberaMailMsg. A missing element makes SelectSingleNode return null, so
    /// InnerText throws a NullReferenceException.
    /// </summary>
    [ParentNode("MiberaMailMsg")]
    public static class MiberaMailMsg
    {
        /// <summary>
        /// An empty string marks a string setting as not yet loaded. An element with empty text is
        /// therefore never cached and is parsed again on every read.
        /// </summary>
        private static string _SMTPServerIP = string.Empty;
        /// <summary>
        /// -1 marks the port as not loaded. If the file itself holds -1, that value is returned,
        /// but the file is reloaded on every read.
        /// </summary>
        private static int _SMTPPort = -1;
        private static string subjectTemplate = string.Empty;
        private static string errorSubjectTemplate = string.Empty;
        private static string targetPageURL = string.Empty;
        /// <summary>
        /// enableSendMsg, like splitMailBody, emailPassword, enableSsl, host and isExchange, is
        /// assigned by its getter on each read but never tested. It only holds the last value read
        /// and does not act as a cache.
        /// </summary>
        private static bool enableSendMsg = false;
        private static string systemSenderEmailAdderss = string.Empty;
        private static string dummyPageVPath = string.Empty;
        private static string dummyPageVPathExternal = string.Empty;
        private static string approvePath = string.Empty;
        private static string rejectPath = string.Empty;
        private static string assignPath = string.Empty;
        private static string notificationQueue = string.Empty;
        private static string initiatorBodyTemplate = string.Empty;
        private static string submitBodyTemplate = string.Empty;
        private static string actionBodyTemplate = string.Empty;
        private static string assignBodyTemplate = string.Empty;
        private static string notifyBodyTemplate = string.Empty;
        private static string errorBodyTemplate = string.Empty;
        private static string notAuthorizedGroup = string.Empty;
        /// <summary>
        /// Nullable so that null, not false, means not loaded. A false read from the file is then
        /// cached just as firmly as true.
        /// </summary>
        private static bool? initiatorOnCC;
        private static bool? showProcessStages;
        private static string companyName = string.Empty;
        private static string administratorEmail = string.Empty;
        private static string adminUsername = string.Empty;
        private static string panelEmailNotificationcolor = string.Empty;
        /// <summary>
        /// serviceLog starts false, and false is also its not-loaded marker, so ServiceLog caches
        /// only a true value.
        /// </summary>
        private static bool serviceLog = false;
        private static bool enableSsl = false;
        private static string host = string.Empty;
        private static bool isExchange = false;
        private static string emailPassword = string.Empty;
        private static bool splitMailBody = false;

        /// <summary>
        /// Gets a Value of SplitMailBody 
        /// </summary>
        [ChildNode("SplitMailBody", "splitMailBody")]
        public static bool SplitMailBody
        {
            // Reads the file on every access with no caching. A changed SplitMailBody takes effect
            // on the next read, at the cost of a full load and parse each time.
            get 
            {
                XmlDocument document = new XmlDocument();
                document.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                XmlNode node = document.SelectSingleNode("//MiberaMailMsg/SplitMailBody");
                // Convert.ToBoolean accepts True or False in any letter case, with surrounding
                // white space. Any other text, including 1, 0 or an empty element, throws
                // FormatException.
                splitMailBody = Convert.ToBoolean(node.InnerText);
                return splitMailBody;
            }
        }
        
        /// <summary>
        /// Gets a Value of Email Password 
        /// </summary>
        [ChildNode("EmailPassword", "emailPassword")]
        public static string EmailPassword
        {
            // Like SplitMailBody, this getter reloads the file each time, so the returned text
            // reflects the file as it is at the moment of the call.
            get 
            {
                XmlDocument document = new XmlDocument();
                document.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                XmlNode node = document.SelectSingleNode("//MiberaMailMsg/EmailPassword");
                emailPassword = node.InnerText;
                return emailPassword;
            }
        }

        /// <summary>
        /// Gets a Value of enableSsl 
        /// </summary>
        [ChildNode("EnableSsl", "enableSsl")]
        public static bool EnableSsl
        {
            // Uncached like the other flags in this group, so an invalid value throws on every
            // call rather than once.
            get 
            {
                XmlDocument document = new XmlDocument();
                document.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                XmlNode node = document.SelectSingleNode("//MiberaMailMsg/EnableSsl");
                enableSsl = Convert.ToBoolean(node.InnerText);
                return enableSsl;
            }
        }

        /// <summary>
        /// Gets a Value of Host 
        /// </summary>
        [ChildNode("Host", "host")]
        public static string Host
        {
            // Host is read afresh on each call and comes from a different element than
            // SMTPServerIP, which SmtpHost caches. The two can hold different values.
            get 
            {
                XmlDocument document = new XmlDocument();
                document.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                XmlNode node = document.SelectSingleNode("//MiberaMailMsg/Host");
                host = node.InnerText;
                return host;
            }
        }
        /// <summary>
        /// Gets a Value of isExchange 
        /// </summary>
        [ChildNode("IsExchange", "isExchange")]
        public static bool IsExchange
        {
            get
            {
                XmlDocument document = new XmlDocument();
                document.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                XmlNode node = document.SelectSingleNode("//MiberaMailMsg/IsExchange");
                isExchange = Convert.ToBoolean(node.InnerText);
                return isExchange;
            }
        }

        /// <summary>
        /// Gets a Value of SMTPServerIP 
        /// </summary>
        [ChildNode("SMTPServerIP", "_SMTPServerIP")]
        public static string SmtpHost
        {
            // The property name differs from the element it reads: SmtpHost returns the
            // SMTPServerIP element and caches it after the first non-empty read.
            get
            {
                if (string.IsNullOrEmpty(_SMTPServerIP))
                {
                    XmlDocument document = new XmlDocument();
                    document.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    // The text is stored as is; nothing here parses or resolves it.
                    XmlNode node = document.SelectSingleNode("//MiberaMailMsg/SMTPServerIP");
                    _SMTPServerIP = node.InnerText;
                }

                return _SMTPServerIP;
            }
        }

        /// <summary>
        /// Gets a Value of SMTPPort 
        /// </summary>
        [ChildNode("SMTPPort", "_SMTPPort")]
        public static int SmtpPort
        {
            get
            {
                // Checked against -1 rather than 0, so a port of 0 read from the file is cached
                // and returned.
                if (_SMTPPort == -1)
                {
                    XmlDocument document = new XmlDocument();
                    document.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    XmlNode node = document.SelectSingleNode("//MiberaMailMsg/SMTPPort");
                    // Convert.ToInt32 throws FormatException for non-numeric or empty text and
                    // OverflowException outside the Int32 range. In either case _SMTPPort stays
                    // -1, and the next read tries the file again.
                    _SMTPPort = Convert.ToInt32(node.InnerText);
                }

                return _SMTPPort;
            }
        }
        /// <summary>
        /// Gets a Value of SubjectTemplate 
        /// </summary>
        [ChildNode("SubjectTemplate", "subjectTemplate")]
        public static string SubjectTemplate
        {
            get
            {
                // Cached after the first non-empty read, so a template edited in the file is not
                // picked up until the process restarts.
                if (string.IsNullOrEmpty(subjectTemplate))
                {
                    XmlDocument document = new XmlDocument();
                    document.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    // The // prefix finds a MiberaMailMsg element at any depth, and only the first
                    // match in document order is used.
                    XmlNode node = document.SelectSingleNode("//MiberaMailMsg/SubjectTemplate");
                    subjectTemplate = node.InnerText;
                }

                return subjectTemplate;
            }
        }

        /// <summary>
        /// Gets a Value of ErrorSubjectTemplate 
        /// </summary>
        [ChildNode("ErrorSubjectTemplate", "errorSubjectTemplate")]
        public static string ErrorSubjectTemplate
        {
            get
            {
                if (string.IsNullOrEmpty(errorSubjectTemplate))
                {
                    XmlDocument document = new XmlDocument();
                    document.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    XmlNode node = document.SelectSingleNode("//MiberaMailMsg/ErrorSubjectTemplate");
                    // Each template getter keeps its own cache, so the subject templates and each
                    // body template load the whole file on separate first reads.
                    errorSubjectTemplate = node.InnerText;
                }

                return errorSubjectTemplate;
            }
        }

        /// <summary>
        /// Gets a Value of InitiatorBodyTemplate 
        /// </summary>
        [ChildNode("InitiatorBodyTemplate", "initiatorBodyTemplate")]
        public static string InitiatorBodyTemplate
        {
            get
            {
                if (string.IsNullOrEmpty(initiatorBodyTemplate))
                {
                    XmlDocument document = new XmlDocument();
                    document.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    XmlNode node = document.SelectSingleNode("//MiberaMailMsg/InitiatorBodyTemplate");
                    // InnerText joins the text of all descendant nodes and drops their markup. A
                    // body template holding HTML must be escaped or wrapped in CDATA to keep its
                    // tags.
                    initiatorBodyTemplate = node.InnerText;
                }

                return initiatorBodyTemplate;
            }
        }

        /// <summary>
        /// Gets a Value of SubmitBodyTemplate 
        /// </summary>
        [ChildNode("SubmitBodyTemplate", "submitBodyTemplate")]
        public static string SubmitBodyTemplate
        {
            get
            {
                if (string.IsNullOrEmpty(submitBodyTemplate))
                {
                    XmlDocument document = new XmlDocument();
                    document.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    XmlNode node = document.SelectSingleNode("//MiberaMailMsg/SubmitBodyTemplate");
                    // The text comes back as stored, including leading or trailing spaces and line
                    // breaks inside the element.
                    submitBodyTemplate = node.InnerText;
                }

                return submitBodyTemplate;
            }
        }

        /// <summary>
        /// Gets a Value of ActionBodyTemplate 
        /// </summary>
        [ChildNode("ActionBodyTemplate", "actionBodyTemplate")]
        public static string ActionBodyTemplate
        {
            get
            {
                if (string.IsNullOrEmpty(actionBodyTemplate))
                {
                    XmlDocument document = new XmlDocument();
                    document.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    XmlNode node = document.SelectSingleNode("//MiberaMailMsg/ActionBodyTemplate");
                    actionBodyTemplate = node.InnerText;
                }

                return actionBodyTemplate;
            }
        }

        /// <summary>
        /// Gets a Value of AssignBodyTemplate 
        /// </summary>
        [ChildNode("AssignBodyTemplate", "assignBodyTemplate")]
        public static string AssignBodyTemplate
        {
            get
            {
                if (string.IsNullOrEmpty(assignBodyTemplate))
                {
                    XmlDocument document = new XmlDocument();
                    document.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    XmlNode node = document.SelectSingleNode("//MiberaMailMsg/AssignBodyTemplate");
                    assignBodyTemplate = node.InnerText;
                }

                return assignBodyTemplate;
            }
        }

        /// <summary>
        /// Gets a Value of NotifyBodyTemplate 
        /// </summary>
        [ChildNode("NotifyBodyTemplate", "notifyBodyTemplate")]
        public static string NotifyBodyTemplate
        {
            get
            {
                if (string.IsNullOrEmpty(notifyBodyTemplate))
                {
                    XmlDocument document = new XmlDocument();
                    document.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    XmlNode node = document.SelectSingleNode("//MiberaMailMsg/NotifyBodyTemplate");
                    notifyBodyTemplate = node.InnerText;
                }

                return notifyBodyTemplate;
            }
        }

        /// <summary>
        /// Gets a Value of ErrorBodyTemplate 
        /// </summary>
        [ChildNode("ErrorBodyTemplate", "errorBodyTemplate")]
        public static string ErrorBodyTemplate
        {
            get
            {
                if (string.IsNullOrEmpty(errorBodyTemplate))
                {
                    XmlDocument document = new XmlDocument();
                    document.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    XmlNode node = document.SelectSingleNode("//MiberaMailMsg/ErrorBodyTemplate");
                    errorBodyTemplate = node.InnerText;
                }

                return errorBodyTemplate;
            }
        }

        /// <summary>
        /// Gets a Value of TargetPageURL 
        /// </summary>
        [ChildNode("TargetPageURL", "targetPageURL")]
        public static string TargetPageURL
        {
            get
            {
                // Returned exactly as written in the file; nothing here checks its form.
                if (string.IsNullOrEmpty(targetPageURL))
                {
                    XmlDocument document = new XmlDocument();
                    document.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    XmlNode node = document.SelectSingleNode("//MiberaMailMsg/TargetPageURL");
                    targetPageURL = node.InnerText;
                }

                return targetPageURL;
            }
        }

        /// <summary>
        /// Gets a Value of EnableSendMsg indicates whether is process should send emails or not 
        /// </summary>
        [ChildNode("EnableSendMsg", "enableSendMsg")]
        public static bool EnableSendMsg
        {
            get
            {
                // Loaded on every read, so turning EnableSendMsg off in the file takes effect on
                // the next read without a restart. For example, changing the element from True to
                // False makes the very next call return false.
                XmlDocument document = new XmlDocument();
                document.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                XmlNode node = document.SelectSingleNode("//MiberaMailMsg/EnableSendMsg");
                enableSendMsg = Convert.ToBoolean(node.InnerText);

                return enableSendMsg;
            }
        }

        /// <summary>
        /// Gets a Value of SystemSenderEmailAdderss 
        /// </summary>
        [ChildNode("SystemSenderEmailAdderss", "systemSenderEmailAdderss")]
        public static string SystemSenderEmailAdderss
        {
            get
            {
                // XPath element names are case-sensitive, so the file must use
                // SystemSenderEmailAdderss exactly as written here.
                if (string.IsNullOrEmpty(systemSenderEmailAdderss))
                {
                    XmlDocument document = new XmlDocument();
                    document.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    XmlNode node = document.SelectSingleNode("//MiberaMailMsg/SystemSenderEmailAdderss");
                    systemSenderEmailAdderss = node.InnerText;
                }

                return systemSenderEmailAdderss;
            }
        }
        
        /// <summary>
        /// Gets a Value of DummyPageVPath 
        /// </summary>
        [ChildNode("DummyPageVPath", "dummyPageVPath")]
        public static string DummyPageVPath
        {
            get
            {
                // DummyPageVPath and DummyPageVPathExternal are separate elements with separate
                // caches; filling one does not load the other.
                if (string.IsNullOrEmpty(dummyPageVPath))
                {
                    XmlDocument document = new XmlDocument();
                    document.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    XmlNode node = document.SelectSingleNode("//MiberaMailMsg/DummyPageVPath");
                    dummyPageVPath = node.InnerText;
                }

                return dummyPageVPath;
            }
        }

        /// <summary>
        /// Gets a Value of DummyPageVPathExternal 
        /// </summary>
        [ChildNode("DummyPageVPathExternal", "dummyPageVPathExternal")]
        public static string DummyPageVPathExternal
        {
            get
            {
                if (string.IsNullOrEmpty(dummyPageVPathExternal))
                {
                    XmlDocument document = new XmlDocument();
                    document.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    XmlNode node = document.SelectSingleNode("//MiberaMailMsg/DummyPageVPathExternal");
                    dummyPageVPathExternal = node.InnerText;
                }

                return dummyPageVPathExternal;
            }
        }

        /// <summary>
        /// Gets a Value of ApprovePath 
        /// </summary>
        [ChildNode("ApprovePath", "approvePath")]
        public static string ApprovePath
        {
            get
            {
                // ApprovePath, RejectPath and AssignPath each cache independently. An empty
                // element leaves its cache empty and is reread each time.
                if (string.IsNullOrEmpty(approvePath))
                {
                    XmlDocument document = new XmlDocument();
                    document.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    XmlNode node = document.SelectSingleNode("//MiberaMailMsg/ApprovePath");
                    approvePath = node.InnerText;
                }

                return approvePath;
            }
        }

        /// <summary>
        /// Gets a Value of RejectPath 
        /// </summary>
        [ChildNode("RejectPath", "rejectPath")]
        public static string RejectPath
        {
            get
            {
                if (string.IsNullOrEmpty(rejectPath))
                {
                    XmlDocument document = new XmlDocument();
                    document.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    XmlNode node = document.SelectSingleNode("//MiberaMailMsg/RejectPath");
                    rejectPath = node.InnerText;
                }

                return rejectPath;
            }
        }
        
        /// <summary>
        /// Gets a Value of AssignPath 
        /// </summary>
        [ChildNode("AssignPath", "assignPath")]
        public static string AssignPath
        {
            get
            {
                if (string.IsNullOrEmpty(assignPath))
                {
                    XmlDocument document = new XmlDocument();
                    document.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    XmlNode node = document.SelectSingleNode("//MiberaMailMsg/AssignPath");
                    assignPath = node.InnerText;
                }

                return assignPath;
            }
        }

        /// <summary>
        /// Gets a Value of NotificationQueue
        /// </summary>
        [ChildNode("NotificationQueue", "notificationQueue")]
        public static string NotificationQueue
        {
            get
            {
                // NotificationQueue is returned as plain text; nothing here checks the value.
                if (string.IsNullOrEmpty(notificationQueue))
                {
                    XmlDocument document = new XmlDocument();
                    document.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    XmlNode node = document.SelectSingleNode("//MiberaMailMsg/NotificationQueue");
                    notificationQueue = node.InnerText;
                }

                return notificationQueue;
            }
        }

        /// <summary>
        /// Gets a Value of InitiatorOnCC
        /// </summary>
        [ChildNode("InitiatorOnCC", "initiatorOnCC")]
        public static bool InitiatorOnCC
        {
            get
            {
                // Convert.ToBoolean runs only on the first read. If it throws, initiatorOnCC stays
                // null and the next read tries again.
                if (!initiatorOnCC.HasValue)
                {
                    XmlDocument document = new XmlDocument();
                    document.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    XmlNode node = document.SelectSingleNode("//MiberaMailMsg/InitiatorOnCC");
                    initiatorOnCC = Convert.ToBoolean(node.InnerText);
                }

                // .Value cannot throw here, because the branch above either assigned the field or
                // threw.
                return initiatorOnCC.Value;
            }
        }

        /// <summary>
        /// Gets a Value of NotAuthorizedGroup 
        /// </summary>
        [ChildNode("NotAuthorizedGroup", "notAuthorizedGroup")]
        public static string NotAuthorizedGroup
        {
            get
            {
                // Cached like the other strings, so clearing the element in the file after the
                // first read has no effect until restart.
                if (string.IsNullOrEmpty(notAuthorizedGroup))
                {
                    XmlDocument document = new XmlDocument();
                    document.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    XmlNode node = document.SelectSingleNode("//MiberaMailMsg/NotAuthorizedGroup");
                    notAuthorizedGroup = node.InnerText;
                }

                return notAuthorizedGroup;
            }
        }

        /// <summary>
        /// Gets a Value of ShowProcessStages 
        /// </summary>
        [ChildNode("ShowProcessStages", "showProcessStages")]
        public static bool ShowProcessStages
        {
            get
            {
                // Same nullable cache as InitiatorOnCC: one parse on the first read, then the
                // stored value until restart.
                if (!showProcessStages.HasValue)
                {
                    XmlDocument document = new XmlDocument();
                    document.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    XmlNode node = document.SelectSingleNode("//MiberaMailMsg/ShowProcessStages");
                    showProcessStages = Convert.ToBoolean(node.InnerText);
                }
                return showProcessStages.Value;
            }
        }

        /// <summary>
        /// Gets a Value of CompanyName 
        /// </summary>
        [ChildNode("CompanyName", "companyName")]
        public static string CompanyName
        {
            get
            {
                if (string.IsNullOrEmpty(companyName))
                {
                    XmlDocument document = new XmlDocument();
                    document.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    XmlNode node = document.SelectSingleNode("//MiberaMailMsg/CompanyName");
                    companyName = node.InnerText;
                }

                return companyName;
            }
        }

        /// <summary>
        /// Gets a Value of AdministratorEmail 
        /// </summary>
        [ChildNode("AdministratorEmail", "administratorEmail")]
        public static string AdministratorEmail
        {
            get
            {
                if (string.IsNullOrEmpty(administratorEmail))
                {
                    XmlDocument document = new XmlDocument();
                    document.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    XmlNode node = document.SelectSingleNode("//MiberaMailMsg/AdministratorEmail");
                    administratorEmail = node.InnerText;
                }

                return administratorEmail;
            }
        }

        /// <summary>
        /// Gets a Value of AdminUsername 
        /// </summary>
        [ChildNode("AdminUsername", "adminUsername")]
        public static string AdminUsername
        {
            get
            {
                // AdminUsername reads its own element under MiberaMailMsg, a different element
                // from the ActiveDirectory DomainUsername setting.
                if (string.IsNullOrEmpty(adminUsername))
                {
                    XmlDocument document = new XmlDocument();
                    document.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    XmlNode node = document.SelectSingleNode("//MiberaMailMsg/AdminUsername");
                    adminUsername = node.InnerText;
                }

                return adminUsername;
            }
        }

        /// <summary>
        /// Gets a Value of PanelEmailNotificationcolor 
        /// </summary>
        [ChildNode("PanelEmailNotificationcolor", "panelEmailNotificationcolor")]
        public static string PanelEmailNotificationcolor
        {
            get
            {
                // The text is returned unparsed; no colour format is checked here.
                if (string.IsNullOrEmpty(panelEmailNotificationcolor))
                {
                    XmlDocument document = new XmlDocument();
                    document.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    XmlNode node = document.SelectSingleNode("//MiberaMailMsg/PanelEmailNotificationcolor");
                    panelEmailNotificationcolor = node.InnerText;
                }

                return panelEmailNotificationcolor;
            }
        }

        [ChildNode("ServiceLog", "serviceLog")]
        public static bool ServiceLog
        {
            get
            {
                // Because false doubles as the not-loaded marker, a false setting reloads the file
                // on every read while true is cached. For example, if the file says False, each
                // call parses it again. Once it is changed to True, the next call caches true, and
                // changing it back to False is not seen until restart.
                if (! serviceLog)
                {
                    XmlDocument document = new XmlDocument();
                    document.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    XmlNode node = document.SelectSingleNode("//MiberaMailMsg/ServiceLog");
                    serviceLog = Convert.ToBoolean(node.InnerText);
                }

                return serviceLog;
            }
        }
    }
}
