/*
 * Validates only RedirectActivity objects: any other object throws ArgumentException, and a
 * RedirectActivity gets the standard activity validation unchanged.
 */
using System;
using System.Workflow.ComponentModel.Compiler;

namespace MIBERA.Workflow.Activities
{
    class RedirectActivityValidator : ActivityValidator
    {
        public override ValidationErrorCollection Validate(ValidationManager manager, object obj)
        {
            if (!(obj is RedirectActivity))
            {
                throw new ArgumentException("Error: UnexpectedArgumentType");
            }
            return base.Validate(manager, obj);
        }
    }
}
