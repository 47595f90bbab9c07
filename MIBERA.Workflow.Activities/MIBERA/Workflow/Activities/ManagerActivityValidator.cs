/*
 * Validates a ManagerActivity at design time. After the base validation, an activity that has a
 * parent must have EmployeeUserName either set or bound; any other object type throws
 * ArgumentException.
 */
using System;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Design;
using System.Workflow.ComponentModel.Compiler;

namespace MIBERA.Workflow.Activities
{
    public class ManagerActivityValidator : ActivityValidator
    {
        #region Overrides

        public override ValidationErrorCollection Validate(ValidationManager manager, object obj)
        {
            if (!(obj is ManagerActivity))
            {
                throw new ArgumentException("Error: UnexpectedArgumentType");
            }

            ManagerActivity managerActivity = obj as ManagerActivity;

            ValidationErrorCollection result = base.Validate(manager, obj);

            if (null != managerActivity.Parent)
            {
                // A binding counts as set even when the current value is empty, because the real
                // value is supplied at run time through the binding.
                if (string.IsNullOrEmpty(managerActivity.EmployeeUserName) && !managerActivity.IsBindingSet(ManagerActivity.EmployeeUserNameProperty))
                    result.Add(ValidationError.GetNotSetValidationError(ManagerActivity.EmployeeUserNameProperty.Name));

            }

            return result;
        }

        #endregion
    }
}
