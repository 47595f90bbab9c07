/*
 * Lets a workflow designer pick a database object by name and turns that object's columns into
 * properties of the activity. The ObjectName property offers a drop-down filled from the data
 * layer with the objects flagged valid. Setting it reloads DynamicProperties, with one string
 * Parameter per column alias. The designer gets a property descriptor for each Parameter through
 * GetParameterPropertyDescriptors. GetPropertyType and GetAccessType report those properties as
 * read-only strings. ParameterBindings is a read-only collection created once in the constructor
 * and serialized as content.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Collections.Generic;
using System.Drawing;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Design;
using System.Workflow.ComponentModel.Serialization;
using System.Workflow.ComponentModel.Compiler;
using System.Security.Permissions;
using System.Workflow.Runtime;
using System.Collections;
using System.ComponentModel.Design.Serialization;
using System.Data;
using Component.DAl;
using System.Data.Common;

namespace MIBERA.Workflow.Activities
{
    /// <summary>
    /// The attributes supply the toolbox entry, designer and validator; ListSerializer is used when
    /// the activity is written to workflow markup.
    /// </summary>
    [ToolboxItem(typeof(ActivityToolboxItem)), Designer(typeof(WFLObjectsDesigner)), ActivityValidator(typeof(WFLObjectsActivityValidator))]
    [DesignerSerializer(typeof(ListSerializer), typeof(WorkflowMarkupSerializer))]
    [ToolboxBitmap(typeof(WFLObjectsActivity), "ToolboxResources.WFLObjectActivity.bmp")]
    public class WFLObjectsActivity : Activity
    {
        #region Constructor method

        public WFLObjectsActivity()
        {
            InitializeComponent();
            // The list must exist before ObjectName is ever assigned, because the setter's
            // vReadColumns clears it in place.
            this.DynamicProperties = new List<Parameter>();
            // ParameterBindingsProperty is registered read-only, so its collection can only be
            // attached this way; the activity is passed as the collection's owner.
            this.SetReadOnlyPropertyValue(ParameterBindingsProperty, new WorkflowParameterBindingCollection(this));
        }

        #endregion


        /// <summary>
        /// Supplies the values shown in the ObjectName drop-down of the property grid.
        /// </summary>
        public class WFLObjectTypeConverter : TypeConverter
        {

            public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
            {
                // Queries the data layer every time the list of standard values is requested, so
                // the drop-down reflects current database contents.
                DAL oDAL = new DAL();
                DataTable dt = oDAL.WFLObjectsLoadAll();
                List<string> lstObjects = new List<string>();

                for(int i=0;i<dt.Rows.Count;i++)
                {
                    // Only rows whose IS_VALID converts to true are offered; a database null there
                    // makes Convert.ToBoolean throw InvalidCastException.
                    if (Convert.ToBoolean(dt.Rows[i]["IS_VALID"]))
                    {
                        lstObjects.Add(dt.Rows[i]["OBJECT_NAME"].ToString());
                        
                    }
                }
                

                return new TypeConverter.StandardValuesCollection(lstObjects);
            }

            public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
            {
                // False lets the property grid accept a typed name that is not in the list.
                return false;
            }

            public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
            {
                return true;
            }
        }

        #region Dependency properties

        [Category("Workflow OBJECT"),
        Description("Select Object Name"),
        TypeConverter(typeof(WFLObjectTypeConverter)),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string ObjectName
        {
            get
            {
                return (string)this.GetValue(ObjectNameProperty);
            }
            set
            {
                this.SetValue(ObjectNameProperty, value);
                // Every assignment, even of the same name, queries the data layer and rebuilds
                // DynamicProperties, discarding any Parameter values edited before.
                vReadColumns();
            }
        }

        public static readonly DependencyProperty ObjectNameProperty = DependencyProperty.Register("ObjectName", typeof(string), typeof(WFLObjectsActivity));


        private void vReadColumns()
        {
            DataTable dt;
            DAL oDAL = new DAL();

            dt = oDAL.LoadByName(ObjectName);

            // Clearing keeps the same list instance, so anything already holding DynamicProperties
            // sees the new columns.
            this.DynamicProperties.Clear();

            Parameter oProperty=null;

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                oProperty = new Parameter();

                // Name and Value are both the column alias, e.g. alias "ORDER_NO" gives a
                // Parameter named "ORDER_NO" whose value is "ORDER_NO"; every column is typed as
                // String.
                oProperty.Name = dt.Rows[i]["COLUMN_ALIAS"].ToString();
                oProperty.Value = dt.Rows[i]["COLUMN_ALIAS"].ToString();
                oProperty.Type = ParameterType.String;

                DynamicProperties.Add(oProperty);

            }
        }

        /// <summary>
        /// Backs the DynamicProperties list that vReadColumns fills.
        /// </summary>
        public static DependencyProperty DynamicPropertiesProperty = DependencyProperty.Register("DynamicProperties", typeof(List<Parameter>), typeof(WFLObjectsActivity));

        /// <summary>
        /// Gets or sets list of Parameter object
        /// </summary>
        [RefreshProperties(RefreshProperties.All),
         Browsable(true),
         DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public List<Parameter> DynamicProperties
        {
            get
            {

                return (List<Parameter>)GetValue(DynamicPropertiesProperty);
            }
            set
            {
                SetValue(DynamicPropertiesProperty, value);
            }
        }

        /// <summary>
        /// Registered as read-only metadata, hidden from the grid and serialized as content, so the
        /// items of the existing collection are written out rather than the collection being
        /// replaced.
        /// </summary>
        public static readonly DependencyProperty ParameterBindingsProperty = DependencyProperty.Register("ParameterBindings", typeof(WorkflowParameterBindingCollection), typeof(WFLObjectsActivity), new PropertyMetadata(DependencyPropertyOptions.Metadata | DependencyPropertyOptions.ReadOnly, new Attribute[] { new System.ComponentModel.BrowsableAttribute(false), new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content) }));

        /// <summary>
        ///  Gets or sets List of ParameterBinding object
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
         Browsable(false)]
        public WorkflowParameterBindingCollection ParameterBindings
        {
            get
            {
                return this.GetValue(ParameterBindingsProperty) as WorkflowParameterBindingCollection;
            }
            set
            {
                this.SetValue(ParameterBindingsProperty, value);
            }
        }
        #endregion


        #region ICustomTypeDescriptor implementation


        /// <summary>
        /// This method is used in the Activity designer when we need to substitute 
        /// the property descriptors.
        /// </summary>
        internal void GetParameterPropertyDescriptors(IDictionary properties)
        {
           PropertyDescriptor propertyDescriptor;
           // Entries are keyed by the descriptor's Name, so a key that already exists in the
           // dictionary is replaced by the parameter's descriptor.
           foreach (Parameter dynamicProperty in DynamicProperties)
           {
               propertyDescriptor = new ParameterPropertyDescriptor(dynamicProperty);
               properties[propertyDescriptor.Name] = propertyDescriptor;
           }
        }
        #endregion

        #region IDynamicPropertyTypeProvider
        public System.Workflow.ComponentModel.Compiler.AccessTypes GetAccessType(IServiceProvider serviceProvider, string propertyName)
        {
            // Every property, known or not, is reported as read-only.
            return AccessTypes.Read;
        }

        public Type GetPropertyType(IServiceProvider serviceProvider, string propertyName)
        {
            foreach (Parameter dynamicProperty in DynamicProperties)
            {
                // The name match is exact and case-sensitive; any match yields string, and a name
                // not in DynamicProperties yields null.
                if (dynamicProperty.Name.Equals(propertyName))
                {
                    return typeof(string);
                }
            }
            return null;
        }
        #endregion

        [System.Diagnostics.DebuggerNonUserCode]
        private void InitializeComponent()
        {
            this.Name = "WFLObject";
        }
    }
}
