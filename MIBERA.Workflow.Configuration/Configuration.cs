using System;
using System.Linq;
using System.Reflection;
using System.Configuration;

namespace MIBERA.Workflow.Configuration
{
    /// <summary>
    /// Marks a settings property with its XML entry tag and the name of the static field that
    /// caches its value. Configuration.Change uses both to find and set the field.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    class ChildNode : Attribute
    {
        public string tagName;
        public string fieldName;

        public ChildNode(string tagName, string fieldName)
        {
            this.tagName = tagName;
            this.fieldName = fieldName;
        }
    }

    /// <summary>
    /// Marks a settings class with the XML section tag that Configuration.Change matches against
    /// sParent.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    class ParentNode : Attribute
    {
        public string tagName;

        public ParentNode(string tagName)
        {
            this.tagName = tagName;
        }
    }


    /// <summary>
    /// Lets callers override the cached value of any settings property at runtime by section and
    /// entry name.
    /// </summary>
    public static class Configuration
    {
        /// <summary>
        /// Overrides one cached setting at runtime. sParent is the section tag and sChild the entry
        /// tag as written in the ParentNode and ChildNode attributes. The change lasts only for
        /// this process and is never written back to the file.
        /// </summary>
        public static void Change(string sParent, string sChild, string sValue)
        {
            // Finds the static settings class whose ParentNode tag matches sParent, ignoring case,
            // among the types of this assembly. With an unknown section the method returns without
            // changing anything.
            var type = (from t in Assembly.GetExecutingAssembly().GetTypes()
                        where t.IsClass
                                && Attribute.GetCustomAttribute(t, typeof(ParentNode)) != null
                                && ((ParentNode)Attribute.GetCustomAttribute(t, typeof(ParentNode))).tagName.ToLower().Equals(sParent.ToLower())
                        select t).FirstOrDefault();

            if (type != null)
            {
                // Maps the entry name to the backing field name stored in the property's ChildNode
                // attribute, again ignoring case. An unknown entry leaves stringField null and
                // nothing is changed.
                var fieldNames = from p in type.GetProperties()
                                where Attribute.GetCustomAttribute(p, typeof(ChildNode)) != null
                                                  && ((ChildNode)Attribute.GetCustomAttribute(p, typeof(ChildNode))).tagName.ToLower().Equals(sChild.ToLower())
                                select ((ChildNode)Attribute.GetCustomAttribute(p, typeof(ChildNode))).fieldName;

                string stringField = fieldNames.FirstOrDefault();


                if (!string.IsNullOrEmpty(stringField))
                {
                    // The backing fields are private statics, so only Static with NonPublic finds
                    // them. The fieldName in each ChildNode must match the field's declared name
                    // exactly.
                    var field = type.GetField(stringField, BindingFlags.Static | BindingFlags.NonPublic);


                    // The new value is written straight into the cache field. Getters that test
                    // their cache will return it instead of reading the file. For a string field,
                    // setting an empty string makes the next get read the file again.
                    if (field.FieldType == typeof(string))
                    {

                        field.SetValue(null, sValue);
                    }
                    else if (field.FieldType == typeof(bool) || field.FieldType == typeof(bool?))
                    {
                        // When the text is not "true" or "false" (any case), TryParse leaves
                        // false. Since the bool getters only cache true, a false override makes
                        // the next get read the value from the file again.
                        bool outbool = false;
                        bool.TryParse(sValue, out outbool);
                        field.SetValue(null, outbool);
                    }
                    else if (field.FieldType == typeof(int))
                    {
                        // TryParse sets 0 on failure, and 0 is stored as -1. The int getters treat
                        // -1 as "not read yet", so "abc", "0" or "" all make the next get of
                        // Timeout or PollingInterval read the file again. For example, "5000" is
                        // stored as 5000 and returned as is.
                        int outInt = -1;
                        int.TryParse(sValue, out outInt);
                        field.SetValue(null, outInt == 0 ? -1 : outInt);
                    }
                    else if (field.FieldType == typeof(double))
                    {
                        double outDouble = 0;
                        double.TryParse(sValue, out outDouble);
                        field.SetValue(null, outDouble);
                    }
                    else if (field.FieldType == typeof(int[]))
                    {
                        // Each comma-separated part is converted with Convert.ToInt32, so "1,2,3"
                        // becomes {1,2,3} and "" an empty list. A non-numeric part throws
                        // FormatException and the field keeps its old value. Field types other
                        // than the ones handled here are left unchanged.
                        string[] values = sValue.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        field.SetValue(null, (from value in values
                                              select Convert.ToInt32(value)).ToArray());
                    }

                }

            }



        }
    }

