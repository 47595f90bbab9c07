/*
 * Redirects the current web request when the workflow reaches this activity. Its single setting,
 * the URL dependency property, names the target page, and Execute hands that URL to the ASP.NET
 * response. Although it is a composite activity, Execute never schedules child activities.
 */
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Compiler;
using System.Workflow.ComponentModel.Serialization;
using System.Workflow.Runtime;
using System.Workflow.Activities;
using System.Workflow.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.ComponentModel;
using System.ComponentModel.Design;
using MIBERA.Workflow.Configuration;
using MIBERA.Workflow.WorkflowDocument;
using System.Web;
using System.Data;
using MIBERA.Workflow.Activities.Workflow.Activities;

namespace MIBERA.Workflow.Activities
{
    /// <summary>
    /// The validator passes a RedirectActivity on to the base checks and throws for any other
    /// object.
    /// </summary>
    [ActivityValidator(typeof(RedirectActivityValidator))]
    [Designer(typeof(RedirectActivityDesigner), typeof(IDesigner))]
    [ToolboxBitmap(typeof(RedirectActivity), "ToolboxResources.RedirectActivity.bmp")]
    public class RedirectActivity : CompositeActivity
    {
        #region Returned from Intellisens
        /// <summary>
        /// Registered without metadata, so URL has no default value and no required-value option.
        /// </summary>
        public static readonly System.Workflow.ComponentModel.DependencyProperty URLProperty = System.Workflow.ComponentModel.DependencyProperty.Register("URL", typeof(string), typeof(RedirectActivity));
        
        #endregion

        #region Activity Properties
        [Description("Select The URL for Redirect")]
        [Category("URL")]
        public string URL
        {
            get
            {
                return (string)base.GetValue(URLProperty);
            }
            set
            {
                base.SetValue(URLProperty, value);
            }
        }

        #endregion

        #region Activity Constructors
        public RedirectActivity()
        {
            InitializeComponent();
        }
        #endregion

        #region Activity Methods

        /// <summary>
        /// Redirect with endResponse true ends the current response, so the return below may not
        /// run in that request.
        /// </summary>
        protected override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            // Needs an active ASP.NET request, since HttpContext.Current is null outside one.
            HttpContext.Current.Response.Redirect(URL, true);
            return ActivityExecutionStatus.Closed;
        }

        /// <summary>
        /// CanModifyActivities is switched on only while the name is set and is switched off again
        /// before the constructor returns.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode]
        private void InitializeComponent()
        {
            this.CanModifyActivities = true;
            this.Name = "RedirectActivity";
            this.CanModifyActivities = false;
        }
        #endregion
    }
}
