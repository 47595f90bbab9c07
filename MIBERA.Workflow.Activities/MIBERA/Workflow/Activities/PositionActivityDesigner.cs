/*
 * Designer for PositionActivity that paints the activity with its Position text and a resource,
 * passing both to the base PaintActivity.
 */
using System.Workflow.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Design;
using System.Workflow.ComponentModel.Compiler;
using System.Workflow.ComponentModel;
using MIBERA.Workflow.Activities.Properties;

namespace MIBERA.Workflow.Activities
{
    public class PositionActivityDesigner : ActivityDesignerBase
    {
        private PositionActivity parentActivity;

        /// <summary>
        /// Initialize the designer
        /// </summary>
        protected override void Initialize(Activity activity)
        {
            base.Initialize(activity);
            // The cast throws InvalidCastException if the designer is attached to any other
            // activity type; OnPaint relies on this cached reference.
            parentActivity = (PositionActivity)(activity);
        }

        /// <summary>
        /// Custom drawing
        /// </summary>
        protected override void OnPaint(ActivityDesignerPaintEventArgs e)
        {
            string targets = string.Empty;
            // A null Position is drawn as a single space, while an empty string is passed through
            // unchanged.
            if (parentActivity.Position == null)
                targets = " ";
            else
                targets = parentActivity.Position;

            PaintActivity(targets, Resources.PositionActivity, e.Graphics);
        }
    }
}
