/*
 * Serves the website settings as static properties, each read from the XML file named by the
 * MiberaWorkflowConfiguration app setting. Every getter loads the full file, selects the first
 * //MiberaWebsite/<Name> element and converts its inner text to the property's type. String
 * properties cache once they hold a non-empty value, nullable-backed bools cache after the first
 * read, and MaxFileUploadSize and DaysDifferenceinSearch use 0 and -1 as not-loaded markers.
 * DelayLog, RejectNote, Cloud, HRStructure, UseLargeFontOnTaskForm and HRIntegrated keep no cache
 * and re-read the file on every call, so they follow edits to the file.
 */
using System.Data.SqlClient;
using System.Xml;
using System.Configuration;
using System;

namespace MIBERA.Workflow.Configuration
{
    /// <summary>
    /// Static settings for the website, read from the file named by the
    /// "MiberaWorkflowConfiguration" app setting. Each property loads that whole file and takes
    /// the first matching element under the MiberaWebsite node, wherever that node sits in the
    /// document.
    /// </summary>
    [ParentNode("MiberaWebsite")]
    public static class WebsiteConfig
    {
        /// <summary>
        /// The initial values serve as not-loaded markers for the cached getters: string.Empty for
        /// the strings, 0 for maxFileUploadSize and -1 for iDaysDifferenceinSearch.
        /// </summary>
        private static string submitWorkflowUrl = string.Empty;
        private static double maxFileUploadSize = 0;
        private static string errorLogPath = string.Empty;
        private static string sAttachmentVirtualPath = string.Empty;
        private static string sAttachmentPath = string.Empty;

        private static string sStampsVirtualPath = string.Empty;
        private static string sStampsPath = string.Empty;
        private static string sSignaturesVirtualPath = string.Empty;
        private static string sSignaturesPath = string.Empty;

        private static string sRuntimePath = string.Empty;
        private static string sRuntimeVirtualPath = string.Empty;

        private static string sEmployeePhotoVirtualPath = string.Empty;
        private static string sEmployeePhotoPath = string.Empty;
        private static bool useLargeFontOnTaskForm = false;

        private static string sWorkflowHtmlFormsVirtualPath = string.Empty;
        private static string sWorkflowHtmlFormsPhysicalPath = string.Empty;
        private static string sHtmlGenerationServicePath = string.Empty;
        /// <summary>
        /// Its getter overwrites this field before every return, so the initial true never reaches
        /// a caller.
        /// </summary>
        private static bool hrIntegrated = true;

        /// <summary>
        /// A null here means not yet read. Once a getter stores a bool, nothing resets the field,
        /// so the first value read lasts as long as the static state does.
        /// </summary>
        private static bool? disablePrintForm;
        private static bool? bEnableCompressForm;
        private static bool? bEnableEncryptForm;
        private static string sEncryptPassword;
        private static bool? bUnderMaintenance;

        private static bool? bshowApplicationTask;

        /// <summary>
        /// -1 marks not loaded, so a configured value of -1 is never cached and causes a fresh file
        /// read on every access. Any other integer, including 0, is cached after the first read.
        /// </summary>
        private static int iDaysDifferenceinSearch = -1;
        private static bool? bActivatePlans;
        private static string sInternalURL = string.Empty;
        private static string sExternalURL = string.Empty;

        private static bool? bPauseTaskForInitiatorOnly;
        private static bool? bAbsentEmployeesFromHR;
        private static bool? bActivateAutoApprove;
        /// <summary>
        /// These plain fields are assigned on each call of their getters and never tested, so each
        /// holds only the last value read.
        /// </summary>
        private static bool bHrStructre;
        private static string sProcessMultiApproval = string.Empty;
        private static bool bRejectNote;
        private static bool bDelayLog;

        private static bool cloud;

        /// <summary>
        /// There is no cache check: each access reloads and reparses the whole file, so a change to
        /// DelayLog in the file is seen on the next call.
        /// </summary>
        [ChildNode("DelayLog", "bDelayLog")]
        public static bool DelayLog
        {
            get
            {
                XmlDocument xdConfig = new XmlDocument();
                xdConfig.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                XmlNode node = xdConfig.SelectSingleNode("//MiberaWebsite/DelayLog");
                // Convert.ToBoolean accepts True or False in any letter case, with surrounding
                // whitespace allowed. Text such as 1 or yes throws FormatException, and a missing
                // element throws NullReferenceException before any conversion happens.
                bDelayLog = Convert.ToBoolean(node.InnerText);
                return bDelayLog;
            }
        }

