/*
 * Validates the web service activity, starting from a copy of the base validator's errors. For an
 * activity inside a parent, URL gets a not-set error when it has neither a value nor a binding.
 * WebMethods gets one whenever it is empty, since that property cannot be bound.
 */
using System;
using System.Workflow.Activities;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Compiler;
using System.Workflow.ComponentModel.Design;
namespace MIBERA.Workflow.Activities
{
    public sealed class WebServiceActivityValidator : ActivityValidator
    {
        public override ValidationErrorCollection Validate(ValidationManager manager, object obj)
        {
            WebServiceActivity activity = obj as WebServiceActivity;
            ValidationErrorCollection validationErrors = new ValidationErrorCollection(base.Validate(manager, obj));

            if (activity.Parent != null)
            {
                if (String.IsNullOrEmpty(activity.URL) && !activity.IsBindingSet(WebServiceActivity.URLProperty))
                    validationErrors.Add(ValidationError.GetNotSetValidationError(WebServiceActivity.URLProperty.Name));
                if (String.IsNullOrEmpty(activity.WebMethods))
                {
                    validationErrors.Add(ValidationError.GetNotSetValidationError("WebMethods"));
                }                
            }
            return validationErrors;
        }
    }
}
