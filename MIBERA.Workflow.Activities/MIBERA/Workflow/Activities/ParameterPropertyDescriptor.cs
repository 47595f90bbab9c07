/*
 * Lets the workflow designer show each Parameter as its own editable property and store its value
 * in the activity's ParameterBindings. ParameterPropertyDescriptor maps the parameter's type to
 * DateTime, Int32 or string. It reads or writes the binding under the parameter's name, holding
 * either a fixed value or an ActivityBind. Each write is wrapped in a ComponentChangeDispatcher,
 * which raises the designer's changing notification when created and the changed notification,
 * with old and new values, when disposed, so undo and dirty tracking see the edit.
 */
using System;
using System.Collections.Generic;
using System.Workflow.ComponentModel;
using System.Workflow.Runtime.Configuration;
using System.Workflow.Runtime;
using System.Workflow.Activities;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.ComponentModel;
using System.Workflow.ComponentModel.Design;
using System.Collections;

namespace MIBERA.Workflow.Activities
{
    /// <summary>
    /// Meant to be created just before a change and disposed just after it. The constructor records
    /// the current value as both old and new, and the value-changed hook replaces the new one.
    /// </summary>
    internal class ComponentChangeDispatcher : IDisposable
    {
        private IServiceProvider serviceProvider;
        private object component;
        private PropertyDescriptor property;

        private object oldValue;
        private object newValue;

        public ComponentChangeDispatcher(IServiceProvider serviceProvider, object component, PropertyDescriptor propertyDescriptor)
        {
            this.serviceProvider = serviceProvider;
            this.component = component;
            this.property = propertyDescriptor;

            IComponentChangeService cs = serviceProvider.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
            if (cs != null)
            {
                try
                {
                    this.newValue = this.oldValue = propertyDescriptor.GetValue(component);
                    // The handler fires when the descriptor raises OnValueChanged, which SetValue
                    // does after writing, so newValue catches the written value.
                    propertyDescriptor.AddValueChanged(component, new EventHandler(OnValueChanged));
                    cs.OnComponentChanging(component, propertyDescriptor);
                }
                catch (CheckoutException ce)
                {
                    // A cancelled checkout returns quietly, with the values recorded but no
                    // changing notification raised; other checkout errors propagate.
                    if (ce == CheckoutException.Canceled)
                        return;
                    throw ce;
                }
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            // Looks the service up again; if there is no service, nothing is raised.
            IComponentChangeService cs = serviceProvider.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
            if (cs != null)
                cs.OnComponentChanged(component, this.property, this.oldValue, this.newValue);
        }

        private void OnValueChanged(object sender, EventArgs e)
        {
            this.newValue = this.property.GetValue(component);
            // Unhooks after the first change, so the handler runs once per dispatcher.
            this.property.RemoveValueChanged(this.component, new EventHandler(OnValueChanged));
        }

        #endregion
    }

    internal class ParameterPropertyDescriptor : PropertyDescriptor
    {
        private Parameter param;

        public ParameterPropertyDescriptor(Parameter parameter)
            : base(parameter.Name, new Attribute[] { DesignOnlyAttribute.Yes })
        {
            param = parameter;
        }

