// Stand-in for Windows Workflow Foundation 3: the workflow designer host's part (design surface,
// validation, markup serializer), cut down to what drives the project's activity designers,
// validators and markup serializers: create a designer from [Designer], lay it out and paint it,
// list the properties a property grid shows, report property changes to the designer, run the
// [ActivityValidator] validator, write and read an activity's properties as markup.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Workflow.ComponentModel.Compiler;
using System.Workflow.ComponentModel.Serialization;
using System.Xml;

namespace System.Workflow.ComponentModel.Design
{
    /// <summary>
    /// Hosts activity designers. Services (e.g. an IExtendedUIService) come from the provider given
    /// to the constructor; the host itself is the IComponentChangeService of the activities it sites.
    /// </summary>
    public class WorkflowDesignHost : IServiceProvider, IComponentChangeService
    {
        private const string MarkupNamespace = "urn:workflow-stand-in";
        private readonly IServiceProvider services;
        private readonly Dictionary<Activity, ActivityDesigner> designers = new Dictionary<Activity, ActivityDesigner>();
        private ComponentChangingEventHandler componentChanging;
        private ComponentChangedEventHandler componentChanged;

        public WorkflowDesignHost(IServiceProvider services) { this.services = services; }

        public object GetService(Type serviceType)
        {
            if (serviceType == typeof(IComponentChangeService)) return this;
            return services == null ? null : services.GetService(serviceType);
        }

        /// <summary>
        /// Creates the designer named by the activity's [Designer] (ActivityDesigner without one),
        /// sites the activity on this host and initializes the designer with it.
        /// </summary>
        public ActivityDesigner CreateDesigner(Activity activity)
        {
            Type designerType = typeof(ActivityDesigner);
            foreach (Attribute attribute in TypeDescriptor.GetAttributes(activity.GetType()))
            {
                DesignerAttribute designerAttribute = attribute as DesignerAttribute;
                if (designerAttribute != null && WorkflowMarkupSerializationManager.NamesType(designerAttribute.DesignerBaseTypeName, typeof(IDesigner)))
                    designerType = Type.GetType(designerAttribute.DesignerTypeName, true);
            }
            ActivityDesigner designer = (ActivityDesigner)Activator.CreateInstance(designerType, true);
            designer.host = this;
            activity.Site = new ActivitySite(this, activity);
            designers[activity] = designer;
            designer.DoInitialize(activity);
            return designer;
        }

        /// <summary>Places the designer at location and sizes it (OnLayoutSize, at least MinimumSize); returns its Size.</summary>
        public Size Layout(ActivityDesigner designer, Graphics graphics, Point location)
        {
            designer.Location = location;
            Size size = designer.DoLayoutSize(new ActivityDesignerLayoutEventArgs(graphics));
            Size minimum = designer.MinimumSize;
            designer.Size = new Size(Math.Max(size.Width, minimum.Width), Math.Max(size.Height, minimum.Height));
            return designer.Size;
        }

        /// <summary>Draws the designer's frame on the surface (background and border at its bounds), then lets the designer paint into it.</summary>
        public void Paint(ActivityDesigner designer, Graphics graphics)
        {
            Rectangle bounds = new Rectangle(designer.Location, designer.Size);
            graphics.FillRectangle(Brushes.Lavender, bounds);
            graphics.DrawRectangle(Pens.SteelBlue, bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1);
            designer.DoPaint(new ActivityDesignerPaintEventArgs(graphics));
        }

        /// <summary>The activity's properties as a property grid gets them: TypeDescriptor's, passed through PreFilterProperties.</summary>
        public PropertyDescriptorCollection GetProperties(ActivityDesigner designer)
        {
            IDictionary properties = new OrderedDictionary();
            foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(designer.Activity))
                properties[property.Name] = property;
            designer.DoPreFilterProperties(properties);
            PropertyDescriptor[] result = new PropertyDescriptor[properties.Count];
            properties.Values.CopyTo(result, 0);
            return new PropertyDescriptorCollection(result);
        }

        /// <summary>Runs the validator named by the activity's [ActivityValidator] (ActivityValidator without one).</summary>
        public ValidationErrorCollection Validate(Activity activity)
        {
            object[] attributes = activity.GetType().GetCustomAttributes(typeof(ActivityValidatorAttribute), true);
            Type validatorType = attributes.Length == 0 ? typeof(ActivityValidator) : ((ActivityValidatorAttribute)attributes[0]).ValidatorType;
            ActivityValidator validator = (ActivityValidator)Activator.CreateInstance(validatorType, true);
            return validator.Validate(new ValidationManager(this), activity);
        }

