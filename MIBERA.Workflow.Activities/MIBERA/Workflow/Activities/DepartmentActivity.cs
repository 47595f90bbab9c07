/*
 * Workflow designer activity that carries only a DepartmentName value. It overrides no execution,
 * so at run time it completes at once through the base Activity behaviour. The value is picked in
 * the property grid from a dropdown built by the nested converter, which queries departments
 * through DEPARTMENT_COLLECTION each time the list is requested.
 */
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Design;
using System.Workflow.ComponentModel.Serialization;
using System.Workflow.ComponentModel.Compiler;
using System.Workflow.Runtime;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Resources;
using System.Text;
using MIBERA.Workflow.Activities;
using Component.BLL_COLLECTION;

namespace MIBERA.Workflow.Activities
{
    [ToolboxBitmap(typeof(DepartmentActivity), "ToolboxResources.DepartmentActivity.bmp")]
    [Designer(typeof(DepartmentActivityDesigner), typeof(IDesigner))]
    [ActivityValidator(typeof(DepartmentActivityValidator))]
    public class DepartmentActivity : Activity
    {
        public DepartmentActivity()
        {
            InitializeComponent();
        }
        #region DependencyProperties

        public static readonly DependencyProperty DepartmentNameProperty = DependencyProperty.Register("DepartmentName", typeof(string), typeof(DepartmentActivity));
        [CategoryAttribute("Department")]
        [DescriptionAttribute("Select Department Name")]
        [TypeConverter(typeof(PageTypeConverter))]
        public string DepartmentName
        {
            get { return ((string)(this.GetValue(DepartmentNameProperty))); }
            set { this.SetValue(DepartmentNameProperty, value); }
        }

        public class PageTypeConverter : TypeConverter
        {

            /// <summary>
            /// Reloads departments on every call and formats each one as ID, hyphen, name.
            /// Department 12 named Sales becomes "12-Sales", and that whole string is what
            /// DepartmentName stores.
            /// </summary>
            public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
            {
                DEPARTMENT_COLLECTION dept = new DEPARTMENT_COLLECTION();

                dept.DEPARTMENT();

                List<string> l = new List<string>() {};
                StringBuilder s = null;
                foreach (Component.BLL.Department_Bll o in dept)
                {
                    s = new StringBuilder();
                    s.Append(o.ID).Append("-").Append(o.Department);
                    l.Add(s.ToString());
                }

                return new StandardValuesCollection(l);
            }

            /// <summary>
            /// False lets the user type a value that is not in the list, so DepartmentName may hold
            /// text with no ID prefix.
            /// </summary>
            public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
            {
                return false;
            }

            /// <summary>
            /// True makes the property grid show the list as a dropdown.
            /// </summary>
            public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
            {
                return true;
            }


        }
        #endregion
        #region InitializeComponent

        [System.Diagnostics.DebuggerNonUserCode]
        private void InitializeComponent()
        {
            this.Name = "DepartmentActivity";
        }
        #endregion
    }
}
