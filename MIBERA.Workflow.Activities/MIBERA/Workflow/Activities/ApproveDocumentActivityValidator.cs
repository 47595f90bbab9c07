/*
 * Validates an ApproveDocumentActivity at design time. Any other object throws ArgumentException;
 * otherwise only the base ActivityValidator's errors are returned.
 */
using System;
using System.Workflow.ComponentModel.Compiler;
using System.Workflow.ComponentModel;
using System.Drawing.Design;
using System.Resources;
using System.CodeDom;

namespace MIBERA.Workflow.Activities
{
    public class ApproveDocumentActivityValidator : ActivityValidator
    {
        public override ValidationErrorCollection Validate(ValidationManager manager, object obj)
        {
             if (!(obj is ApproveDocumentActivity))
            {
                throw new ArgumentException("Error: UnexpectedArgumentType");
             }

            // The type check above guarantees this cast is non-null.
            ApproveDocumentActivity activity = obj as ApproveDocumentActivity;

            // Validations from base class.
            ValidationErrorCollection validationErrors = base.Validate(manager, obj);
             if (activity.Parent != null)
            {
            }
            return validationErrors;
        }
    }
}
