using System.Workflow.ComponentModel.Design;
using System.Drawing;
using MIBERA.Workflow.Activities;
using System.Workflow.ComponentModel;

namespace MIBERA.Workflow.Activities
{
    /// <summary>
    ///     This class defines the custom designer properties for the HandleExternalEventActivity.
    ///     It does custom paint, add, remove menu items, custom affordances
    /// </summary>
    public class EmployeeActivityDesigner : ActivityDesignerBase
    {
        private EmployeeActivity parentActivity;
              
        protected override void Initialize(Activity activity)
        {
            base.Initialize(activity);

            this.parentActivity = (EmployeeActivity)activity;
        }

        // custom painting for this activity, we can use all the methods [opacity, gradient,  Font]
        protected override void OnPaint(ActivityDesignerPaintEventArgs e)
        {
            // EmployeeName is painted as is, so a null or empty name reaches PaintActivity
            // unchanged.
            string actionTitle = parentActivity.EmployeeName;

            this.PaintActivity(actionTitle, Activities.Properties.Resources.EmployeeActivity, e.Graphics);
        }

    }
}
