using System.Xml;
using System.Configuration;

namespace MIBERA.Workflow.Configuration
{
    /// <summary>
    /// This class is used to add all the mibera workflow engine configurations
    /// </summary>
    [ParentNode("MiberaWorkflowEngine")]
    public static class WorkflowEngineConfig
    {
        #region Fields (1) 

        /// <summary>
        /// Empty means "not loaded yet"; the getter fills this from the MiberaWorkflowEngine
        /// section of the settings file.
        /// </summary>
        private static string iframeEnableControlsJSPath = string.Empty;
        #endregion Fields 
        #region Properties (1) 

        /// <summary>
        /// get iframe enabled controls js path
        /// </summary>
        [ChildNode("IFrameEnableControlsJSPath", "iframeEnableControlsJSPath")]
        public static string IFrameEnableControlsJSPath
        {
            get
            {
                // An empty element is never cached, so each call reloads the whole settings file
                // until the element has text.
                if(string.IsNullOrEmpty(iframeEnableControlsJSPath))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"]);
                    // A missing element makes SelectSingleNode return null, and the next line then
                    // throws NullReferenceException.
                    XmlNode xmlNode = doc.SelectSingleNode("//MiberaWorkflowEngine/IFrameEnableControlsJSPath");
                    iframeEnableControlsJSPath = xmlNode.InnerText;
                }
                return iframeEnableControlsJSPath;
            }
        }

        #endregion Properties 

    }
}
