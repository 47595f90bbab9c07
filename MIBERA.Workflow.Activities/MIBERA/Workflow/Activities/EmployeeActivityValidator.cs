/*
 * Validates an EmployeeActivity. Other types throw ArgumentException. Otherwise the base errors
 * are collected, and when the activity has a parent, a not-set error is added for EmployeeName and
 * for UserName whenever either is null or empty.
 */
using System;
using System.Workflow.ComponentModel.Compiler;
using System.Workflow.ComponentModel;
using System.Drawing.Design;
using System.Resources;
using System.CodeDom;

namespace MIBERA.Workflow.Activities
{
    public class EmployeeActivityValidator : ActivityValidator
    {
        public override ValidationErrorCollection Validate(ValidationManager manager, object obj)
        {
            if (!(obj is EmployeeActivity))
            {
                throw new ArgumentException("Error: UnexpectedArgumentType");
            }

            EmployeeActivity activity = obj as EmployeeActivity;

            // Validations from base class.
            ValidationErrorCollection ec = base.Validate(manager, obj);


            // An activity with no parent skips both checks. One with both fields empty gets two
            // separate errors, one per property name.
            if (activity.Parent != null)
            {
                if (string.IsNullOrEmpty(activity.EmployeeName))
                {
                    ec.Add(ValidationError.GetNotSetValidationError(EmployeeActivity.EmployeeNameProperty.Name));
                }

                if (string.IsNullOrEmpty(activity.UserName))
                {
                    ec.Add(ValidationError.GetNotSetValidationError(EmployeeActivity.UserNameProperty.Name));
                }
                
            }

            return ec;
        }
    }
}
