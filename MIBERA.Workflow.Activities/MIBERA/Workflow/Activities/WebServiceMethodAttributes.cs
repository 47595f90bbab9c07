/*
 * Lets the workflow designer show each parameter of a web service method as its own property on a
 * WebServiceActivity, and offers that service's method names as choices. The property descriptor
 * stores each parameter as a WorkflowParameterBinding in the component's ParameterBindings
 * collection, found by reflection, holding either an ActivityBind or a plain value. SetValue wraps
 * every edit in component change notifications so the designer sees the change, and GetValue reads
 * back whichever form is stored. The converter fetches the service description from the activity's
 * URL and lists its method names.
 */
using System;
using System.Collections.Generic;

namespace MIBERA.Workflow.Activities
{
    #region WebServiceMethodParameterPropertyDescriptor Class
    /// <summary>
    /// One descriptor is made per parameter, and its Name is used as the key in the bindings
    /// collection.
    /// </summary>
    internal sealed class WebServiceMethodParameterPropertyDescriptor : System.ComponentModel.PropertyDescriptor
    {
        private Type parameterType = null;

        internal WebServiceMethodParameterPropertyDescriptor(string propertyName, Type parameterType, System.Attribute[] attrs) : base(propertyName, attrs)
        { this.parameterType = parameterType; }

        public override string Description { get { return "The parameter to service method."; } }
        public override string Category { get { return "Method Parameters"; } }
        public override string DisplayName { get { return Name; } }
        public override bool IsReadOnly { get { return false; } }
        public override Type ComponentType { get { return typeof(WebServiceActivity); } }
        /// <summary>
        /// Without a known parameter type the property is typed as ActivityBind, so it can only be
        /// bound.
        /// </summary>
        public override Type PropertyType { get { return (parameterType != null) ? parameterType : typeof(System.Workflow.ComponentModel.ActivityBind); } }
        /// <summary>
        /// Always uses the activity bind converter, so the grid can parse and show bindings to
        /// other activities' members.
        /// </summary>
        public override System.ComponentModel.TypeConverter Converter { get { return new System.Workflow.ComponentModel.Design.ActivityBindTypeConverter(); } }

        public override void ResetValue(object component) { }
        public override bool CanResetValue(object component) { return false; }
        /// <summary>
        /// Returning false keeps the designer from serializing this property directly; the value
        /// persists through the ParameterBindings collection.
        /// </summary>
        public override bool ShouldSerializeValue(object component) { return false; }

        /// <summary>
        /// A null component is ignored; otherwise the edit updates or removes the parameter's
        /// binding entry.
        /// </summary>
        public override void SetValue(object component, object value)
        {
            if (component != null)
            {
                System.ComponentModel.ISite sitecomp = System.ComponentModel.MemberDescriptor.GetSite(component);

                System.ComponentModel.Design.IComponentChangeService changeService = null;
                if (sitecomp != null)
                    changeService = (System.ComponentModel.Design.IComponentChangeService)sitecomp.GetService(typeof(System.ComponentModel.Design.IComponentChangeService));

                // Changing is raised before the old value is read so the designer can record undo
                // state.
                if (changeService != null)
                    changeService.OnComponentChanging(component, this);
                object oldValue = GetValue(component);

                try
                {
                    System.Workflow.ComponentModel.WorkflowParameterBindingCollection bindings = GetParametersPropertyValue(component);
                    if (bindings != null)
                    {
                        // Setting null removes the parameter's entry rather than storing a null
                        // value.
                        if (value == null)
                            bindings.Remove(Name);
                        else
                        {
                            System.Workflow.ComponentModel.WorkflowParameterBinding workflowParameterBinding = null;
                            if (bindings.Contains(this.Name))
                                workflowParameterBinding = bindings[Name];
                            else
                            {
                                workflowParameterBinding = new System.Workflow.ComponentModel.WorkflowParameterBinding(Name);
                                bindings.Add(workflowParameterBinding);
                            }
                            // An ActivityBind is stored as a binding so it resolves at run time;
                            // any other value is stored as a literal.
                            if (value is System.Workflow.ComponentModel.ActivityBind)
                                workflowParameterBinding.SetBinding(System.Workflow.ComponentModel.WorkflowParameterBinding.ValueProperty, value as System.Workflow.ComponentModel.ActivityBind);
                            else
                                workflowParameterBinding.SetValue(System.Workflow.ComponentModel.WorkflowParameterBinding.ValueProperty, value);
                        }
                    }
                    OnValueChanged(component, EventArgs.Empty);
                }
                catch (Exception)
                {
                    // On failure the reported new value is reset to the old one, so the finally
                    // block reports no real change before the exception propagates.
                    value = oldValue;
                    throw;
                }
                finally
                {
                    // Runs whether the update succeeded or failed, pairing every changing
                    // notification with a changed one.
                    if (changeService != null)
                        changeService.OnComponentChanged(component, this, oldValue, value);
                }
            }
        }

