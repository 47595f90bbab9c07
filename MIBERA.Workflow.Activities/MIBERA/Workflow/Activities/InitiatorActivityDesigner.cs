/*
 * Draws an initiator step on the workflow designer surface with the fixed caption "Initiator" and
 * its icon. Initialize keeps the activity cast to InitiatorActivity, and that cast throws if the
 * designer is attached to any other activity type.
 */
namespace MIBERA.Workflow.Activities
{
    using System.Drawing;
    using System.Workflow.ComponentModel;
    using System.Workflow.ComponentModel.Compiler;
    using System.Workflow.ComponentModel.Design;
    using System.Workflow.ComponentModel.Serialization;
    using System.Workflow.Runtime;
    using MIBERA.Workflow.Activities.Properties;

    public class InitiatorActivityDesigner : ActivityDesignerBase
    {
        private InitiatorActivity parentActivity;

        protected override void Initialize(Activity activity)
        {
            base.Initialize(activity);
            parentActivity = (InitiatorActivity)activity;
        } 





        protected override void OnPaint(ActivityDesignerPaintEventArgs e)
        {
            string text = "Initiator";
            base.PaintActivity(text, Resources.InitiatorActivity, e.Graphics);
        }
    }
}
