/*
 * Writes a List<Parameter> into workflow markup as one attribute string and reads it back. Around
 * each serialize or deserialize pass the serializer registers itself as a serialization provider
 * and removes itself afterwards. During that pass, GetSerializer hands this same instance back for
 * any List<Parameter> value. The string form is name:type pairs joined by commas, for example
 * "Age:Integer,Start:DateTime".
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Workflow.ComponentModel.Serialization;
using System.ComponentModel.Design.Serialization;

namespace MIBERA.Workflow.Activities
{
    public class ListSerializer : WorkflowMarkupSerializer, IDesignerSerializationProvider
    {
        protected override bool CanSerializeToString(WorkflowMarkupSerializationManager serializationManager, object value)
        {
            return true;
        }

        protected override void OnBeforeSerialize(WorkflowMarkupSerializationManager serializationManager, object obj)
        {
            serializationManager.AddSerializationProvider(this);
            base.OnBeforeSerialize(serializationManager, obj);
        }

        protected override void OnAfterSerialize(WorkflowMarkupSerializationManager serializationManager, object obj)
        {
            base.OnAfterSerialize(serializationManager, obj);
            serializationManager.RemoveSerializationProvider(this);
        }

        protected override void OnBeforeDeserialize(WorkflowMarkupSerializationManager serializationManager, object obj)
        {
            serializationManager.AddSerializationProvider(this);
            base.OnBeforeDeserialize(serializationManager, obj);
        }

        protected override void OnAfterDeserialize(WorkflowMarkupSerializationManager serializationManager, object obj)
        {
            base.OnAfterDeserialize(serializationManager, obj);
            serializationManager.RemoveSerializationProvider(this);
        }

        protected override string SerializeToString(WorkflowMarkupSerializationManager serializationManager, object value)
        {
            List<Parameter> parameters = (List<Parameter>)value;

            System.Text.StringBuilder builder = new System.Text.StringBuilder();

            foreach (Parameter p in parameters)
            {
                // Each pair ends with a comma, and the trailing one is cut below. Names must not
                // contain ':' or ',' if the string is to read back into the same parameters.
                builder.Append(string.Format("{0}:{1},",p.Name,p.Type.ToString()));
            }
            if (builder.Length > 0)
            {
                // With two parameters the builder holds "A:Integer,B:String,", and this removes
                // the final comma; an empty list stays an empty string.
                builder.Remove(builder.Length - 1, 1);
            }


            return builder.ToString();
        }

        protected override object DeserializeFromString(WorkflowMarkupSerializationManager serializationManager, Type propertyType, string value)
        {
            List<Parameter> output = new List<Parameter>();
            // An empty attribute gives an empty list rather than one blank entry.
            if (value != string.Empty)
            {
                foreach (string s in value.Split(','))
                {
                    string[] props = s.Split(':');
                    // Any piece without exactly one colon, such as "A" or "A:B:C", aborts the
                    // whole read.
                    if (props.Length != 2)
                        throw new InvalidOperationException();
                    Parameter p = new Parameter();
                    p.Name = props[0];
                    // Type text other than these three leaves p.Type at the enum's default value.
                    switch (props[1])
                    {
                        case "Integer":
                            p.Type = ParameterType.Integer;
                            break;
                        case "DateTime":
                            p.Type = ParameterType.DateTime;
                            break;
                        case "String":
                            p.Type = ParameterType.String;
                            break;
                    }
                    output.Add(p);
                }
            }

            return output;
        }

        #region IDesignerSerializationProvider Members

        public object GetSerializer(IDesignerSerializationManager manager, object currentSerializer, Type objectType, Type serializerType)
        {
            // Only an exact type match is served; returning null lets the manager ask other
            // providers.
            if (objectType == typeof(List<Parameter>))
            {
                return this;
            }
            else
            {
                return null;
            }
        }

        #endregion
    }

}
