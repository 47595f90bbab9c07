/*
 * Adds one check to the base activity validation. An activity with a parent must have either a
 * valid ConnectionString or a binding on that property; otherwise a not-set error naming
 * ConnectionString is added.
 */
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Serialization;
using System.Workflow.ComponentModel.Compiler;
using MIBERA.Workflow.Data;

namespace MIBERA.Workflow.Activities
{
    public sealed class DatabaseActivityValidator : ActivityValidator
    {
        public override ValidationErrorCollection Validate(ValidationManager manager, object obj)
        {
            DatabaseActivity activity = obj as DatabaseActivity;
            ValidationErrorCollection validationErrors = new ValidationErrorCollection(base.Validate(manager, obj));
            // Without a parent, only the base errors are returned.
            if (activity.Parent != null)
            {
                if (!activity.ConnectionString.IsValid && !activity.IsBindingSet(DatabaseActivity.ConnectionStringProperty))
                    validationErrors.Add(ValidationError.GetNotSetValidationError(DatabaseActivity.ConnectionStringProperty.Name));
            }
            return validationErrors;
        }
    }

}
