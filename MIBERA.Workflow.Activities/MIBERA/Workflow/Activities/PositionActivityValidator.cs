/*
 * Validates a PositionActivity by adding a not-set error for a missing Position on top of the
 * errors from the base ActivityValidator.
 */
using System;
using System.Workflow.ComponentModel.Compiler;
using System.Workflow.Activities;
using System.Workflow.ComponentModel;

namespace MIBERA.Workflow.Activities
{
    /// <summary>
    /// Validates the custom Activity.
    /// </summary>
    internal class PositionActivityValidator : ActivityValidator
    {
        public override ValidationErrorCollection Validate(ValidationManager manager, object obj)
        {
            // Any other object type is rejected with an exception rather than reported as a
            // validation error.
            if (!(obj is PositionActivity))
            {
                throw new ArgumentException("Error: UnexpectedArgumentType");
            }

            ValidationErrorCollection validationErrors = base.Validate(manager, obj);

            PositionActivity positionActivity = obj as PositionActivity;

            // Only activities placed inside a parent are checked, so a PositionActivity with no
            // parent passes without a Position. Null and empty strings both count as missing.
            if (null != positionActivity.Parent)
            {
                if (string.IsNullOrEmpty(positionActivity.Position))
                {
                    validationErrors.Add(ValidationError.GetNotSetValidationError(PositionActivity.PositionProperty.Name));
                }
            }
            return validationErrors;
        }
    }
}
