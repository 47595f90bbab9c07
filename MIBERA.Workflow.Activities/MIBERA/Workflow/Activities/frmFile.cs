using System;
using System.Windows.Forms;

namespace MIBERA.Workflow.Activities
{
    /// <summary>
    /// Dialog that DriveEditorNew opens to take a file name: typed in, or picked with Browse.
    /// FileName holds the text when the dialog closes.
    /// </summary>
    public class frmFile : Form
    {
        internal TextBox txtFileName;
        internal Button btnBrowse;
        internal Button btnOK;

        public frmFile()
        {
            txtFileName = new TextBox { Left = 12, Top = 12, Width = 260 };
            btnBrowse = new Button { Text = "Browse...", Left = 280, Top = 10 };
            btnOK = new Button { Text = "OK", Left = 280, Top = 40, DialogResult = DialogResult.OK };
            btnBrowse.Click += new EventHandler(btnBrowse_Click);
            Text = "File";
            ClientSize = new System.Drawing.Size(370, 72);
            AcceptButton = btnOK;
            Controls.AddRange(new Control[] { txtFileName, btnBrowse, btnOK });
        }

        public string FileName
        {
            get { return txtFileName.Text; }
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                if (dlg.ShowDialog() == DialogResult.OK)
                    txtFileName.Text = dlg.FileName;
            }
        }
    }
}
