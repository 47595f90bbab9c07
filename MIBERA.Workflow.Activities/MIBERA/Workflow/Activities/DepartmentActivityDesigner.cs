using System;
using System.Workflow.ComponentModel.Design;
using System.Drawing;
using MIBERA.Workflow.Activities;
using System.Workflow.ComponentModel;

namespace MIBERA.Workflow.Activities
{
    /// <summary>
    ///     This class defines the custom adornment properties for the HandleExternalEventActivity.
    /// </summary>
    public class DepartmentActivityDesigner : ActivityDesignerBase
    {
        private DepartmentActivity parentActivity;

        protected override void Initialize(Activity activity)
        {
            base.Initialize(activity);

            this.parentActivity = (DepartmentActivity)activity;
        }

        // custom painting for this activity, we can use all the methods [opacity, gradient,  Font]
        protected override void OnPaint(ActivityDesignerPaintEventArgs e)
        {
            string actionTitle = String.Empty;

            // A null name paints a single space; an empty string is passed through as is.
            if (parentActivity.DepartmentName == null) actionTitle = " ";
            else actionTitle = parentActivity.DepartmentName;

            this.PaintActivity(actionTitle, Activities.Properties.Resources.DepartmentActivity, e.Graphics);
        }
    }
}
