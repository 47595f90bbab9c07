/*
 * Validates the send-email activity's address and subject properties, adding errors to those the
 * base validator returns. From and To are required and CC is optional. Any of those three that is
 * bound to another property is skipped entirely. Literal values are checked by isEmail, either
 * whole or, when they contain a semicolon, address by address. Subject must be non-empty.
 */
using System;
using System.Linq;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Serialization;
using System.Workflow.ComponentModel.Compiler;
using System.Workflow.Runtime;
using System.Workflow.ComponentModel.Design;
using System.Text.RegularExpressions;

namespace MIBERA.Workflow.Activities
{
    // Validation class for the activity.
    internal class SendEmailActivityValidator : ActivityValidator
    {
        // Validate activity simple porperties
        public override ValidationErrorCollection Validate(ValidationManager manager, object obj)
        {
            if (!(obj is SendEmailActivity))
                throw new ArgumentException("Error: UnexpectedArgumentType");
            ValidationErrorCollection validationErrors = base.Validate(manager, obj);

            SendEmailActivity sendEmailActivity = obj as SendEmailActivity;

            // The property checks run only for an activity placed inside a parent.
            if (sendEmailActivity.Parent != null)
                {
                #region From Validation
                if (!sendEmailActivity.IsBindingSet(SendEmailActivity.FromProperty))
                {
                    if (String.IsNullOrEmpty(sendEmailActivity.From))
                    {
                        validationErrors.Add(ValidationError.GetNotSetValidationError(SendEmailActivity.FromProperty.Name));
                    }
                    else if (!isEmail(sendEmailActivity.From))
                    {
                        // A non-empty sender that fails the pattern gets error number 1 instead of
                        // the not-set error, so each field yields at most one error.
                        validationErrors.Add(new ValidationError("Invalid Sender Email address", 1, false, SendEmailActivity.FromProperty.Name));
                    }
                }
                #endregion

                #region To Validation
                if (!sendEmailActivity.IsBindingSet(SendEmailActivity.ToProperty))
                {
                    if (String.IsNullOrEmpty(sendEmailActivity.To))
                    {
                        validationErrors.Add(ValidationError.GetNotSetValidationError(SendEmailActivity.ToProperty.Name));
                    }
                    else
                    {
                        if (sendEmailActivity.To.Contains(';'))
                        {
                            foreach (string address in sendEmailActivity.To.Split(';'))
                            {
                                if (!isEmail(address))
                                {
                                    validationErrors.Add(new ValidationError("To Field Contains Invalid Email address(s).", 0, false, SendEmailActivity.ToProperty.Name));
                                    break;
                                }
                            }
                        }
                        else if (!isEmail(sendEmailActivity.To))
                        {
                            validationErrors.Add(new ValidationError("Invalid To Email address", 1, false, SendEmailActivity.ToProperty.Name));
                        }
                    }
                }
                #endregion

                #region CC Validation
                if (!sendEmailActivity.IsBindingSet(SendEmailActivity.CCProperty))
                {
                    // CC may be empty; only a non-empty literal value is checked, using the same
                    // list and single-address rules as To.
                    if (!String.IsNullOrEmpty(sendEmailActivity.CC))
                    {
                        if (sendEmailActivity.CC.Contains(';'))
                        {
                            foreach (string address in sendEmailActivity.CC.Split(';'))
                            {
                                if (!isEmail(address))
                                {
                                    validationErrors.Add(new ValidationError("CC Field Contains Invalid Email address(s).", 0, false, SendEmailActivity.CCProperty.Name));
                                    break;
                                }
                            }
                        }
                        else if (!isEmail(sendEmailActivity.CC))
                        {
                            validationErrors.Add(new ValidationError("Invalid CC Email address", 1, false, SendEmailActivity.CCProperty.Name));
                        }
                    }
                }
                #endregion

                #region Subject Validation
                // Subject is checked without any binding test: an empty value adds a not-set
                // error.
                if (String.IsNullOrEmpty(sendEmailActivity.Subject))
                    validationErrors.Add(ValidationError.GetNotSetValidationError(SendEmailActivity.SubjectProperty.Name));
                #endregion
            }
            return validationErrors;
        }

        public static bool isEmail(string email)
        {
            // If the string is null or whitespace-only, there's no valid email.
            if (string.IsNullOrEmpty(email.Trim()))
                return false;  // Invalid email address.

            // Create a new Regex object to validate an email address.
            Regex rex = new Regex(@"^([a-zA-Z0-9_\-\.]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([a-zA-Z0-9\-]+\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$");

            // Return whether our regular expression is a match for the specified email.
            return rex.IsMatch(email.Trim()); // Indicate valid email address.

        }

    }
}
