/*
 * Edits an enum-typed property in the property grid through a drop-down list of the enum's member
 * names. Clicking a name closes the list, and that single member becomes the new value. The value
 * is left as it was when no name is chosen or the context is incomplete.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing.Design;
using System.ComponentModel;

namespace MIBERA.Workflow.Data
{
    public sealed class FlaggedEnumEditor : UITypeEditor
    {

        /// <summary>
        /// Held in a field so the click handler can close the drop-down that EditValue opened.
        /// </summary>
        private IWindowsFormsEditorService editorService;

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {

            // Without a context, instance, property descriptor and service provider, the incoming
            // value is returned unchanged.
            if (context != null && context.Instance != null && context.PropertyDescriptor != null && provider != null)
            {

                Type enumType = context.PropertyDescriptor.PropertyType;

                if (enumType.IsEnum)
                {

                    editorService = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));

                    ListBox listBox = new ListBox();
                    listBox.BorderStyle = BorderStyle.None;
                    listBox.MouseClick += new MouseEventHandler(listBox_MouseClick);

                    foreach (string name in Enum.GetNames(enumType))
                        listBox.Items.Add(name);

                    // Shows the list and returns only after the drop-down is closed, here by a
                    // click or by the user dismissing it.
                    editorService.DropDownControl(listBox);

                    if (listBox.SelectedIndices.Count > 0)
                        value = Enum.ToObject(enumType, Enum.Parse(enumType, listBox.SelectedItem.ToString()));

                    editorService.CloseDropDown();
                    listBox.Dispose();

                }

            }

            return value;

        }



        private void listBox_MouseClick(object sender, MouseEventArgs e)
        {

            if (editorService != null)

                editorService.CloseDropDown();

        }



        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {

            // A drop-down is offered only when an instance is being edited; otherwise the base
            // edit style applies.
            if (context != null && context.Instance != null)

                return UITypeEditorEditStyle.DropDown;

            return base.GetEditStyle(context);

        }
    }



}
