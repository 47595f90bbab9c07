/*
 * Validates a WFLObjectsActivity. Other types throw ArgumentException. Otherwise the base errors
 * are returned, plus a not-set error for ObjectName when the activity has a parent and its
 * ObjectName is null or empty.
 */
using System;
using System.Workflow.ComponentModel.Compiler;
using System.Workflow.ComponentModel;
using System.Drawing.Design;
using System.Resources;
using System.CodeDom;

namespace MIBERA.Workflow.Activities
{
    public class WFLObjectsActivityValidator : ActivityValidator
    {
        public override ValidationErrorCollection Validate(ValidationManager manager, object obj)
        {
            if (!(obj is WFLObjectsActivity))
            {
                throw new ArgumentException("Error: UnexpectedArgumentType");
            }

            ValidationErrorCollection ec = base.Validate(manager, obj);

            WFLObjectsActivity activity = obj as WFLObjectsActivity;

            if (activity.Parent != null)
            {
                if (string.IsNullOrEmpty(activity.ObjectName))
                {
                    // The property name is a literal string here, so renaming ObjectName also
                    // means changing this text.
                    ec.Add(ValidationError.GetNotSetValidationError("ObjectName"));
                }
            }


            return ec;
        }
    }
}
