/*
 * Checks an auto-assign activity and rejects any other object type with an ArgumentException. On
 * top of the base validator's errors, it reports EmployeeUserName as not set when it has neither a
 * value nor a binding.
 */
using System;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Serialization;
using System.Workflow.ComponentModel.Compiler;
using System.Workflow.Runtime;
using System.Workflow.ComponentModel.Design;


namespace MIBERA.Workflow.Activities
{
    public class AutoAssignActivityValidator : ActivityValidator
    {
        public override ValidationErrorCollection Validate(ValidationManager manager, object obj)
        {
            if (!(obj is AutoAssignActivity))
                throw new ArgumentException("Error: UnexpectedArgumentType");
                        
            AutoAssignActivity activity = obj as AutoAssignActivity;           
            ValidationErrorCollection validationErrors = base.Validate(manager, obj);

            // Only activities that sit inside a parent are checked for the user name, so a
            // standalone root activity gets only the base errors.
            if (activity.Parent != null)
            {

                if (string.IsNullOrEmpty(activity.EmployeeUserName) && !activity.IsBindingSet(AutoAssignActivity.EmployeeUserNameProperty))
                    validationErrors.Add(ValidationError.GetNotSetValidationError(AutoAssignActivity.EmployeeUserNameProperty.Name));
                                
            }
            return validationErrors;
        }
    }
}
