/*
 * Designer for WFLObjectsActivity that puts the activity's own parameter properties into the
 * property grid and paints the activity with its object name. Initialize keeps a typed reference
 * that OnPaint reads. PreFilterProperties lets the base class add its properties first, then lets
 * the activity add its descriptors to the same dictionary.
 */
using System;
using System.Collections.Generic;
using System.Workflow.ComponentModel.Design;
using System.Drawing;
using System.Collections;
using MIBERA.Workflow.Activities;
using System.Workflow.ComponentModel;

namespace MIBERA.Workflow.Activities
{
    public class WFLObjectsDesigner : ActivityDesignerBase
    {
        private WFLObjectsActivity parentActivity;

        protected override void PreFilterProperties(IDictionary properties)
        {
            base.PreFilterProperties(properties);
            WFLObjectsActivity wflObjectActivity = (WFLObjectsActivity)base.Activity;
            wflObjectActivity.GetParameterPropertyDescriptors(properties);
        }

        protected override void OnActivityChanged(ActivityChangedEventArgs e)
        {
            base.OnActivityChanged(e);
        }

        protected override void Initialize(Activity activity)
        {
            base.Initialize(activity);

            this.parentActivity = (WFLObjectsActivity)activity;
        }

        // custom painting for this activity, we can use all the methods [opacity, gradient,  Font]
        protected override void OnPaint(ActivityDesignerPaintEventArgs e)
        {
            string actionTitle;

            // Underscores become spaces for display, so "Leave_Request" paints as "Leave Request";
            // a null or empty name paints as blank text.
            actionTitle = string.IsNullOrEmpty(parentActivity.ObjectName) == true ? string.Empty : parentActivity.ObjectName.Replace("_", " ");

            this.PaintActivity(actionTitle,Activities.Properties.Resources.WFLObjectActivity, e.Graphics);
        }
    }
}
