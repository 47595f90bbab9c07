// Stand-in for Windows Workflow Foundation 3: System.Workflow.ComponentModel (dependency objects and
// properties, activities, composite activities, parameter bindings). Mono ships this assembly empty.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace System.Workflow.ComponentModel
{
    [Flags]
    public enum DependencyPropertyOptions
    {
        Default = 1,
        ReadOnly = 2,
        Metadata = 8,
        NonSerialized = 16
    }

    public class PropertyMetadata
    {
        public PropertyMetadata(DependencyPropertyOptions options) : this(null, options) { }
        public PropertyMetadata(DependencyPropertyOptions options, params Attribute[] attributes) : this(null, options, attributes) { }
        public PropertyMetadata(object defaultValue, params Attribute[] attributes) : this(defaultValue, DependencyPropertyOptions.Default, attributes) { }
        public PropertyMetadata(object defaultValue, DependencyPropertyOptions options, params Attribute[] attributes)
        {
            DefaultValue = defaultValue;
            Options = options;
        }

        public object DefaultValue { get; internal set; }
        public DependencyPropertyOptions Options { get; private set; }
    }

    public sealed class DependencyProperty
    {
        private static readonly Dictionary<string, DependencyProperty> registered = new Dictionary<string, DependencyProperty>();

        private DependencyProperty(string name, Type propertyType, Type ownerType, PropertyMetadata metadata)
        {
            Name = name;
            PropertyType = propertyType;
            OwnerType = ownerType;
            DefaultMetadata = metadata ?? new PropertyMetadata(DependencyPropertyOptions.Default);
            // An unset value-type property reads as that type's default, not null.
            if (DefaultMetadata.DefaultValue == null && propertyType.IsValueType && !typeof(Delegate).IsAssignableFrom(propertyType))
                DefaultMetadata.DefaultValue = Activator.CreateInstance(propertyType);
        }

        public static DependencyProperty Register(string name, Type propertyType, Type ownerType)
        {
            return Register(name, propertyType, ownerType, null);
        }

        public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata defaultMetadata)
        {
            if (name == null) throw new ArgumentNullException("name");
            if (propertyType == null) throw new ArgumentNullException("propertyType");
            if (ownerType == null) throw new ArgumentNullException("ownerType");
            DependencyProperty property = new DependencyProperty(name, propertyType, ownerType, defaultMetadata);
            lock (registered)
                registered.Add(ownerType.FullName + "." + name, property);
            return property;
        }

        public string Name { get; private set; }
        public Type PropertyType { get; private set; }
        public Type OwnerType { get; private set; }
        public PropertyMetadata DefaultMetadata { get; private set; }

        public override string ToString() { return Name; }
    }

    /// <summary>Binds a property to a member of another activity by name and path.</summary>
    public class ActivityBind
    {
    }

    public abstract class DependencyObject : IComponent
    {
        private readonly Dictionary<DependencyProperty, object> values = new Dictionary<DependencyProperty, object>();
        private readonly Dictionary<DependencyProperty, ActivityBind> bindings = new Dictionary<DependencyProperty, ActivityBind>();
        private readonly Dictionary<DependencyProperty, Delegate> handlers = new Dictionary<DependencyProperty, Delegate>();
        internal bool designMode = true;

        /// <summary>
        /// Bindings stored by SetBinding are never consulted here, so a bound property reads its
        /// stored or default value; WF3 resolves a bound property through its ActivityBind.
        /// </summary>
        public object GetValue(DependencyProperty dependencyProperty)
        {
            if (dependencyProperty == null) throw new ArgumentNullException("dependencyProperty");
            object value;
            return values.TryGetValue(dependencyProperty, out value) ? value : dependencyProperty.DefaultMetadata.DefaultValue;
        }

        /// <summary>
        /// Stores any value for any property, read-only ones included, so SetReadOnlyPropertyValue
        /// below does nothing extra; WF3's SetValue throws ArgumentException for a read-only
        /// property.
        /// </summary>
        public void SetValue(DependencyProperty dependencyProperty, object value)
        {
            if (dependencyProperty == null) throw new ArgumentNullException("dependencyProperty");
            values[dependencyProperty] = value;
        }

        protected void SetReadOnlyPropertyValue(DependencyProperty dependencyProperty, object value)
        {
            SetValue(dependencyProperty, value);
        }

        public bool IsBindingSet(DependencyProperty dependencyProperty)
        {
            return bindings.ContainsKey(dependencyProperty);
        }

        public ActivityBind GetBinding(DependencyProperty dependencyProperty)
        {
            ActivityBind bind;
            return bindings.TryGetValue(dependencyProperty, out bind) ? bind : null;
        }

        public void SetBinding(DependencyProperty dependencyProperty, ActivityBind bind)
        {
            if (bind == null) bindings.Remove(dependencyProperty);
            else bindings[dependencyProperty] = bind;
        }

        public void AddHandler(DependencyProperty dependencyEvent, object value)
        {
            Delegate existing;
            handlers.TryGetValue(dependencyEvent, out existing);
            handlers[dependencyEvent] = Delegate.Combine(existing, (Delegate)value);
        }

        public void RemoveHandler(DependencyProperty dependencyEvent, object value)
        {
            Delegate existing;
            if (handlers.TryGetValue(dependencyEvent, out existing))
                handlers[dependencyEvent] = Delegate.Remove(existing, (Delegate)value);
        }

        internal Delegate GetHandlers(DependencyProperty dependencyEvent)
        {
            Delegate existing;
            handlers.TryGetValue(dependencyEvent, out existing);
            return existing;
        }

        /// <summary>True while the object is being designed; false once a runtime runs it.</summary>
        protected internal bool DesignMode { get { return designMode; } }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ISite Site { get; set; }
        public event EventHandler Disposed;
        public void Dispose()
        {
            if (Disposed != null) Disposed(this, EventArgs.Empty);
        }
    }

    public enum ActivityExecutionStatus
    {
        Executing = 1,
        Closed = 3,
        Faulting = 5
    }

    /// <summary>Handed to Activity.Execute by the runtime.</summary>
    public sealed class ActivityExecutionContext
    {
        internal ActivityExecutionContext() { }
    }

    public class Activity : DependencyObject
    {
        internal Guid instanceId;
        internal ActivityExecutionStatus? status;

        public Activity() { }

        public string Name { get; set; }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public CompositeActivity Parent { get; internal set; }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string QualifiedName { get { return Name; } }

        /// <summary>The instance id of the workflow (the root activity) this activity runs in.</summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Guid WorkflowInstanceId
        {
            get
            {
                Activity root = this;
                while (root.Parent != null) root = root.Parent;
                return root.instanceId;
            }
        }

        protected internal virtual ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            return ActivityExecutionStatus.Closed;
        }

        protected internal void RaiseEvent(DependencyProperty dependencyEvent, object sender, EventArgs e)
        {
            Delegate handler = GetHandlers(dependencyEvent);
            if (handler != null) handler.DynamicInvoke(sender, e);
        }

        public override string ToString() { return Name + " [" + GetType().FullName + "]"; }
    }

    /// <summary>The child activities of a composite; adding one makes the composite its parent.</summary>
    public sealed class ActivityCollection : Collection<Activity>
    {
        private readonly CompositeActivity owner;
        internal ActivityCollection(CompositeActivity owner) { this.owner = owner; }

        /// <summary>
        /// None of these overrides checks CanModifyActivities, so children can be added or removed
        /// at any time; in WF3, changing a composite's Activities while CanModifyActivities is
        /// false throws InvalidOperationException.
        /// </summary>
        protected override void InsertItem(int index, Activity item)
        {
            base.InsertItem(index, item);
            item.Parent = owner;
        }

        protected override void SetItem(int index, Activity item)
        {
            this[index].Parent = null;
            base.SetItem(index, item);
            item.Parent = owner;
        }

        protected override void RemoveItem(int index)
        {
            this[index].Parent = null;
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (Activity activity in this) activity.Parent = null;
            base.ClearItems();
        }
    }

    public class CompositeActivity : Activity
    {
        private readonly ActivityCollection activities;

        public CompositeActivity() { activities = new ActivityCollection(this); }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ActivityCollection Activities { get { return activities; } }

        protected bool CanModifyActivities { get; set; }
    }

    public sealed class WorkflowParameterBinding : DependencyObject
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(object), typeof(WorkflowParameterBinding));

        public WorkflowParameterBinding() { }
        public WorkflowParameterBinding(string parameterName) { ParameterName = parameterName; }

        public string ParameterName { get; set; }

        public object Value
        {
            get { return GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }
    }

    /// <summary>An activity's parameter bindings, keyed by parameter name.</summary>
    public sealed class WorkflowParameterBindingCollection : KeyedCollection<string, WorkflowParameterBinding>
    {
        private readonly Activity ownerActivity;

        public WorkflowParameterBindingCollection(Activity ownerActivity)
        {
            if (ownerActivity == null) throw new ArgumentNullException("ownerActivity");
            this.ownerActivity = ownerActivity;
        }

        /// <summary>
        /// A missing key throws KeyNotFoundException here, whereas WF3's GetItem adds a new binding
        /// with that parameter name and returns it.
        /// </summary>
        public WorkflowParameterBinding GetItem(string key) { return this[key]; }

        protected override string GetKeyForItem(WorkflowParameterBinding item) { return item.ParameterName; }
    }
}
