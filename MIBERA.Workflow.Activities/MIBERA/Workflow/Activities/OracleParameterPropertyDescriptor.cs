/*
 * Exposes one named workflow parameter as an editable designer property. The value is not kept in
 * a field; it lives in the component's ParameterBindings collection, which is found by reflection.
 * GetValue and SetValue both reach that collection through GetParametersPropertyValue. An
 * ActivityBind is stored as a binding and any other object as a plain value, and reading returns
 * whichever of the two is set. Writes are wrapped in component changing and changed notifications
 * so the designer can track them.
 */
using System;
using System.Windows.Forms;
using System.Globalization;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Reflection;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Design;

namespace MIBERA.Workflow.Activities {
internal sealed class OracleParameterPropertyDescriptor : PropertyDescriptor
{
    /// <summary>
    /// Type reported by PropertyType; when the constructor receives null, the property falls back
    /// to ActivityBind.
    /// </summary>
    private Type parameterType = null;

    internal OracleParameterPropertyDescriptor(String propertyName, Type parameterType, Attribute[] attrs)
        : base(propertyName, attrs)
    {
        this.parameterType = parameterType;
    }

    public override String Description
    {
        get
        {
            return "The parameter to the Transact-SQL statement or stored procedure";
        }
    }

    public override String Category
    {
        get
        {
            return "SqlParameters";
        }
    }

    public override String DisplayName
    {
        get
        {
            return Name;
        }
    }

    public override Boolean IsReadOnly
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// Always reports DatabaseActivity as the owning type, whatever component the descriptor is
    /// applied to.
    /// </summary>
    public override Type ComponentType
    {
        get
        {
            return typeof(DatabaseActivity);
        }
    }

    public override Type PropertyType
    {
        get
        {
            if (this.parameterType != null)
                return this.parameterType;

            return typeof(ActivityBind);
        }
    }

    public override TypeConverter Converter
    {
        get
        {
            // A new converter is created on each access; none is cached.
            return new ActivityBindTypeConverter();
        }
    }    

    /// <summary>
    /// Resetting does nothing and CanResetValue is false, so no reset is offered.
    /// ShouldSerializeValue returns false, so serializers persist nothing through this descriptor;
    /// the data sits in ParameterBindings instead.
    /// </summary>
    public override void ResetValue(Object component)
    {
    }

    public override Boolean CanResetValue(Object component)
    {
        return false;
    }

    public override Boolean ShouldSerializeValue(Object component)
    {
        return false;
    }

    public override void SetValue(Object component, Object value)
    {
        // A null component is ignored: no notification is sent and nothing changes.
        if (component != null)
        {
            ISite site = MemberDescriptor.GetSite(component);
            IComponentChangeService changeService = null;
            if (site != null)
                changeService = (IComponentChangeService)site.GetService(typeof(IComponentChangeService));

            // OnComponentChanging is called before the collection is touched, so listeners see the
            // state from before the change.
            if (changeService != null)
                changeService.OnComponentChanging(component, this);

            Object oldValue = GetValue(component);
            try
            {
                WorkflowParameterBindingCollection parameters = GetParametersPropertyValue(component);
                if (parameters != null)
                {
                    // Assigning null removes the named binding rather than storing a null value.
                    if (value == null)
                        parameters.Remove(Name);
                    else
                    {
                        WorkflowParameterBinding paramBinding = null;
                        // An existing binding with this name is reused, otherwise a new one is
                        // added, so this descriptor never adds a second entry for the same name.
                        if (parameters.Contains(Name))
                            paramBinding = parameters[Name];
                        else
                        {
                            paramBinding = new WorkflowParameterBinding(Name);
                            parameters.Add(paramBinding);
                        }

                        // An ActivityBind becomes a binding on ValueProperty and anything else a
                        // literal value; GetValue later tells the two apart with IsBindingSet.
                        if (value is ActivityBind)
                            paramBinding.SetBinding(WorkflowParameterBinding.ValueProperty, value as ActivityBind);
                        else
                            paramBinding.SetValue(WorkflowParameterBinding.ValueProperty, value);
                    }
                }
                // Raised even when the component has no ParameterBindings and nothing was stored.
                OnValueChanged(component, EventArgs.Empty);
            }
            catch (Exception)
            {
                // On failure the new value is replaced by the old one, so the changed notification
                // in finally reports no change, and the exception then propagates.
                value = oldValue;
                throw;
            }
            finally
            {
                // Runs on success and failure alike, pairing the OnComponentChanging call above.
                if (changeService != null)
                    changeService.OnComponentChanged(component, this, oldValue, value);
            }
        }
    }

    public override Object GetValue(Object component)
    {
        // Returns null when the component has no ParameterBindings or no entry with this name.
        WorkflowParameterBindingCollection parameters = GetParametersPropertyValue(component);
        if (parameters != null && parameters.Contains(Name))
        {
            if (parameters[Name].IsBindingSet(WorkflowParameterBinding.ValueProperty))
                return parameters[Name].GetBinding(WorkflowParameterBinding.ValueProperty);
            else
                return parameters[Name].GetValue(WorkflowParameterBinding.ValueProperty);
        }

        return null;
    }

    private static WorkflowParameterBindingCollection GetParametersPropertyValue(Object component)
    {
        WorkflowParameterBindingCollection parameters = null;
        // Matches only a public, non-indexed instance property named ParameterBindings whose type
        // is exactly WorkflowParameterBindingCollection. The component must not be null, because
        // GetType is called on it.
        MemberInfo member = component.GetType().GetProperty(
                        "ParameterBindings",
                        BindingFlags.Public |
                        BindingFlags.Instance |
                        BindingFlags.FlattenHierarchy |
                        BindingFlags.GetProperty |
                        BindingFlags.ExactBinding, null,
                        typeof(WorkflowParameterBindingCollection), new Type[0], new ParameterModifier[0]);
        // Reads the property through its getter; the as cast gives null if the returned object is
        // not a WorkflowParameterBindingCollection.
        if (member != null)
            parameters = component.GetType().InvokeMember(
                                    "ParameterBindings",
                                    BindingFlags.Public |
                                    BindingFlags.Instance |
                                    BindingFlags.FlattenHierarchy |
                                    BindingFlags.GetProperty |
                                    BindingFlags.ExactBinding, null,
                                    component, new object[0], CultureInfo.InvariantCulture) as WorkflowParameterBindingCollection;
        return parameters;
    }
}
}