        [ChildNode("RejectNote", "bRejectNote")]
        public static bool RejectNote
        {
            get
            {
                XmlDocument xdConfig = new XmlDocument();
                xdConfig.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                XmlNode node = xdConfig.SelectSingleNode("//MiberaWebsite/RejectNote");
                // The conversion rules are the same as for DelayLog: " false " gives false, and
                // "0" throws FormatException.
                bRejectNote = Convert.ToBoolean(node.InnerText);
                return bRejectNote;
            }
        }
        [ChildNode("ProcessMultiApproval", "sProcessMultiApproval")]
        public static string ProcessMultiApproval
        {
            get
            {
                // This branch runs while the cache is null or empty.
                if (string.IsNullOrEmpty(sProcessMultiApproval))
                {
                    XmlDocument xdConfig = new XmlDocument();
                    xdConfig.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    XmlNode node = xdConfig.SelectSingleNode("//MiberaWebsite/ProcessMultiApproval");
                    // The value is stored as raw text with no parsing. An element that is present
                    // but empty leaves the cache empty, so each later call reloads the file.
                    sProcessMultiApproval = node.InnerText;
                }
                return sProcessMultiApproval;
            }

        }

        [ChildNode("Cloud", "cloud")]
        public static bool Cloud
        {
            get
            {
                XmlDocument xdConfig = new XmlDocument();
                xdConfig.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                XmlNode node = xdConfig.SelectSingleNode("//MiberaWebsite/Cloud");
                // Like DelayLog, Cloud is recomputed on every access, so a caller that reads it
                // repeatedly parses the file each time.
                cloud = Convert.ToBoolean(node.InnerText);
                return cloud;
            }
        }
        [ChildNode("HRStructure", "bHrStructre")]
        public static bool HRStructure
        {
            get
            {
                XmlDocument xdConfig = new XmlDocument();
                xdConfig.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                XmlNode node = xdConfig.SelectSingleNode("//MiberaWebsite/HRStructure");
               // This is read on each call like the other uncached bools. The XPath names the
               // HRStructure element, not the bHrStructre field spelling.
               bHrStructre = Convert.ToBoolean(node.InnerText);
                return bHrStructre;
            }
        }
        [ChildNode("MaxFileUploadSize", "maxFileUploadSize")]
        public static double MaxFileUploadSize
        {
            get
            {
                // 0 doubles as the not-loaded marker. A file value of 10 is parsed to 10.0 and
                // cached, while a file value of 0 is stored as 0 and the next call loads the file
                // again.
                if (maxFileUploadSize == 0)
                {
                    XmlDocument xdConfig = new XmlDocument();
                    xdConfig.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    XmlNode node = xdConfig.SelectSingleNode("//MiberaWebsite/MaxFileUploadSize");
                    maxFileUploadSize = Convert.ToDouble(node.InnerText);
                }
                return maxFileUploadSize;
            }
        }

        [ChildNode("ErrorLogPath", "errorLogPath")]
        public static string ErrorLogPath
        {
            get
            {
                // The value is cached after the first non-empty read, and the path text is
                // returned as written, with no check that the folder exists.
                if (string.IsNullOrEmpty(errorLogPath))
                {
                    XmlDocument xdConfig = new XmlDocument();
                    xdConfig.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    XmlNode node = xdConfig.SelectSingleNode("//MiberaWebsite/ErrorLogPath");
                    errorLogPath = node.InnerText;
                }
                return errorLogPath;
            }
        }

        /// <summary>
        /// The property is named AttachmentPath, but it reads the AttachmentsPath element (with an
        /// s), so the file must use the element name in the XPath below.
        /// </summary>
        [ChildNode("AttachmentsPath", "sAttachmentPath")]
        public static string AttachmentPath
        {
            get
            {
                if (string.IsNullOrEmpty(sAttachmentPath))
                {
                    XmlDocument xdConfig = new XmlDocument();
                    xdConfig.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    XmlNode node = xdConfig.SelectSingleNode("//MiberaWebsite/AttachmentsPath");
                    sAttachmentPath = node.InnerText;
                }
                return sAttachmentPath;
            }
        }