    /// <summary>
    /// this class is used to read a certain application variable from the configuration xml file 
    /// which is specified by the key MiberaWorkflowConfiguration in the config file
    /// </summary>
    [ParentNode("MiberaActivities")]
    public static class ActivitiesConfig
    {
        static string sExtractPagePath = string.Empty;
        static string connectionStringsConfigFilePath = string.Empty;
        static string dateFormat = string.Empty;

        ///<Summary>
        /// the path of the xml files parsed from the xoml file
        /// thses xml files will be submitted by the activities.dll to the PageBuilder.exe
        ///</Summary>
        [ChildNode("ExtractPagePath", "sExtractPagePath")]
        public static string ExtractPagePath
        {
            get
            {
                // An empty string means the value has not been read yet. An entry that is empty in
                // the file is read again on every get. A missing entry makes node null and the get
                // throws.
                if (string.IsNullOrEmpty(ActivitiesConfig.sExtractPagePath))
                {
                    System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
                    // The file path comes from the MiberaWorkflowConfiguration app setting. If
                    // that key is missing, Load gets null and throws.
                    xmlDoc.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    System.Xml.XmlNode node = xmlDoc.SelectSingleNode("//MiberaActivities/ExtractPagePath");
                    ActivitiesConfig.sExtractPagePath = node.InnerText;
                }
                return ActivitiesConfig.sExtractPagePath;
            }
        }
        /// <summary>
        /// the physical path of the ConnectionStrings.config file
        /// </summary>
        [ChildNode("ConnectionStringsConfigFilePath", "connectionStringsConfigFilePath")]
        public static string ConnectionStringsConfigFilePath
        {
            get
            {
                if (string.IsNullOrEmpty(ActivitiesConfig.connectionStringsConfigFilePath))
                {
                    System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
                    xmlDoc.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    System.Xml.XmlNode node = xmlDoc.SelectSingleNode("//MiberaActivities/ConnectionStringsConfigFilePath");
                    ActivitiesConfig.connectionStringsConfigFilePath = node.InnerText;
                }
                return ActivitiesConfig.connectionStringsConfigFilePath;
            }
        }

        [ChildNode("DateFormat", "dateFormat")]
        public static string DateFormat
        {
            get
            {
                if (string.IsNullOrEmpty(ActivitiesConfig.dateFormat))
                {
                    System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
                    xmlDoc.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    System.Xml.XmlNode node = xmlDoc.SelectSingleNode("//MiberaActivities/DateFormat");
                    ActivitiesConfig.dateFormat = node.InnerText;
                }
                return ActivitiesConfig.dateFormat;
            }
        }
    }

    /// <summary>
    /// This class is used to read certain application variables from the configuration xml file 
    /// which is specified by the key MiberaWorkflowConfiguration in the config file
    /// </summary>
    [ParentNode("MiberaDesigner")]
    public static class DesignerConfig
    {
        /// <summary>
        /// -1 until the getter below reads the file; a value set through Change is kept.
        /// </summary>
        static int nDefaultDelayTimeMin = -1;
        /// <summary>
        /// each activity node in the workflow.xml has a start time and a max delay time
        /// this is the activity’s default delay time till it’s timed out by watcher service
        /// </summary>
        [ChildNode("DefaultDelayTimeMin", "nDefaultDelayTimeMin")]
        public static int DefaultDelayTimeMin
        {
            get
            {
                // Read once, like Timeout. A missing or non-numeric entry throws.
                if (nDefaultDelayTimeMin == -1)
                {
                    System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
                    xmlDoc.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    System.Xml.XmlNode node = xmlDoc.SelectSingleNode("//MiberaDesigner/DefaultDelayTimeMin");
                    nDefaultDelayTimeMin = Convert.ToInt32(node.InnerText);
                }
                return nDefaultDelayTimeMin;

            }
        }



