// Stand-in for Windows Workflow Foundation 3: System.Workflow.ComponentModel.Compiler (activity
// validators, validation errors, validation options). Mono ships this assembly empty.
using System;
using System.Collections.ObjectModel;

namespace System.Workflow.ComponentModel.Compiler
{
    public enum ValidationOption
    {
        None = 0,
        Required = 1,
        Optional = 2
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Event, AllowMultiple = false)]
    public sealed class ValidationOptionAttribute : Attribute
    {
        public ValidationOptionAttribute(ValidationOption validationOption) { ValidationOption = validationOption; }
        public ValidationOption ValidationOption { get; private set; }
    }

    [Flags]
    public enum AccessTypes
    {
        Read = 1
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public sealed class ActivityValidatorAttribute : Attribute
    {
        public ActivityValidatorAttribute(Type validatorType) { ValidatorType = validatorType; }
        internal Type ValidatorType { get; private set; }
    }

    public sealed class ValidationError
    {
        public ValidationError(string errorText, int errorNumber, bool isWarning, string propertyName)
        {
            ErrorText = errorText;
            ErrorNumber = errorNumber;
            IsWarning = isWarning;
            PropertyName = propertyName;
        }

        public string ErrorText { get; private set; }
        public int ErrorNumber { get; private set; }
        public bool IsWarning { get; private set; }
        public string PropertyName { get; private set; }

        /// <summary>The error for a required property that has no value.</summary>
        public static ValidationError GetNotSetValidationError(string propertyName)
        {
            return new ValidationError("Property '" + propertyName + "' is not set.", 0x116, false, propertyName);
        }

        public override string ToString()
        {
            return (IsWarning ? "warning" : "error") + " " + ErrorNumber + ": " + ErrorText;
        }
    }

    public sealed class ValidationErrorCollection : Collection<ValidationError>
    {
        public ValidationErrorCollection() { }
        public ValidationErrorCollection(ValidationErrorCollection value)
        {
            foreach (ValidationError error in value) Add(error);
        }
    }

    /// <summary>Handed to validators; offers the host's services.</summary>
    public class ValidationManager : IServiceProvider
    {
        private readonly IServiceProvider serviceProvider;

        public ValidationManager(IServiceProvider serviceProvider) { this.serviceProvider = serviceProvider; }

        public object GetService(Type serviceType)
        {
            return serviceProvider == null ? null : serviceProvider.GetService(serviceType);
        }
    }

    public class ActivityValidator
    {
        /// <summary>
        /// Ignores both arguments and always reports no errors, whereas the WF3 ActivityValidator
        /// checks the activity it is given and its properties.
        /// </summary>
        public virtual ValidationErrorCollection Validate(ValidationManager manager, object obj)
        {
            return new ValidationErrorCollection();
        }
    }
}