        /// <summary>
        /// As with AttachmentPath, the element name carries the plural Attachments while the
        /// property name does not.
        /// </summary>
        [ChildNode("AttachmentsVirtualPath", "sAttachmentVirtualPath")]
        public static string AttachmentVirtualPath
        {
            get
            {
                if (string.IsNullOrEmpty(sAttachmentVirtualPath))
                {
                    XmlDocument xdConfig = new XmlDocument();
                    xdConfig.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    XmlNode node = xdConfig.SelectSingleNode("//MiberaWebsite/AttachmentsVirtualPath");
                    sAttachmentVirtualPath = node.InnerText;
                }
                return sAttachmentVirtualPath;
            }
        }

        /// <summary>
        /// Stamp paths are two separate elements, physical and virtual, each cached on its own, so
        /// a caller needing both triggers two file loads on first use.
        /// </summary>
        [ChildNode("StampsPath", "sStampsPath")]
        public static string StampsPath
        {
            get
            {
                if (string.IsNullOrEmpty(sStampsPath))
                {
                    XmlDocument xdConfig = new XmlDocument();
                    xdConfig.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    XmlNode node = xdConfig.SelectSingleNode("//MiberaWebsite/StampsPath");
                    sStampsPath = node.InnerText;
                }
                return sStampsPath;
            }
        }

        [ChildNode("StampsVirtualPath", "sStampsVirtualPath")]
        public static string StampsVirtualPath
        {
            get
            {
                if (string.IsNullOrEmpty(sStampsVirtualPath))
                {
                    XmlDocument xdConfig = new XmlDocument();
                    xdConfig.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    XmlNode node = xdConfig.SelectSingleNode("//MiberaWebsite/StampsVirtualPath");
                    sStampsVirtualPath = node.InnerText;
                }
                return sStampsVirtualPath;
            }
        }

        /// <summary>
        /// Signature paths follow the stamp pattern: physical and virtual values are independent
        /// elements and independent caches.
        /// </summary>
        [ChildNode("SignaturesPath", "sSignaturesPath")]
        public static string SignaturesPath
        {
            get
            {
                if (string.IsNullOrEmpty(sSignaturesPath))
                {
                    XmlDocument xdConfig = new XmlDocument();
                    xdConfig.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    XmlNode node = xdConfig.SelectSingleNode("//MiberaWebsite/SignaturesPath");
                    sSignaturesPath = node.InnerText;
                }
                return sSignaturesPath;
            }
        }

        [ChildNode("SignaturesVirtualPath", "sSignaturesVirtualPath")]
        public static string SignaturesVirtualPath
        {
            get
            {
                if (string.IsNullOrEmpty(sSignaturesVirtualPath))
                {
                    XmlDocument xdConfig = new XmlDocument();
                    xdConfig.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    XmlNode node = xdConfig.SelectSingleNode("//MiberaWebsite/SignaturesVirtualPath");
                    sSignaturesVirtualPath = node.InnerText;
                }
                return sSignaturesVirtualPath;
            }
        }

        /// <summary>
        /// The runtime physical path is cached apart from RuntimeVirtualPath, and the two are not
        /// checked for agreement.
        /// </summary>
        [ChildNode("RuntimePath", "sRuntimePath")]
        public static string RuntimePath
        {
            get
            {
                if (string.IsNullOrEmpty(sRuntimePath))
                {
                    XmlDocument xdConfig = new XmlDocument();
                    xdConfig.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    XmlNode node = xdConfig.SelectSingleNode("//MiberaWebsite/RuntimePath");
                    sRuntimePath = node.InnerText;
                }
                return sRuntimePath;
            }
        }

        [ChildNode("RuntimeVirtualPath", "sRuntimeVirtualPath")]
        public static string RuntimeVirtualPath
        {
            get
            {
                if (string.IsNullOrEmpty(sRuntimeVirtualPath))
                {
                    XmlDocument xdConfig = new XmlDocument();
                    xdConfig.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    XmlNode node = xdConfig.SelectSingleNode("//MiberaWebsite/RuntimeVirtualPath");
                    sRuntimeVirtualPath = node.InnerText;
                }
                return sRuntimeVirtualPath;
            }
        }

        [ChildNode("EmployeePhotoVirtualPath", "sEmployeePhotoVirtualPath")]
        public static string EmployeePhotoVirtualPath
        {
            get
            {
                if (string.IsNullOrEmpty(sEmployeePhotoVirtualPath))
                {
                    XmlDocument xdConfig = new XmlDocument();
                    xdConfig.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    XmlNode node = xdConfig.SelectSingleNode("//MiberaWebsite/EmployeePhotoVirtualPath");
                    sEmployeePhotoVirtualPath = node.InnerText;
                }
                return sEmployeePhotoVirtualPath;
            }
        }

