/*
 * Lets a designer user enter a web service address, prefilled from the constructor argument, and
 * accepts it only after a live request to it succeeds. Once the form closes with DialogResult.OK,
 * ServiceURL holds the checked address.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Net;

namespace MIBERA.Workflow.Activities
{
    /// <summary>
    /// Designer dialog for entering a web service URL. ServiceURL returns the text trimmed.
    /// </summary>
    public class WebServiceURLDialog : System.Windows.Forms.Form
    {
        private TextBox txtServiceURL;
        private Label lblDataSource;
        private Button btnOk;

        private System.ComponentModel.IContainer components = null;
        public WebServiceURLDialog(string sURL)
        {
            InitializeComponent();
            // The passed URL is shown untrimmed. Trimming happens only when the text is read or
            // checked.
            txtServiceURL.Text = sURL;
        }

        public string ServiceURL
        {
            get
            {
                return txtServiceURL.Text.Trim();
            }

        }

        /// <summary>
        /// Closes with DialogResult.OK only when a request to the trimmed URL answers 200. Empty
        /// text, any other status and any exception keep the dialog open and show the same message.
        /// </summary>
        private void btnOk_Click(object sender, EventArgs e)
        {
            if (txtServiceURL.Text.Trim() != "")
            {
                try
                {
                    // HttpWebRequest.Create throws for text that is not a valid URI, and the catch
                    // below turns that into the same message.
                    HttpWebRequest req = (HttpWebRequest)HttpWebRequest.Create(txtServiceURL.Text.Trim());
                    using (HttpWebResponse resp = (HttpWebResponse)req.GetResponse())
                    {
                        // GetResponse throws for 4xx and 5xx answers, so this else branch sees
                        // only other non-error codes, such as 204.
                        if (resp.StatusCode == HttpStatusCode.OK)
                        {
                            // On a modal form, setting DialogResult already ends ShowDialog. The
                            // using block still disposes the response before the method returns.
                            DialogResult = DialogResult.OK;
                            Close();
                        }
                        else
                        {
                            MessageBox.Show("Please enter online valid web service.");
                        }
                    }


                }
                catch
                {
                    MessageBox.Show("Please enter online valid web service.");
                }
            }
            else
            {
                MessageBox.Show("Please enter online valid web service.");
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.txtServiceURL = new System.Windows.Forms.TextBox();
            this.lblDataSource = new System.Windows.Forms.Label();
            this.btnOk = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // txtServiceURL
            // 
            this.txtServiceURL.Location = new System.Drawing.Point(88, 9);
            this.txtServiceURL.Name = "txtServiceURL";
            this.txtServiceURL.Size = new System.Drawing.Size(417, 20);
            this.txtServiceURL.TabIndex = 4;
            // 
            // lblDataSource
            // 
            this.lblDataSource.AutoSize = true;
            this.lblDataSource.Location = new System.Drawing.Point(12, 12);
            this.lblDataSource.Name = "lblDataSource";
            this.lblDataSource.Size = new System.Drawing.Size(64, 13);
            this.lblDataSource.TabIndex = 5;
            this.lblDataSource.Text = "Service URL";
            // 
            // btnOk
            // 
            this.btnOk.Location = new System.Drawing.Point(430, 35);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 8;
            this.btnOk.Text = "Ok";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // WebServiceURLDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(514, 68);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.lblDataSource);
            this.Controls.Add(this.txtServiceURL);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "WebServiceURLDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Web Service URL";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
