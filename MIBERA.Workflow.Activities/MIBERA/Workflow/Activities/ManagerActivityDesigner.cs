/*
 * Draws the ManagerActivity box on the workflow design surface. Initialize keeps the activity cast
 * to ManagerActivity, and each OnPaint builds a caption from its EmployeeUserName and Position and
 * passes it to PaintActivity with the toolbox image.
 */
using System;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Design;
using System.Workflow.ComponentModel.Compiler;
using System.Windows.Forms;
using System.Drawing;
using System.Xml.Schema;
using System.Diagnostics;


namespace MIBERA.Workflow.Activities
{
    /// <summary>
    /// Designer caption shows the employee name when set, else the position name.
    /// </summary>
    public class ManagerActivityDesigner : ActivityDesignerBase
    {
        private ManagerActivity parentActivity;

        #region Overrides
        protected override void Initialize(Activity activity)
        {
            base.Initialize(activity);
            // The cast throws if this designer is attached to any other activity type.
            parentActivity = (ManagerActivity)activity;
        }

        protected override void OnPaint(ActivityDesignerPaintEventArgs e)
        {
            // With no employee and no dash in Position, the caption stays empty; for example,
            // Position "Director" shows nothing.
            string message = string.Empty;
            if (!string.IsNullOrEmpty(parentActivity.EmployeeUserName))
            {
                // A '$'-joined list of employees is shown exactly as stored.
                message = parentActivity.EmployeeUserName;
            }
            else if (!string.IsNullOrEmpty(parentActivity.Position) && parentActivity.Position.IndexOf('-') >= 0)
            {
                // Shows the part after the first '-', i.e. the name in "ID-Name".
                message = parentActivity.Position.Substring(parentActivity.Position.IndexOf('-') + 1);
            }
            PaintActivity(message, Properties.Resources.ManagerActivity, e.Graphics);
        }
        #endregion
    }
}
