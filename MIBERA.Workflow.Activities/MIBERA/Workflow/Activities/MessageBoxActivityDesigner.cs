/*
 * Designer for MessageBoxActivity that keeps the typed activity and draws it with a fixed label
 * and the resource icon through the base PaintActivity helper.
 */
using System.ComponentModel.Design;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Design;
using System.Drawing;
using MIBERA.Workflow.Activities.Properties;

namespace MIBERA.Workflow.Activities
{
    public class MessageBoxActivityDesigner : ActivityDesignerBase
    {
        private MessageBoxActivity parentActivity;

        #region Overrides
        protected override void Initialize(Activity activity)
        {
            base.Initialize(activity);
            // The cast throws InvalidCastException if the designer is attached to any other
            // activity type.
            parentActivity = (MessageBoxActivity)activity;
        }

        protected override void OnPaint(ActivityDesignerPaintEventArgs e)
        {
            string message = "Message Box";
            // Painting ignores the activity's properties, so every instance shows the same
            // "Message Box" label.
            PaintActivity(message, Resources.MessageBoxActivity, e.Graphics);
        }
        #endregion
    }
}