        /// <summary>
        /// The physical path is cached once non-empty, and no check is made that the folder exists.
        /// </summary>
        [ChildNode("EmployeePhotoPath", "sEmployeePhotoPath")]
        public static string EmployeePhotoPath
        {
            get
            {
                if (string.IsNullOrEmpty(sEmployeePhotoPath))
                {
                    XmlDocument xdConfig = new XmlDocument();
                    xdConfig.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    XmlNode node = xdConfig.SelectSingleNode("//MiberaWebsite/EmployeePhotoPath");
                    sEmployeePhotoPath = node.InnerText;
                }
                return sEmployeePhotoPath;
            }
        }

        /// <summary>
        /// The value is returned as raw text. No URL parsing happens here, so a malformed value
        /// shows up only where callers use it.
        /// </summary>
        [ChildNode("SubmitWorkflowUrl", "submitWorkflowUrl")]
        public static string SubmitWorkflowUrl
        {
            get
            {
                if (string.IsNullOrEmpty(submitWorkflowUrl))
                {
                    XmlDocument xdConfig = new XmlDocument();
                    xdConfig.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    XmlNode node = xdConfig.SelectSingleNode("//MiberaWebsite/SubmitWorkflowUrl");
                    submitWorkflowUrl = node.InnerText;
                }
                return submitWorkflowUrl;
            }
        }

        /// <summary>
        /// This setting is uncached: every read reloads the file, so the font choice can be
        /// switched by editing the file while the process runs.
        /// </summary>
        [ChildNode("UseLargeFontOnTaskForm", "useLargeFontOnTaskForm")]
        public static bool UseLargeFontOnTaskForm
        {
            get
            {
                XmlDocument xdConfig = new XmlDocument();
                xdConfig.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                XmlNode node = xdConfig.SelectSingleNode("//MiberaWebsite/UseLargeFontOnTaskForm");
                useLargeFontOnTaskForm = Convert.ToBoolean(node.InnerText);
                return useLargeFontOnTaskForm;
            }
        }

        [ChildNode("WorkflowHtmlFormsVirtualPath", "sWorkflowHtmlFormsVirtualPath")]
        public static string WorkflowHtmlFormsVirtualPath
        {
            get
            {
                if (string.IsNullOrEmpty(sWorkflowHtmlFormsVirtualPath))
                {
                    XmlDocument xdConfig = new XmlDocument();
                    xdConfig.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    XmlNode node = xdConfig.SelectSingleNode("//MiberaWebsite/WorkflowHtmlFormsVirtualPath");
                    sWorkflowHtmlFormsVirtualPath = node.InnerText;
                }
                return sWorkflowHtmlFormsVirtualPath;
            }
        }
        /// <summary>
        /// The physical forms path is read separately from WorkflowHtmlFormsVirtualPath, and each
        /// is cached after its own non-empty read.
        /// </summary>
        [ChildNode("WorkflowHtmlFormsPhysicalPath", "sWorkflowHtmlFormsPhysicalPath")]
        public static string WorkflowHtmlFormsPhysicalPath
        {
            get
            {
                if (string.IsNullOrEmpty(sWorkflowHtmlFormsPhysicalPath))
                {
                    XmlDocument xdConfig = new XmlDocument();
                    xdConfig.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    XmlNode node = xdConfig.SelectSingleNode("//MiberaWebsite/WorkflowHtmlFormsPhysicalPath");
                    sWorkflowHtmlFormsPhysicalPath = node.InnerText;
                }
                return sWorkflowHtmlFormsPhysicalPath;
            }
        }
        /// <summary>
        /// The text is returned unchanged, and it is cached once non-empty.
        /// </summary>
        [ChildNode("HtmlGenerationServicePath", "sHtmlGenerationServicePath")]
        public static string HtmlGenerationServicePath
        {
            get
            {
                if (string.IsNullOrEmpty(sHtmlGenerationServicePath))
                {
                    XmlDocument xdConfig = new XmlDocument();
                    xdConfig.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    XmlNode node = xdConfig.SelectSingleNode("//MiberaWebsite/HtmlGenerationServicePath");
                    sHtmlGenerationServicePath = node.InnerText;
                }
                return sHtmlGenerationServicePath;
            }
        }

