/*
 * Rejects any object that is not a DepartmentActivity with an ArgumentException. For a
 * DepartmentActivity it returns the base ActivityValidator's errors unchanged, adding no checks of
 * its own.
 */
using System;
using System.Workflow.ComponentModel.Compiler;
using System.Workflow.ComponentModel;
using System.Drawing.Design;
using System.Resources;
using System.CodeDom;

namespace MIBERA.Workflow.Activities
{
    public class DepartmentActivityValidator : ActivityValidator
    {
        public override ValidationErrorCollection Validate(ValidationManager manager, object obj)
        {
            if (!(obj is DepartmentActivity))
            {
                throw new ArgumentException("Error: UnexpectedArgumentType");
            }

            return base.Validate(manager, obj);
        }
    }
}
