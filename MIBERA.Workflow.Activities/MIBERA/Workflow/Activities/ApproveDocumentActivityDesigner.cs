using System.Workflow.ComponentModel.Design;
using System.Drawing;
using MIBERA.Workflow.Activities;
using System.Workflow.ComponentModel;

namespace MIBERA.Workflow.Activities
{
    /// <summary>
    ///     This class defines the custom adornment properties for the HandleExternalEventActivity.
    /// </summary>
    public class ApproveDocumentActivityDesigner : ActivityDesignerBase
    {
        /// <summary>
        /// Holds the same activity the base designer was initialized with, cast to its concrete
        /// type; set once in Initialize.
        /// </summary>
        private ApproveDocumentActivity parentActivity;

        protected override void Initialize(Activity activity)
        {
            base.Initialize(activity);

            this.parentActivity = (ApproveDocumentActivity)activity;
        }

        // custom painting for this activity, we can use all the methods [opacity, gradient,  Font]
        protected override void OnPaint(ActivityDesignerPaintEventArgs e)
        {

            // The title is fixed here, so changing the activity's ActionTitle property does not
            // change what the designer paints.
            string actionTitle = "Approve";
            this.PaintActivity(actionTitle, Activities.Properties.Resources.ApproveDocumentActivity , e.Graphics);
        }
    }
}