        [ChildNode("HRIntegrated", "hrIntegrated")]
        public static bool HRIntegrated
        {
            get
            {
                XmlDocument xdConfig = new XmlDocument();
                xdConfig.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                XmlNode node = xdConfig.SelectSingleNode("//MiberaWebsite/HRIntegrated");
                // The result depends only on the file. A missing HRIntegrated element throws
                // NullReferenceException here rather than yielding the field's initial true.
                hrIntegrated = Convert.ToBoolean(node.InnerText);
                return hrIntegrated;
            }
        }

        [ChildNode("DisablePrintForm", "disablePrintForm")]
        public static bool DisablePrintForm
        {
            get
            {
                // The test is for null rather than false, so a stored false is cached just like
                // true, and the file is read only once for this setting.
                if (disablePrintForm is null)
                {
                    XmlDocument xdConfig = new XmlDocument();
                    xdConfig.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    XmlNode node = xdConfig.SelectSingleNode("//MiberaWebsite/DisablePrintForm");
                    // If Load, the node lookup or the conversion throws, nothing is assigned and
                    // the field stays null, so the next access tries again.
                    disablePrintForm = Convert.ToBoolean(node.InnerText);
                }
                // The branch above always assigns a value when it completes without throwing, so
                // .Value never meets null here.
                return disablePrintForm.Value;
            }
        }

        [ChildNode("EnableCompressForm", "bEnableCompressForm")]
        public static bool EnableCompressForm
        {
            get
            {
                // The caching is the same as for DisablePrintForm: the first read fixes the value,
                // whether true or false.
                if (bEnableCompressForm is null)
                {
                    XmlDocument xdConfig = new XmlDocument();
                    xdConfig.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    XmlNode node = xdConfig.SelectSingleNode("//MiberaWebsite/EnableCompressForm");
                    bEnableCompressForm = Convert.ToBoolean(node.InnerText);
                }
                return bEnableCompressForm.Value;
            }
        }

        [ChildNode("EnableEncryptForm", "bEnableEncryptForm")]
        public static bool EnableEncryptForm
        {
            get
            {
                // After the first successful read, toggling EnableEncryptForm in the file has no
                // effect on this property while the static state lives.
                if (bEnableEncryptForm is null)
                {
                    XmlDocument xdConfig = new XmlDocument();
                    xdConfig.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    XmlNode node = xdConfig.SelectSingleNode("//MiberaWebsite/EnableEncryptForm");
                    bEnableEncryptForm = Convert.ToBoolean(node.InnerText);
                }
                return bEnableEncryptForm.Value;
            }
        }
        [ChildNode("EncryptPassword", "sEncryptPassword")]
        public static string EncryptPassword
        {
            get
            {
                // sEncryptPassword has no initializer and starts as null. IsNullOrEmpty treats
                // null and empty alike, so either one triggers a load.
                if (string.IsNullOrEmpty(sEncryptPassword))
                {
                    XmlDocument xdConfig = new XmlDocument();
                    xdConfig.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    XmlNode node = xdConfig.SelectSingleNode("//MiberaWebsite/EncryptPassword");
                    // The password is stored and returned as plain text, exactly as written in the
                    // element.
                    sEncryptPassword = node.InnerText;
                }
                return sEncryptPassword;
            }
        }
        [ChildNode("UnderMaintenance", "bUnderMaintenance")]
        public static bool UnderMaintenance
        {
            get
            {
                // Because the value is cached after the first read, turning maintenance on in the
                // file takes effect here only once the static field starts over as null.
                if (bUnderMaintenance is null)
                {
                    XmlDocument xdConfig = new XmlDocument();
                    xdConfig.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    XmlNode node = xdConfig.SelectSingleNode("//MiberaWebsite/UnderMaintenance");
                    bUnderMaintenance = Convert.ToBoolean(node.InnerText);
                }
                return bUnderMaintenance.Value;
            }
        }