        static string sXmolFilePathandName = string.Empty;
        static string sCurrentWorkflowsPath = string.Empty;
        static string sWFCompilerPath = string.Empty;
        static string sServerLocalPath = string.Empty;

        /// <summary>
        /// path of the location and the name of the compiled xoml file that will be edited by the designer
        /// </summary>
        [ChildNode("XmolFilePathandName", "sXmolFilePathandName")]
        public static string XmolFilePathandName
        {
            get
            {
                if (string.IsNullOrEmpty(DesignerConfig.sXmolFilePathandName))
                {
                    System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
                    xmlDoc.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    System.Xml.XmlNode node = xmlDoc.SelectSingleNode("//MiberaDesigner/XmolFilePathandName");
                    DesignerConfig.sXmolFilePathandName = node.InnerText;
                }
                return DesignerConfig.sXmolFilePathandName;
            }
        }
        /// <summary>
        /// path of the location of the workflow folders ex: ...MIBERA\Mibera\Mibera.Web\Workflows\CurrentWorkflows
        /// </summary>
        [ChildNode("CurrentWorkflowsPath", "sCurrentWorkflowsPath")]
        public static string CurrentWorkflowsPath
        {
            get
            {
                if (string.IsNullOrEmpty(DesignerConfig.sCurrentWorkflowsPath))
                {
                    System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
                    xmlDoc.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    System.Xml.XmlNode node = xmlDoc.SelectSingleNode("//MiberaDesigner/CurrentWorkflowsPath");
                    DesignerConfig.sCurrentWorkflowsPath = node.InnerText;
                }
                return DesignerConfig.sCurrentWorkflowsPath;
            }
        }
        /// <summary>
        /// path of the location the WFCompiler.exe
        /// </summary>
        [ChildNode("WFCompilerPath", "sWFCompilerPath")]
        public static string WFCompilerPath
        {
            get
            {
                if (string.IsNullOrEmpty(DesignerConfig.sWFCompilerPath))
                {
                    System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
                    xmlDoc.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    System.Xml.XmlNode node = xmlDoc.SelectSingleNode("//MiberaDesigner/WFCompilerPath");
                    DesignerConfig.sWFCompilerPath = node.InnerText;
                }
                return DesignerConfig.sWFCompilerPath;
            }
        }
        /// <summary>
        /// developers desktop local path this is used to ease the deployment steps example the server path of the MIBERA project
        /// will be local to each one of us so you can change it to your desktop location
        /// </summary>
        [ChildNode("ServerLocalPath", "sServerLocalPath")]
        public static string ServerLocalPath
        {
            get
            {
                if (string.IsNullOrEmpty(DesignerConfig.sServerLocalPath))
                {
                    System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
                    xmlDoc.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    System.Xml.XmlNode node = xmlDoc.SelectSingleNode("//MiberaDesigner/ServerLocalPath");
                    DesignerConfig.sServerLocalPath = node.InnerText;
                }
                return DesignerConfig.sServerLocalPath;
            }
        }
    }


    /// <summary>
    /// This class is used to read a certain application variable from the configuration xml file 
    /// which is specified by the key MiberaWorkflowConfiguration in the config file
    /// </summary>
    [ParentNode("MiberaWatcher")]
    public static class WatcherConfig
    {
        static string sSubmitWorkflowUrl = string.Empty;
        static string sWorkflowXmlFolderPath = string.Empty;
        /// <summary>
        /// -1 means the value has not been read yet. A Timeout of -1 in the file is therefore read
        /// again on every get.
        /// </summary>
        static int nTimeout = -1;
        static string sParsedWorkflowXmlFolderPath = string.Empty;
        static bool bEnableDebug = false;
        static string sWorkflowFormsLocation = string.Empty;//used for compiling the forms
        static string sWorkflowVirtualPath = string.Empty;

