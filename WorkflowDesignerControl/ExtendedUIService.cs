/*
 * Gives the workflow designer an extended UI service whose members all do nothing. Void members
 * have empty bodies, lookups return null, navigation returns false, and the web-reference dialog
 * reports DialogResult.None with both out values set to null. No state is kept, so members can be
 * called in any order and any number of times with the same outcome. Callers must handle the null
 * results themselves.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Reflection;

using System.ComponentModel;
using System.ComponentModel.Design;
using System.Workflow.Activities;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Design;

namespace WorkflowDesignerControl
{
    /// <summary>
    /// Each interface member sits in its own region, so one body can be given real behaviour
    /// without touching the others.
    /// </summary>
    public class ExtendedUIService : System.Workflow.ComponentModel.Design.IExtendedUIService
    {

        #region IExtendedUIService Members

        public void AddAssemblyReference(System.Reflection.AssemblyName assemblyName)
        {
           
        }

        #endregion IExtendedUIService Members


        #region IExtendedUIService Members

        public void AddDesignerActions(System.Workflow.ComponentModel.Design.DesignerAction[] actions)
        {
            
        }

        #endregion IExtendedUIService Members


        #region IExtendedUIService Members

        /// <summary>
        /// C# requires out parameters to be assigned before returning, so both are set to null, and
        /// DialogResult.None tells the caller that no reference was added.
        /// </summary>
        public DialogResult AddWebReference(out Uri url, out Type proxyClass)
        {
            url = null;
            proxyClass = null;
            return DialogResult.None;
        }

        #endregion IExtendedUIService Members


        #region IExtendedUIService Members

        public Type GetProxyClassForUrl(Uri url)
        {
            return null;
        }

        #endregion IExtendedUIService Members


        #region IExtendedUIService Members

        public ITypeDescriptorContext GetSelectedPropertyContext()
        {
             return null;
        }

        #endregion IExtendedUIService Members


        #region IExtendedUIService Members

        public Uri GetUrlForProxyClass(Type proxyClass)
        {
            return null;
        }

        #endregion IExtendedUIService Members


        #region IExtendedUIService Members

        /// <summary>
        /// This returns null rather than an empty dictionary, so a caller that enumerates the
        /// result must check for null first.
        /// </summary>
        public Dictionary<string, Type> GetXsdProjectItemsInfo()
        {
            return null;
        }

        #endregion IExtendedUIService Members


        #region IExtendedUIService Members

        /// <summary>
        /// The result is false for any name passed, including null, which signals that no property
        /// was navigated to.
        /// </summary>
        public bool NavigateToProperty(string propName)
        {
            return false;
        }

        #endregion IExtendedUIService Members


        #region IExtendedUIService Members

        public void RemoveDesignerActions()
        {
            
        }

        #endregion IExtendedUIService Members


        #region IExtendedUIService Members

        public void ShowToolsOptions()
        {

        }

        #endregion IExtendedUIService Members
    }
}
