/*
 * Validates an ImportPageActivity at design time. The base validator runs first; then, only when
 * the activity sits inside a parent, an empty FilePath or ActionButton adds a not-set error. Any
 * object of another type is rejected with an ArgumentException.
 */
using System;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Design;
using System.Workflow.ComponentModel.Compiler;
using MIBERA.Workflow.DocumentBase;

namespace MIBERA.Workflow.Activities
{
    public class ImportPageActivityValidator : ActivityValidator
    {
        #region Overrides

        public override ValidationErrorCollection Validate(ValidationManager manager, object obj)
        {
            if (!(obj is ImportPageActivity))
            {
                throw new ArgumentException("Error: UnexpectedArgumentType");
            }

            // Base results are collected first, so any property-level errors from
            // ActivityValidator are kept and the not-set errors below are appended to the same
            // collection.
            ValidationErrorCollection result = base.Validate(manager, obj);
            ImportPageActivity PageActivity = obj as ImportPageActivity;

            //If Page is not in composite activity, then this will intervene with validation
            if (null != PageActivity.Parent)
            {
                if (string.IsNullOrEmpty(PageActivity.FilePath))
                    result.Add(ValidationError.GetNotSetValidationError("FilePath"));

                if (string.IsNullOrEmpty(PageActivity.ActionButton))
                    result.Add(ValidationError.GetNotSetValidationError("ActionButton"));
            }

            return result;
        }

        #endregion
    }
}