        /// <summary>
        /// Url of the of the submitworkfow page that will handle the workflow xml file that is sent to it
        /// @ Submit Workflow page the submition stratgy is set only async so no submition of workflows is
        /// allowed hardly use/modify it.
        /// </summary>
        [ChildNode("SubmitWorkflowUrl", "sSubmitWorkflowUrl")]
        public static string SubmitWorkflowUrl
        {
            get
            {
                if (string.IsNullOrEmpty(WatcherConfig.sSubmitWorkflowUrl))
                {
                    System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
                    xmlDoc.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    System.Xml.XmlNode node = xmlDoc.SelectSingleNode("//MiberaWatcher/SubmitWorkflowUrl");
                    WatcherConfig.sSubmitWorkflowUrl = node.InnerText;
                }
                return WatcherConfig.sSubmitWorkflowUrl;
            }
        }


        /// <summary>
        /// path where the watchers save the requried submitted workflow xmls if there is a submission error example the workflow xml is not valid.
        /// This will allow us to save our workflows.
        /// </summary>
        [ChildNode("WorkflowXmlFolderPath", "sWorkflowXmlFolderPath")]
        public static string WorkflowXmlFolderPath
        {

            get
            {
                if (string.IsNullOrEmpty(WatcherConfig.sWorkflowXmlFolderPath))
                {
                    System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
                    xmlDoc.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    System.Xml.XmlNode node = xmlDoc.SelectSingleNode("//MiberaWatcher/WorkflowXmlFolderPath");
                    WatcherConfig.sWorkflowXmlFolderPath = node.InnerText;
                }
                return WatcherConfig.sWorkflowXmlFolderPath;
            }
        }


        /// <summary>
        /// the only Monitored property and the one used by the watchers the Timeout in milliseconds after the timeout is reached
        /// the watchers will sleep/pause for this amount of time
        /// </summary>
        [ChildNode("Timeout", "nTimeout")]
        public static int Timeout
        {

            get
            {
                // Only a value other than -1 is cached. Convert.ToInt32 throws if the entry is not
                // an integer.
                if (WatcherConfig.nTimeout == -1)
                {
                    System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
                    xmlDoc.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    System.Xml.XmlNode node = xmlDoc.SelectSingleNode("//MiberaWatcher/Timeout");
                    WatcherConfig.nTimeout = Convert.ToInt32(node.InnerText);
                }
                return WatcherConfig.nTimeout;
            }
        }
        /// <summary>
        /// the path where the workflow xmls that had been parsed by the watcher are saved 
        /// </summary>
        [ChildNode("ParsedWorkflowXmlFolderPath", "sParsedWorkflowXmlFolderPath")]
        public static string ParsedWorkflowXmlFolderPath
        {

            get
            {
                if (string.IsNullOrEmpty(WatcherConfig.sParsedWorkflowXmlFolderPath))
                {
                    System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
                    xmlDoc.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    System.Xml.XmlNode node = xmlDoc.SelectSingleNode("//MiberaWatcher/ParsedWorkflowXmlFolderPath");
                    WatcherConfig.sParsedWorkflowXmlFolderPath = node.InnerText;
                }
                return WatcherConfig.sParsedWorkflowXmlFolderPath;
            }
        }
        /// <summary>
        /// a boolean var to indicate that watchers are basically in debug mode this a custom mode that was coded specifically for us
        /// it’s more like the watchers here will write their files as xml files to the specified log file and db files also are saved not
        /// performed to the database
        /// </summary>
        [ChildNode("EnableDebug", "bEnableDebug")]
        public static bool EnableDebug
        {
            get
            {
                // Only true is cached. While the value is false, every get reads the file again,
                // so a change from false to true in the file is picked up without a restart, but a
                // change from true to false is not.
                if (!WatcherConfig.bEnableDebug)
                {
                    System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
                    xmlDoc.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    System.Xml.XmlNode node = xmlDoc.SelectSingleNode("//MiberaWatcher/EnableDebug");
                    WatcherConfig.bEnableDebug = Convert.ToBoolean(node.InnerText);
                }
                return WatcherConfig.bEnableDebug;
            }
        }
        /// <summary>
        /// the location where the compiled .fpx files are saved,
        /// if the designer detected an error while saving activity configuration they will be saved. if there is no compile error then this variable will be removed.
        /// </summary>
        [ChildNode("WorkflowFormsLocation", "sWorkflowFormsLocation")]
        public static string WorkflowFormsLocation
        {
            get
            {
                if (string.IsNullOrEmpty(WatcherConfig.sWorkflowFormsLocation))
                {
                    System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
                    xmlDoc.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    System.Xml.XmlNode node = xmlDoc.SelectSingleNode("//MiberaWatcher/WorkflowFormsLocation");
                    WatcherConfig.sWorkflowFormsLocation = node.InnerText;
                }
                return WatcherConfig.sWorkflowFormsLocation;
            }
        }
        /// <summary>
        /// the location where the workflow folders are saved
        /// ex: ...MIBERA\Mibera\Mibera.Web\Workflows\CurrentWorkflows
        /// </summary>
        [ChildNode("WorkflowVirtualPath", "sWorkflowVirtualPath")]
        public static string WorkflowVirtualPath
        {
            get
            {
                if (string.IsNullOrEmpty(WatcherConfig.sWorkflowVirtualPath))
                {
                    System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
                    xmlDoc.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    System.Xml.XmlNode node = xmlDoc.SelectSingleNode("//MiberaWatcher/WorkflowVirtualPath");
                    WatcherConfig.sWorkflowVirtualPath = node.InnerText;
                }
                return WatcherConfig.sWorkflowVirtualPath;
            }
        }
    }

