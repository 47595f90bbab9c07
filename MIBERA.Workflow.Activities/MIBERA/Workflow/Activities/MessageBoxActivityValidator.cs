/*
 * Design-time validator that accepts only MessageBoxActivity, throwing ArgumentException
 * otherwise, and adds no checks beyond the base ActivityValidator.
 */
using System;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Design;
using System.Workflow.ComponentModel.Compiler;

namespace MIBERA.Workflow.Activities
{
    public class MessageBoxActivityValidator : ActivityValidator
    {
        #region Overrides

        public override ValidationErrorCollection Validate(ValidationManager manager, object obj)
        {
            if (!(obj is MessageBoxActivity))
            {
                throw new ArgumentException("Error: UnexpectedArgumentType");
            }

            return base.Validate(manager, obj);
        }

        #endregion
    }
}