        #region Property Descriptor Overrides
        public override Type ComponentType
        {
            get
            {
                if (param.Type == ParameterType.DateTime)
                    return typeof(DateTime);
                else if (param.Type == ParameterType.Integer)
                    return typeof(Int32);
                else
                    return typeof(string);
            }
        }
        public override AttributeCollection Attributes
        {
            get
            {
                ArrayList attributes = new ArrayList();

                attributes.AddRange(base.Attributes);
                // Appends the attributes of the mapped value type, such as its editor and
                // converter, after the descriptor's own DesignOnly attribute.
                attributes.AddRange(TypeDescriptor.GetAttributes(this.PropertyType));

                return new AttributeCollection((Attribute[])attributes.ToArray(typeof(Attribute)));
            }
        }
        public override bool IsReadOnly
        {
            get
            {
                return false;
            }
        }
        public override Type PropertyType
        {
            get
            {
                // DateTime and Integer get their CLR types; every other ParameterType, including
                // String, is edited as text.
                if (param.Type == ParameterType.DateTime)
                    return typeof(DateTime);
                else if (param.Type == ParameterType.Integer)
                    return typeof(Int32);
                else
                    return typeof(string);
            }
        }
        public override bool CanResetValue(object component)
        {
            return false;
            // No support for reset...
        }
        public override object GetValue(object component)
        {
            System.Workflow.ComponentModel.WorkflowParameterBindingCollection bindings = null;
            // Only these two exact runtime types are recognised; subclasses do not match.
            if (component.GetType() == typeof(ImportPageActivity))
            {
                bindings = (component as ImportPageActivity).ParameterBindings;
            }
            else if (component.GetType() == typeof(WFLObjectsActivity))
            {
                bindings = (component as WFLObjectsActivity).ParameterBindings;
            }

            // If there is no binding under this name yet, the value reads as null.
            if (bindings.Contains(this.Name))
            {
                // A bound parameter returns its ActivityBind rather than a value, so the grid
                // shows the binding itself.
                if (bindings[this.Name].IsBindingSet(System.Workflow.ComponentModel.WorkflowParameterBinding.ValueProperty))
                    return bindings[this.Name].GetBinding(System.Workflow.ComponentModel.WorkflowParameterBinding.ValueProperty);
                else
                    return bindings[this.Name].GetValue(System.Workflow.ComponentModel.WorkflowParameterBinding.ValueProperty);
            }
            else
                return null;
        }
        public override void SetValue(object component, object value)
        {
            IServiceProvider provider = GetSite(component);
            // Outside a sited designer there is no change service, so the write happens without
            // notifications.
            ComponentChangeDispatcher dispatcher = (provider != null) ? new ComponentChangeDispatcher(provider, component, this) : null;
            try
            {
                System.Workflow.ComponentModel.WorkflowParameterBindingCollection bindings=null;
                if (component.GetType() == typeof(ImportPageActivity))
                {
                    bindings = (component as ImportPageActivity).ParameterBindings;
                }
                else if (component.GetType() == typeof(WFLObjectsActivity))
                {
                    bindings = (component as WFLObjectsActivity).ParameterBindings;
                }
                if (bindings != null)
                {
                    System.Workflow.ComponentModel.WorkflowParameterBinding binding = null;

                    if (bindings.Contains(this.Name))
                        binding = bindings[this.Name];
                    else
                    {
                        // The first write for a name creates the binding and adds it to the
                        // collection.
                        binding = new System.Workflow.ComponentModel.WorkflowParameterBinding(this.Name);
                        bindings.Add(binding);
                    }

                    // An ActivityBind makes the parameter follow another activity's member; any
                    // other object is stored as a literal value.
                    if (value is System.Workflow.ComponentModel.ActivityBind)
                        binding.SetBinding(System.Workflow.ComponentModel.WorkflowParameterBinding.ValueProperty, value as System.Workflow.ComponentModel.ActivityBind);
                    else
                        binding.SetValue(System.Workflow.ComponentModel.WorkflowParameterBinding.ValueProperty, value);

                    // Raises the value-changed event the dispatcher subscribed to, so it records
                    // the new value before Dispose reports it.
                    OnValueChanged(component, EventArgs.Empty);
                }
                

            }
            finally
            {
                // Runs even when the write throws, so the changed notification is still raised.
                if (dispatcher != null)
                    dispatcher.Dispose();
            }
        }
        public override void ResetValue(object component)
        {
            // Nothing...
        }
        public override bool ShouldSerializeValue(object component)
        {
            return true;
        }
        public override TypeConverter Converter
        {
            get
            {
                // Converts between text and ActivityBind, so a value can be typed or bound in the
                // grid.
                return new System.Workflow.ComponentModel.Design.ActivityBindTypeConverter();
            }
        }
        #endregion
    }
}