    /// <summary>
    /// This class is used to read a certain application variables from the configuration xml file 
    /// which is specified by the key MiberaWorkflowConfiguration in the config file
    /// </summary>
    [ParentNode("MiberaMonitor")]
    public static class MonitorConfig
    {
        /// <summary>
        /// -1 means the value has not been read yet, matching the getter check and the mapping
        /// Change applies to 0.
        /// </summary>
        static int nPollingInterval = -1;
        static string sDatasource = string.Empty;
        static string sDatabaseName = string.Empty;
        static string sWorkflowLocation = string.Empty;
        static bool bAutoSelect = false;

        /// <summary>
        /// The database polling interval in milliseconds, in the workflow monitor page this property 
        /// determines the interval in which the database will be polled
        /// Polling the database is basically sending a trigger to reload the page so the user is 
        /// actually seeing an updated version of the Database.
        /// Doesn’t matter that the data had changed or not, in case it did update the changes are reflected 
        /// in case it didn’t nothing gets updated.
        /// </summary>
        [ChildNode("PollingInterval", "nPollingInterval")]
        public static int PollingInterval
        {
            get
            {
                if (nPollingInterval == -1)
                {
                    System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
                    xmlDoc.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    System.Xml.XmlNode node = xmlDoc.SelectSingleNode("//MiberaMonitor/PollingInterval");
                    nPollingInterval = Convert.ToInt32(node.InnerText);
                }
                return nPollingInterval;
            }
        }
        /// <summary>
        /// The Monitor Database server domain  
        /// </summary>
        [ChildNode("Datasource", "sDatasource")]
        public static string Datasource
        {
            get
            {
                if (string.IsNullOrEmpty(MonitorConfig.sDatasource))
                {
                    System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
                    xmlDoc.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    System.Xml.XmlNode node = xmlDoc.SelectSingleNode("//MiberaMonitor/Datasource");
                    MonitorConfig.sDatasource = node.InnerText;
                }
                return MonitorConfig.sDatasource;
            }
        }
        /// <summary>
        /// The Monitor Database name
        /// </summary>
        [ChildNode("DatabaseName", "sDatabaseName")]
        public static string DatabaseName
        {
            get
            {
                if (string.IsNullOrEmpty(MonitorConfig.sDatabaseName))
                {
                    System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
                    xmlDoc.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    System.Xml.XmlNode node = xmlDoc.SelectSingleNode("//MiberaMonitor/DatabaseName");
                    MonitorConfig.sDatabaseName = node.InnerText;
                }
                return MonitorConfig.sDatabaseName;
            }
        }

