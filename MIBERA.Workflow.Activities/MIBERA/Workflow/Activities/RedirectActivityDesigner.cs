/*
 * Draws a RedirectActivity on the design surface as the shared activity shape, with the fixed
 * caption "Page Redirect" and the RedirectActivity image from resources. Initialize casts the
 * designed activity, so attaching this designer to another activity type throws.
 */
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Design;
using System.Drawing;
using System.ComponentModel.Design;
using MIBERA.Workflow.Activities.Properties;

namespace MIBERA.Workflow.Activities
{
    public class RedirectActivityDesigner : ActivityDesignerBase
    {
        RedirectActivity parentActivity;
        protected override void Initialize(Activity activity)
        {
            base.Initialize(activity);
             parentActivity = (RedirectActivity)activity;
        }
        protected override void OnPaint(ActivityDesignerPaintEventArgs e)
        {
            string text = "Page Redirect";
            PaintActivity(text, Resources.RedirectActivity, e.Graphics);
        }

    }
}