        /// <summary>
        /// Returns the ActivityBind when a binding is set, otherwise the stored literal.
        /// </summary>
        public override object GetValue(object component)
        {
            System.Workflow.ComponentModel.WorkflowParameterBindingCollection bindings = GetParametersPropertyValue(component);
            if (bindings != null && bindings.Contains(Name))
            {
                if (bindings[Name].IsBindingSet(System.Workflow.ComponentModel.WorkflowParameterBinding.ValueProperty))
                    return bindings[Name].GetBinding(System.Workflow.ComponentModel.WorkflowParameterBinding.ValueProperty);

                else
                    return bindings[Name].GetValue(System.Workflow.ComponentModel.WorkflowParameterBinding.ValueProperty);
            }
            // Null means the component has no ParameterBindings property or no entry for this
            // parameter.
            return null;
        }

        /// <summary>
        /// Returns null when the component lacks a public, non-indexed ParameterBindings property
        /// of the exact collection type.
        /// </summary>
        private static System.Workflow.ComponentModel.WorkflowParameterBindingCollection GetParametersPropertyValue(object component)
        {
            System.Workflow.ComponentModel.WorkflowParameterBindingCollection bindings = null;
            // The lookup requires the exact property type and no index parameters before the
            // getter is invoked.
            System.Reflection.MemberInfo member = component.GetType().GetProperty("ParameterBindings", System.Reflection.BindingFlags.FlattenHierarchy | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.ExactBinding | System.Reflection.BindingFlags.GetProperty, null, typeof(System.Workflow.ComponentModel.WorkflowParameterBindingCollection), new Type[] { }, new System.Reflection.ParameterModifier[] { });
            if (member != null)
                bindings = component.GetType().InvokeMember("ParameterBindings", System.Reflection.BindingFlags.FlattenHierarchy | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.ExactBinding | System.Reflection.BindingFlags.GetProperty, null, component, new object[] { }, System.Globalization.CultureInfo.InvariantCulture) as System.Workflow.ComponentModel.WorkflowParameterBindingCollection;
            return bindings;
        }
    }
    #endregion

    #region WebServiceMethodConverter Class
    /// <summary>
    /// Lists a web service's method names as suggestions for a string property on
    /// WebServiceActivity.
    /// </summary>
    public sealed class WebServiceMethodConverter : System.ComponentModel.StringConverter
    {
        public override bool GetStandardValuesSupported(System.ComponentModel.ITypeDescriptorContext context)
        { return true; }

        public override bool GetStandardValuesExclusive(System.ComponentModel.ITypeDescriptorContext context)
        { return false; }

        public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(System.ComponentModel.ITypeDescriptorContext context)
        {
            System.ComponentModel.TypeConverter.StandardValuesCollection values = null;
            // Values are only offered when the edited instance is a WebServiceActivity with a
            // non-empty URL.
            if (context != null && context.Instance != null && context.Instance as WebServiceActivity != null)
            {
                WebServiceActivity thisActivity = context.Instance as WebServiceActivity;
                if (string.IsNullOrEmpty(thisActivity.URL) == false)
                {
                    WebServiceActivityUtility.ServiceInformation info = WebServiceActivityUtility.WebServiceParser.GetServiceInformation(thisActivity.URL);

                    // Only method names are taken from the parsed service information.
                    List<string> serviceItems = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Select(info.ServiceMethods, t => t.Name));
                    values = new System.ComponentModel.TypeConverter.StandardValuesCollection(serviceItems);

                }
            }
            // Null when no list could be built, leaving the property as free text.
            return values;
        }
    }
    #endregion
}
