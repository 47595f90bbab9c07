/*
 * Supplies a modal file picker for a string property. The grid calls GetEditStyle to learn the
 * editor is modal, then calls EditValue, which shows the OpenFileDialog built once in the
 * constructor and returns the chosen .aspx path.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Design;
using MIBERA.Workflow.Configuration;

namespace MIBERA.Workflow.Activities
{
    public class DriveEditor:UITypeEditor
    {
        OpenFileDialog openAspxWebFile;


        public DriveEditor()
            : base()
        {
            init();
        }
        private void init()
        {
            openAspxWebFile = new OpenFileDialog();
            openAspxWebFile.DefaultExt = "*.aspx";
            openAspxWebFile.Filter = "ASP.net Web Pages|*.aspx";
            
            // The configured path is read only once, at construction; the dialog is reused across
            // edits, so later changes to the configured path do not reach this instance.
            openAspxWebFile.InitialDirectory = ActivitiesConfig.ExtractPagePath;
        }
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // Cancelling keeps the property's value.
            if (openAspxWebFile.ShowDialog() != DialogResult.OK)
                return value;
            return openAspxWebFile.FileName;
        }
        public override bool GetPaintValueSupported(ITypeDescriptorContext context)
        {
            return false;
        }
    }
}
