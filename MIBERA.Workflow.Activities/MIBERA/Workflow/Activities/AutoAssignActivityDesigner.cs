/*
 * Draws the auto-assign activity on the design surface with its own image. Its label is the
 * activity's EmployeeUserName, or an empty label when that is not set.
 */
using System.Workflow.Activities;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Design;


using System.ComponentModel.Design;
using System.Drawing;
using System.Diagnostics;
using System.Workflow.ComponentModel.Serialization;
using System.Windows.Forms;
using System.Workflow.Runtime.Hosting;
using System.Windows.Forms.Design;
using System.Workflow.ComponentModel.Compiler;
using System.Drawing.Drawing2D;


namespace MIBERA.Workflow.Activities
{
    public class AutoAssignActivityDesigner : ActivityDesignerBase
    {
        /// <summary>
        /// Set in Initialize and read by OnPaint, so painting relies on Initialize having run
        /// first.
        /// </summary>
        AutoAssignActivity parentActivity;
        protected override void Initialize(Activity activity)
        {
            base.Initialize(activity);
            parentActivity = (AutoAssignActivity)activity;
        }       

        protected override void OnPaint(ActivityDesignerPaintEventArgs e)
        {
            string activityText=string.Empty;
            // A user name containing a space is split over two lines by PaintActivity.
            if (!string.IsNullOrEmpty(parentActivity.EmployeeUserName))
            {
                activityText = parentActivity.EmployeeUserName;
            }
            PaintActivity(activityText, MIBERA.Workflow.Activities.Properties.Resources.AutoAssign, e.Graphics);
                        
        }       
    }
}
