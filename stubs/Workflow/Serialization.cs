// Stand-in for Windows Workflow Foundation 3: System.Workflow.ComponentModel.Serialization (the
// workflow markup serializer base and its serialization manager). Mono ships this assembly empty.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Globalization;

namespace System.Workflow.ComponentModel.Serialization
{
    /// <summary>
    /// The serialization manager markup serializers are handed; serializers may add providers to
    /// it, which it asks first when looking up the serializer for a type. The other members are
    /// passed to the wrapped manager.
    /// </summary>
    public class WorkflowMarkupSerializationManager : IDesignerSerializationManager
    {
        private readonly IDesignerSerializationManager manager;
        private readonly List<IDesignerSerializationProvider> providers = new List<IDesignerSerializationProvider>();

        public WorkflowMarkupSerializationManager(IDesignerSerializationManager manager)
        {
            if (manager == null) throw new ArgumentNullException("manager");
            this.manager = manager;
        }

        public void AddSerializationProvider(IDesignerSerializationProvider provider)
        {
            providers.Add(provider);
        }

        public void RemoveSerializationProvider(IDesignerSerializationProvider provider)
        {
            providers.Remove(provider);
        }

        /// <summary>
        /// The serializer of serializerType for objectType: what a provider returns (newest
        /// provider first), else the type's [DesignerSerializer] of that kind.
        /// </summary>
        public object GetSerializer(Type objectType, Type serializerType)
        {
            for (int i = providers.Count - 1; i >= 0; i--)
            {
                object serializer = providers[i].GetSerializer(this, null, objectType, serializerType);
                if (serializer != null && serializerType.IsInstanceOfType(serializer)) return serializer;
            }
            return objectType == null ? null : CreateFromAttributes(TypeDescriptor.GetAttributes(objectType), serializerType);
        }

        internal static object CreateFromAttributes(AttributeCollection attributes, Type serializerType)
        {
            foreach (Attribute attribute in attributes)
            {
                DesignerSerializerAttribute dsa = attribute as DesignerSerializerAttribute;
                if (dsa == null) continue;
                if (!NamesType(dsa.SerializerBaseTypeName, serializerType)) continue;
                Type type = Type.GetType(dsa.SerializerTypeName);
                if (type != null) return Activator.CreateInstance(type);
            }
            return null;
        }

        // Whether typeName (full or assembly-qualified) names type.
        internal static bool NamesType(string typeName, Type type)
        {
            return typeName == type.FullName || typeName.StartsWith(type.FullName + ",", StringComparison.Ordinal);
        }

        public ContextStack Context { get { return manager.Context; } }
        public PropertyDescriptorCollection Properties { get { return manager.Properties; } }
        public event ResolveNameEventHandler ResolveName { add { manager.ResolveName += value; } remove { manager.ResolveName -= value; } }
        public event EventHandler SerializationComplete { add { manager.SerializationComplete += value; } remove { manager.SerializationComplete -= value; } }
        public object CreateInstance(Type type, ICollection arguments, string name, bool addToContainer) { return manager.CreateInstance(type, arguments, name, addToContainer); }
        public object GetInstance(string name) { return manager.GetInstance(name); }
        public string GetName(object value) { return manager.GetName(value); }
        public Type GetType(string typeName) { return manager.GetType(typeName); }
        public void ReportError(object errorInformation) { manager.ReportError(errorInformation); }
        public void SetName(object instance, string name) { manager.SetName(instance, name); }
        public object GetService(Type serviceType) { return manager.GetService(serviceType); }
    }

    /// <summary>
    /// Base of the serializers that write an object to workflow markup and read it back. This base
    /// writes values its type converter turns into a string.
    /// </summary>
    public class WorkflowMarkupSerializer
    {
        protected internal virtual bool CanSerializeToString(WorkflowMarkupSerializationManager serializationManager, object value)
        {
            return value != null && TypeDescriptor.GetConverter(value).CanConvertTo(typeof(string)) && TypeDescriptor.GetConverter(value).CanConvertFrom(typeof(string));
        }

        protected internal virtual string SerializeToString(WorkflowMarkupSerializationManager serializationManager, object value)
        {
            return TypeDescriptor.GetConverter(value).ConvertToInvariantString(value);
        }

        protected internal virtual object DeserializeFromString(WorkflowMarkupSerializationManager serializationManager, Type propertyType, string value)
        {
            return TypeDescriptor.GetConverter(propertyType).ConvertFromInvariantString(value);
        }

        protected internal virtual void OnBeforeSerialize(WorkflowMarkupSerializationManager serializationManager, object obj) { }
        protected internal virtual void OnAfterSerialize(WorkflowMarkupSerializationManager serializationManager, object obj) { }
        protected internal virtual void OnBeforeDeserialize(WorkflowMarkupSerializationManager serializationManager, object obj) { }
        protected internal virtual void OnAfterDeserialize(WorkflowMarkupSerializationManager serializationManager, object obj) { }
    }
}