        [ChildNode("ShowApplicationTask", "bshowApplicationTask")]
        public static bool ShowApplicationTask
        {
            get
            {
                // The caching is nullable-backed like the other flags, and a non-boolean text
                // throws FormatException on every attempt, since nothing is stored.
                if (bshowApplicationTask is null)
                {
                    XmlDocument xdConfig = new XmlDocument();
                    xdConfig.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    XmlNode node = xdConfig.SelectSingleNode("//MiberaWebsite/ShowApplicationTask");
                    bshowApplicationTask = Convert.ToBoolean(node.InnerText);
                }
                return bshowApplicationTask.Value;
            }
        }
        [ChildNode("DaysDifferenceinSearch", "iDaysDifferenceinSearch")]
        public static int DaysDifferenceinSearch
        {
            get
            {
                // With 30 in the file, the first call parses 30 and later calls return it with no
                // file access. With -1, every call reparses.
                if (iDaysDifferenceinSearch == -1)
                {
                    XmlDocument xdConfig = new XmlDocument();
                    xdConfig.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    XmlNode node = xdConfig.SelectSingleNode("//MiberaWebsite/DaysDifferenceinSearch");
                    // Convert.ToInt32 throws FormatException for text such as 7.5 and
                    // OverflowException for values beyond the Int32 range. In either case the
                    // field keeps -1.
                    iDaysDifferenceinSearch = Convert.ToInt32(node.InnerText);
                }
                return iDaysDifferenceinSearch;
            }
        }

        [ChildNode("ActivatePlans", "bActivatePlans")]
        public static bool ActivatePlans
        {
            get
            {
                // The value is cached after the first read, whether true or false, and the file is
                // not consulted again for this flag.
                if (bActivatePlans is null)
                {
                    XmlDocument xdConfig = new XmlDocument();
                    xdConfig.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    XmlNode node = xdConfig.SelectSingleNode("//MiberaWebsite/ActivatePlans");
                    bActivatePlans = Convert.ToBoolean(node.InnerText);
                }
                return bActivatePlans.Value;
            }
        }
        [ChildNode("PauseTaskForInitiatorOnly", "bPauseTaskForInitiatorOnly")]
        public static bool PauseTaskForInitiatorOnly
        {
            get
            {
                // This flag follows the same nullable-backed pattern. A missing element throws on
                // each call, because the field remains null.
                if (bPauseTaskForInitiatorOnly is null)
                {
                    XmlDocument xdConfig = new XmlDocument();
                    xdConfig.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    XmlNode node = xdConfig.SelectSingleNode("//MiberaWebsite/PauseTaskForInitiatorOnly");
                    bPauseTaskForInitiatorOnly = Convert.ToBoolean(node.InnerText);
                }
                return bPauseTaskForInitiatorOnly.Value;
            }
        }
        [ChildNode("AbsentEmployeesFromHR", "bAbsentEmployeesFromHR")]
        public static bool AbsentEmployeesFromHR
        {
            get
            {
                // The value is read once and cached. The flag is only parsed here, and nothing in
                // this class acts on it.
                if (bAbsentEmployeesFromHR is null)
                {
                    XmlDocument xdConfig = new XmlDocument();
                    xdConfig.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    XmlNode node = xdConfig.SelectSingleNode("//MiberaWebsite/AbsentEmployeesFromHR");
                    bAbsentEmployeesFromHR = Convert.ToBoolean(node.InnerText);
                }
                return bAbsentEmployeesFromHR.Value;
            }
        }
        [ChildNode("ActivateAutoApprove", "bActivateAutoApprove")]
        public static bool ActivateAutoApprove
        {
            get
            {
                // The value is cached after its first successful conversion, as with the other
                // nullable-backed flags.
                if (bActivateAutoApprove is null)
                {
                    XmlDocument xdConfig = new XmlDocument();
                    xdConfig.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    XmlNode node = xdConfig.SelectSingleNode("//MiberaWebsite/ActivateAutoApprove");
                    bActivateAutoApprove = Convert.ToBoolean(node.InnerText);
                }
                return bActivateAutoApprove.Value;
            }
        }

        [ChildNode("InternalURL", "sInternalURL")]
        public static string InternalURL
        {
            get
            {
                // Internal and external URLs are separate elements, each cached after its own
                // non-empty read.
                if (string.IsNullOrEmpty(sInternalURL))
                {
                    XmlDocument xdConfig = new XmlDocument();
                    xdConfig.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    XmlNode node = xdConfig.SelectSingleNode("//MiberaWebsite/InternalURL");
                    sInternalURL = node.InnerText;
                }
                return sInternalURL;
            }
        }

        [ChildNode("ExternalURL", "sExternalURL")]
        public static string ExternalURL
        {
            get
            {
                // The value is stored as text exactly as written. An empty ExternalURL element
                // causes a file reload on every access.
                if (string.IsNullOrEmpty(sExternalURL))
                {
                    XmlDocument xdConfig = new XmlDocument();
                    xdConfig.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    XmlNode node = xdConfig.SelectSingleNode("//MiberaWebsite/ExternalURL");
                    sExternalURL = node.InnerText;
                }
                return sExternalURL;
            }
        }


    }
}
