/*
 * Design-time support for the email step. A property editor takes its value from a modal frmFile
 * dialog. A designer paints the step through ActivityDesignerBase.PaintActivity, using a fixed
 * label and the SendEmailActivity resource image.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Design;
using System.Workflow.Activities;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Compiler;
using System.Workflow.ComponentModel.Design;
namespace MIBERA.Workflow.Activities
{
    /// <summary>
    /// Property editor that opens frmFile as a modal dialog and returns its FileName whatever way
    /// the dialog closes.
    /// </summary>
    public class DriveEditorNew : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }
        public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // FileName is read before the using block disposes the form, because the return value
            // is evaluated first.
            using (frmFile ff = new frmFile())
            {
                ff.ShowDialog();
                return ff.FileName;
            }
        }
        public override bool GetPaintValueSupported(System.ComponentModel.ITypeDescriptorContext context)
        {
            return false;
        }
    }
    /// <summary>
    /// Designer that always labels the email step "Send Email", drawn over two lines.
    /// </summary>
    public class SendEmailActivityDesigner : ActivityDesignerBase
    {
        #region Private Members
        private SendEmailActivity parentActivity;
        #endregion

        protected override void Initialize(Activity activity)
        {
            base.Initialize(activity);
            // The cast throws InvalidCastException if this designer is attached to any other
            // activity type.
            parentActivity = (SendEmailActivity)activity;
        }
        #region Override Methods
        protected override void OnPaint(ActivityDesignerPaintEventArgs e)
        {
            string activityText = "Send Email";
            // The label's single space makes PaintActivity draw "Send" on the first line and
            // "Email" 10 pixels below it.
            PaintActivity(activityText, MIBERA.Workflow.Activities.Properties.Resources.SendEmailActivity, e.Graphics);           
        }
        #endregion
    }
}
