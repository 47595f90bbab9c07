/*
 * Draws ImportPageActivity in the workflow designer and extends its property grid.
 * PreFilterProperties lets the activity add its own parameter descriptors after the base
 * properties are in place. OnPaint hands the caption "Import Page" and the ImportPageActivity
 * resource image to the shared PaintActivity routine.
 */
using System.Collections.Generic;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Design;
using System.ComponentModel.Design;
using System.Drawing;
using MIBERA.Workflow.Activities.Properties;

namespace MIBERA.Workflow.Activities
{
    class ImportPageActivityDesigner : ActivityDesignerBase
    {
       private ImportPageActivity parentActivity;
        #region overrides
       protected override void PreFilterProperties(System.Collections.IDictionary properties)
       {
           base.PreFilterProperties(properties);

           ImportPageActivity activity = Activity as ImportPageActivity;

           activity.GetParameterPropertyDescriptors(properties);
       }
        protected override void OnActivityChanged(ActivityChangedEventArgs e)
        {
            base.OnActivityChanged(e);
        
        }
        protected override void Initialize(Activity activity)
        {
            base.Initialize(activity);
            // A direct cast, so attaching this designer to any other activity type throws here.
            this.parentActivity = (ImportPageActivity)activity;
        }

        protected override void OnPaint(ActivityDesignerPaintEventArgs e)
        {
            string caption = "Import Page";
            PaintActivity( caption, Resources.ImportPageActivity, e.Graphics );
        }
        #endregion
    }
}
