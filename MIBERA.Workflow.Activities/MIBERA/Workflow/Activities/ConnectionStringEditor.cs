/*
 * Lets the property grid edit a ConnectionString through a modal dialog. The dialog is seeded from
 * the current value only when that value is a valid ConnectionString. On OK a new ConnectionString
 * is built from the dialog's text and provider type; on any other result the old value is returned
 * unchanged.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Workflow.ComponentModel;
using MIBERA.Workflow.Configuration;
using MIBERA.Workflow.Data;

namespace MIBERA.Workflow.Activities
{
    class ConnectionStringEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            ConnectionStringDialog dialog;
            if (value != null && value is ConnectionString && ((ConnectionString)value).IsValid)
            {

                ConnectionString connectionStringSetting = value as ConnectionString;


                dialog = new ConnectionStringDialog(connectionStringSetting);
            }
            else
                dialog = new ConnectionStringDialog();


            DialogResult result = dialog.ShowDialog();
            if (result == DialogResult.OK)
            {

                // The value is built afresh with an empty first argument, so only the dialog's
                // text and provider type are carried over.
                ConnectionString csettings = new ConnectionString("", dialog.ConnectionString, dialog.SelectedDataSourceType);
                dialog.Dispose();

                return csettings;
            }
            else
            {
                dialog.Dispose();
                return value;
            }
        }
        public override bool GetPaintValueSupported(ITypeDescriptorContext context)
        {
            return false;
        }
    }
}
