/*
 * Designer for the web service activity. It draws the activity with a fixed two-line label and its
 * own image, and adds one property-grid entry per parameter of the selected web method.
 * PreFilterProperties reads the activity's URL and WebMethods, fetches the service description and
 * inserts a descriptor for each parameter. OnActivityChanged refreshes the type descriptor when
 * either value changes, so that list is rebuilt.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.ComponentModel.Design;
using System.Drawing;
using System.Diagnostics;
using System.Workflow.Activities;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Serialization;
using System.Workflow.ComponentModel.Design;
using System.ComponentModel;
using System.Windows.Forms;
using System.Workflow.Runtime.Hosting;
using System.Windows.Forms.Design;
using System.Workflow.ComponentModel.Compiler;
using System.Drawing.Drawing2D;
using WebServiceActivityUtility;

namespace MIBERA.Workflow.Activities
{
    public sealed class WebServiceActivityDesigner : ActivityDesignerBase
    {
        WebServiceActivity parentActivity;
        protected override void Initialize(Activity activity)
        {
            base.Initialize(activity);
            parentActivity = (WebServiceActivity)activity;
        }

        protected override void OnPaint(ActivityDesignerPaintEventArgs e)
        {
            // PaintActivity splits this text at the space, drawing "Call" above "WebService".
            string activityText = "Call WebService";
            PaintActivity(activityText, MIBERA.Workflow.Activities.Properties.Resources.WebServiceActivity, e.Graphics);
        }

        protected override void PreFilterProperties(IDictionary properties)
        {
            base.PreFilterProperties(properties);
            // Runs after the base filter, so the parameter entries are added to the base's
            // properties and can overwrite them.
            UpdateMethodParametersList(properties);
        }

        #region WebMethods Query Methods

        /// <summary>
        /// Each call fetches the service description from the URL and looks up the method name
        /// case-insensitively, taking the first match. Each parameter becomes a string-typed
        /// descriptor keyed by its name, with a parenthesized display name. A parameter named like
        /// an existing property replaces it in the dictionary. An InvalidOperationException leaves
        /// the list as built so far; other exceptions are not caught here.
        /// </summary>
        private void UpdateMethodParametersList(System.Collections.IDictionary properties)
        {
            if (Activity != null && Activity is WebServiceActivity)
            {
                WebServiceActivity activity = Activity as WebServiceActivity;
                try
                {
                    if (!string.IsNullOrEmpty(activity.WebMethods) && !string.IsNullOrEmpty(activity.URL))
                    {
                        ServiceInformation information = WebServiceParser.GetServiceInformation(activity.URL);
                        var methodInfo = from m in information.ServiceMethods
                                         where m.Name.ToLower().Equals(activity.WebMethods.ToLower())
                                         select m;
                        List<ServiceMethodInfo> serviceMethods = methodInfo.ToList();
                        if (serviceMethods != null && serviceMethods.Count > 0)
                            if (serviceMethods[0].Parameters != null)
                            {
                                for (int i = 0; i < serviceMethods[0].Parameters.Count; i++)
                                {
                                    PropertyDescriptor propDesc = new WebServiceMethodParameterPropertyDescriptor(serviceMethods[0].Parameters[i].Name, typeof(string), new Attribute[] { new ParenthesizePropertyNameAttribute(true) });
                                    properties[propDesc.Name] = propDesc;
                                }
                            }
                    }
                }
                catch (InvalidOperationException ex)
                {                    
                }
            }
        }
        #endregion

        /// <summary>
        /// Changing WebMethods or URL refreshes the type descriptor so the parameter properties are
        /// rebuilt for the new method.
        /// </summary>
        protected override void OnActivityChanged(System.Workflow.ComponentModel.Design.ActivityChangedEventArgs e)
        {
            base.OnActivityChanged(e);
            if (e.Member != null)
                if (((e.Member.Name == "WebMethods") || (e.Member.Name == "URL")))
                    TypeDescriptor.Refresh(e.Activity);
        }
    }
}
