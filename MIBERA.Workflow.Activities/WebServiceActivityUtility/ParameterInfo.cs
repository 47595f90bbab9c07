/*
 * Holds one parameter's name, value and runtime type behind plain get/set properties, with no
 * checks linking them.
 */
using System;
using MIBERA.Workflow.Activities;
namespace WebServiceActivityUtility
{
    public class ParameterInfo
    {
        string ParameterName;
        object ParameterValue;
        /// <summary>
        /// This field is a System.Type, not the imported ParameterType enum; inside the class the
        /// name resolves to the field.
        /// </summary>
        Type ParameterType;

        public string Name
        {
            get
            {
                return ParameterName;
            }
            set
            {
                ParameterName = value;
            }
        }

        public object Value
        {
            get
            {
                return ParameterValue;
            }
            set
            {
                ParameterValue = value;
            }
        }

        public Type DataType
        {
            get
            {
                return ParameterType;
            }
            set
            {
                // Any Type, including null, is stored as given.
                ParameterType = value; 
            }
        }
    }
}