        /// <summary>
        /// the directory path of the folder where the workflow folders of the current version are stored which is basically the workflows folder in the Mibera.Web project
        /// ex: ...MIBERA\Mibera\Mibera.Web\Workflows
        /// </summary>
        [ChildNode("WorkflowLocation", "sWorkflowLocation")]
        public static string WorkflowLocation
        {
            get
            {
                if (string.IsNullOrEmpty(MonitorConfig.sWorkflowLocation))
                {
                    System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
                    xmlDoc.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    System.Xml.XmlNode node = xmlDoc.SelectSingleNode("//MiberaMonitor/WorkflowLocation");
                    MonitorConfig.sWorkflowLocation = node.InnerText;
                }
                return MonitorConfig.sWorkflowLocation;
            }
        }
        ///read the userid in user name=userid;password=passowrd this is used actually in the timed out and aborted pages where direct
        ///database fetch is used to deny acceess to the direct workflow files
        public static string UserID
        {
            get
            {

                // The builder has to match the provider because Oracle and SQL Server connection
                // strings use different keywords. Any provider name without "oracle" falls back to
                // SQL Server.
                if (DatabaseConfig.DataBaseType == DatabaseConfig.ProviderType.Oracle)
                {
                    System.Data.OracleClient.OracleConnectionStringBuilder osb = new System.Data.OracleClient.OracleConnectionStringBuilder(DatabaseConfig.WorkflowDBConnectionString);
                    return osb.UserID;
                }
                else
                {
                    System.Data.SqlClient.SqlConnectionStringBuilder ssb = new System.Data.SqlClient.SqlConnectionStringBuilder(DatabaseConfig.WorkflowDBConnectionString);
                    return ssb.UserID;
                }
            }
        }
        /// <summary>
        /// boolean value to load automaticall the latest request list when page is opened  
        /// </summary>
        [ChildNode("AutoSelectLatest", "bAutoSelect")]
        public static bool AutoSelectLatest
        {
            get
            {
                // Same rule as EnableDebug: false is never cached, so the file is read on each get
                // until the entry is true.
                if (!MonitorConfig.bAutoSelect)
                {
                    System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
                    xmlDoc.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    System.Xml.XmlNode node = xmlDoc.SelectSingleNode("//MiberaMonitor/AutoSelectLatest");
                    MonitorConfig.bAutoSelect = Convert.ToBoolean(node.InnerText);
                }
                return MonitorConfig.bAutoSelect;
            }
        }
    }

    /// <summary>
    /// This class is used to read a certain application variables from the configuration xml file 
    /// which is specified by the key MiberaWorkflowConfiguration in the config file
    /// </summary>
    [ParentNode("MiberaWorkflowDB")]
    public static class DatabaseConfig
    {
        /// <summary>
        /// An empty string means the connection string has not been read yet. Change with an empty
        /// value forces a reload.
        /// </summary>
        static string sWorkflowDB = string.Empty;

        /// <summary>
        /// The values start at 1, so default(ProviderType), which is 0, is not a named member.
        /// </summary>
        public enum ProviderType
        {
            Oracle = 1,
            SQLServer = 2,
        }
        /// <summary>
        /// the Workflow Database connection string
        /// </summary>
        [ChildNode("WorkflowDB", "sWorkflowDB")]
        public static string WorkflowDBConnectionString
        {
            get
            {
                if (string.IsNullOrEmpty(DatabaseConfig.sWorkflowDB))
                {
                    System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
                    try
                    {
                        xmlDoc.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                        System.Xml.XmlNode node = xmlDoc.SelectSingleNode("//MiberaWorkflowDB/WorkflowDB");
                        DatabaseConfig.sWorkflowDB = node.InnerText;
                    }
                    catch (Exception e)
                    {
                        // Wraps any load or lookup failure, including a missing entry, with the
                        // configured file path so the message shows which file was used. The
                        // original exception is kept only as text.
                        throw new Exception("missa Path = " + ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"] + " " + e.Message);
                    }
                }
                return DatabaseConfig.sWorkflowDB;
            }
        }
        /// <summary>
        /// to know the type of the database Provider sqlserver or oracle
        /// </summary>
        public static ProviderType DataBaseType
        {
            get
            {
                System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
                xmlDoc.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                System.Xml.XmlNode node = xmlDoc.SelectSingleNode("//MiberaWorkflowDB/WorkflowDB");

                // A case-insensitive substring match, so any provider name containing "oracle"
                // selects Oracle and every other name selects SQL Server.
                if (node.Attributes["providerName"].Value.ToLower().Contains("oracle"))
                    return ProviderType.Oracle;
                else
                    return ProviderType.SQLServer;
            }
        }
    }
}
