/*
 * Draws an assign step on the workflow designer surface, using the fixed caption "Assign" and the
 * assign icon.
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

    public class AssignDocumentActivityDesigner : ActivityDesignerBase
	{
        private AssignDocumentActivity parentActivity;

        protected override void Initialize(Activity activity)
        {
            base.Initialize(activity);
            // The cast throws if this designer is attached to any activity other than
            // AssignDocumentActivity.
            parentActivity = (AssignDocumentActivity)activity;
        }

		protected override void OnPaint(ActivityDesignerPaintEventArgs e)
		{
			string text = "Assign";
			base.PaintActivity(text, Resources.AssignActivity, e.Graphics);
		}
	}
}