        /// <summary>
        /// Writes the activity as one element whose attributes are its properties that a markup
        /// serializer can write as a string, e.g. &lt;Activity p1:Type="..." Name="a1" Url="x" /&gt;.
        /// </summary>
        public string WriteMarkup(Activity activity)
        {
            WorkflowMarkupSerializationManager manager = new WorkflowMarkupSerializationManager(new DesignerSerializationManager(this));
            WorkflowMarkupSerializer serializer = GetSerializer(manager, null, activity.GetType());
            XmlElement element = new XmlDocument().CreateElement("Activity");
            element.SetAttribute("Type", MarkupNamespace, activity.GetType().AssemblyQualifiedName);
            serializer.OnBeforeSerialize(manager, activity);
            foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(activity))
            {
                if (property.IsReadOnly || property.SerializationVisibility == DesignerSerializationVisibility.Hidden) continue;
                object value = property.GetValue(activity);
                if (value == null) continue;
                WorkflowMarkupSerializer propertySerializer = GetSerializer(manager, property, value.GetType());
                if (propertySerializer.CanSerializeToString(manager, value))
                    element.SetAttribute(property.Name, propertySerializer.SerializeToString(manager, value));
            }
            serializer.OnAfterSerialize(manager, activity);
            return element.OuterXml;
        }

        /// <summary>Creates the activity written by WriteMarkup and sets its properties from the markup.</summary>
        public Activity ReadMarkup(string markup)
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml(markup);
            Activity activity = (Activity)Activator.CreateInstance(Type.GetType(document.DocumentElement.GetAttribute("Type", MarkupNamespace), true));
            WorkflowMarkupSerializationManager manager = new WorkflowMarkupSerializationManager(new DesignerSerializationManager(this));
            WorkflowMarkupSerializer serializer = GetSerializer(manager, null, activity.GetType());
            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(activity);
            serializer.OnBeforeDeserialize(manager, activity);
            foreach (XmlAttribute attribute in document.DocumentElement.Attributes)
            {
                if (attribute.NamespaceURI.Length != 0) continue;
                PropertyDescriptor property = properties[attribute.Name];
                if (property == null) throw new InvalidOperationException("Activity " + activity.GetType().FullName + " has no property " + attribute.Name);
                WorkflowMarkupSerializer propertySerializer = GetSerializer(manager, property, property.PropertyType);
                property.SetValue(activity, propertySerializer.DeserializeFromString(manager, property.PropertyType, attribute.Value));
            }
            serializer.OnAfterDeserialize(manager, activity);
            return activity;
        }

        // The [DesignerSerializer] of the property, else the manager's (its providers, then the type's attribute), else the base serializer.
        private static WorkflowMarkupSerializer GetSerializer(WorkflowMarkupSerializationManager manager, PropertyDescriptor property, Type type)
        {
            object serializer = property == null ? null : WorkflowMarkupSerializationManager.CreateFromAttributes(property.Attributes, typeof(WorkflowMarkupSerializer));
            return (WorkflowMarkupSerializer)(serializer ?? manager.GetSerializer(type, typeof(WorkflowMarkupSerializer))) ?? new WorkflowMarkupSerializer();
        }

        void IComponentChangeService.OnComponentChanging(object component, MemberDescriptor member)
        {
            if (componentChanging != null) componentChanging(this, new ComponentChangingEventArgs(component, member));
        }

        /// <summary>Tells listeners and the component's designer (OnActivityChanged) that a member changed.</summary>
        void IComponentChangeService.OnComponentChanged(object component, MemberDescriptor member, object oldValue, object newValue)
        {
            if (componentChanged != null) componentChanged(this, new ComponentChangedEventArgs(component, member, oldValue, newValue));
            Activity activity = component as Activity;
            ActivityDesigner designer;
            if (activity != null && designers.TryGetValue(activity, out designer))
                designer.DoActivityChanged(new ActivityChangedEventArgs(activity, member, oldValue, newValue));
        }

        event ComponentChangingEventHandler IComponentChangeService.ComponentChanging { add { componentChanging += value; } remove { componentChanging -= value; } }
        event ComponentChangedEventHandler IComponentChangeService.ComponentChanged { add { componentChanged += value; } remove { componentChanged -= value; } }
        // Components are never added, removed or renamed on this host, so these never fire.
        event ComponentEventHandler IComponentChangeService.ComponentAdded { add { } remove { } }
        event ComponentEventHandler IComponentChangeService.ComponentAdding { add { } remove { } }
        event ComponentEventHandler IComponentChangeService.ComponentRemoved { add { } remove { } }
        event ComponentEventHandler IComponentChangeService.ComponentRemoving { add { } remove { } }
        event ComponentRenameEventHandler IComponentChangeService.ComponentRename { add { } remove { } }

        /// <summary>Sites an activity on the host, so property descriptors reach the host's services.</summary>
        private sealed class ActivitySite : ISite
        {
            private readonly WorkflowDesignHost host;
            private readonly Activity activity;

            internal ActivitySite(WorkflowDesignHost host, Activity activity)
            {
                this.host = host;
                this.activity = activity;
            }

            public IComponent Component { get { return activity; } }
            public IContainer Container { get { return null; } }
            public bool DesignMode { get { return true; } }
            public string Name { get { return activity.Name; } set { activity.Name = value; } }
            public object GetService(Type serviceType) { return host.GetService(serviceType); }
        }
    }
}
