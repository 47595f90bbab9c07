/*
 * Waits for the assign event from the document service and then assigns the carried document to
 * one or more employees. The invoked handler copies the event's assignee list, document, comments
 * and attachments into the activity. executeActivity then marks the document assigned and, for
 * each assignee, swaps in a present replacement when the employee is absent. It writes the
 * document and workflow rows to SQL Server or Oracle, and on Oracle it also records a transaction
 * and sends mail. Errors are logged to an XML file and to the database and then rethrown.
 */
namespace MIBERA.Workflow.Activities
{
    using System;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Data;
    using System.Drawing;
    using System.Drawing.Design;
    using System.Workflow.ComponentModel;
    using System.Workflow.ComponentModel.Serialization;
    using System.Workflow.ComponentModel.Compiler;
    using System.Workflow.ComponentModel.Design;
    using System.Workflow.Runtime;
    using System.Workflow.Activities;
    using System.Workflow.Activities.Rules;
    using System.ComponentModel.Design.Serialization;
    using MIBERA.Workflow.DocumentBase;
    using MIBERA.Workflow.WorkflowDocument;
    using MIBERA.Workflow.Activities.Workflow.Activities;
    using MIBERA.Workflow.Configuration;
    using Component.DAl;
    using System.Linq;

    /// <summary>
    /// An external-event activity: the workflow waits at this step until the host raises the bound
    /// event on IDocumentService for this instance.
    /// </summary>
    [ToolboxBitmap(typeof(AssignDocumentActivity), "ToolboxResources.AssignActivity.bmp")]
    [Designer(typeof(AssignDocumentActivityDesigner))]
    public class AssignDocumentActivity : HandleExternalEventActivity
    {
        /// <summary>
        /// These are plain fields, not dependency properties. They are filled from the event args
        /// and passed only with the first assignee's transaction.
        /// </summary>
        private string _attachments;
        private string _comments;

        public AssignDocumentActivity()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Binds the activity to the RaiseAssignDocumentWorkflowEvent event of IDocumentService and
        /// wires the Invoked handler, so the assignment work runs when that event is delivered.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode]
        private void InitializeComponent()
        {
            this.EventName = "RaiseAssignDocumentWorkflowEvent";
            this.InterfaceType = typeof(IDocumentService);
            this.Name = "AssignDocumentActivity";
            this.Invoked += new EventHandler<ExternalDataEventArgs>(this.AssignDocument_Invoked);
        }


        /// <summary>
        /// Hidden from the property grid because the constructor fixes the event name and
        /// interface; the override only forwards to the base.
        /// </summary>
        [Browsable(false)]
        public override string EventName
        {
            get { return base.EventName; }
            set
            {
                base.EventName = value;
            }
        }

        [Browsable(false)]
        public override Type InterfaceType
        {
            get { return base.InterfaceType; }
            set
            {
                base.InterfaceType = value;
            }
        }

        /// <summary>
        /// Holds the document received with the event; executeActivity changes its status and
        /// activity name before saving it.
        /// </summary>
        public static DependencyProperty DocumentProperty = DependencyProperty.Register("Document", typeof(IDocument), typeof(AssignDocumentActivity));

        [Description("the current document, that will participate in workflow"), Category("Data")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Browsable(false)]
        public IDocument Document
        {
            get
            {
                return ((IDocument)(base.GetValue(AssignDocumentActivity.DocumentProperty)));
            }
            set
            {
                base.SetValue(AssignDocumentActivity.DocumentProperty, value);
            }
        }

        /// <summary>
        /// Holds one user name or several joined with '$'. The invoked handler overwrites any
        /// designer value with the lowercased name from the event.
        /// </summary>
        public static readonly DependencyProperty EmployeeNameProperty = DependencyProperty.Register("EmployeeName", typeof(string), typeof(AssignDocumentActivity));

        [Description("Select Employee Name")]
        [Category("Employee")]
        [TypeConverter(typeof(string))]
        [Browsable(true)]
        public string EmployeeName
        {
            get
            {
                return ((string)(base.GetValue(AssignDocumentActivity.EmployeeNameProperty)));
            }
            set
            {
                base.SetValue(AssignDocumentActivity.EmployeeNameProperty, value);
            }
        }



        public string sAttachments
        {
            get { return _attachments; }
            set { _attachments = value; }
        }

        public string sComments
        {
            get { return _comments; }
            set { _comments = value; }
        }

        /// <summary>
        /// Passed only to the Oracle workflow insert; the SQL Server path does not read it.
        /// </summary>
        public static DependencyProperty AllowEditOnFormProperty = DependencyProperty.Register("AllowEditOnForm", typeof(bool), typeof(AssignDocumentActivity));

        [Category("Data")]
        [DefaultValue(false)]
        [Description("Allow User to make changes on the form fields values")]
        [Browsable(true)]
        public bool AllowEditOnForm
        {
            get { return (bool)base.GetValue(AssignDocumentActivity.AllowEditOnFormProperty); }
            set { base.SetValue(AssignDocumentActivity.AllowEditOnFormProperty, value); }
        }


        #region Methods

        /// <summary>
        /// Assumes the args are ExternalDocumentEventArgs with a non-null ApprovalUsername, since
        /// both are used without checks. Lowercasing turns e.g. "UserA$UserB" into "usera$userb"
        /// before the split.
        /// </summary>
        private void AssignDocument_Invoked(object sender, ExternalDataEventArgs e)
        {
            var args = e as ExternalDocumentEventArgs;

            this.EmployeeName = args.ApprovalUsername.ToLower();

            this.Document = args.Document;
            this.sAttachments = args.Attatchments;
            this.sComments = args.Comments;
            this.executeActivity();
        }

        private void executeActivity()
        {
            // The status is set before the try block; a failure below is logged and thrown on,
            // so the workflow does not carry on as if the document were assigned.
            Document.Status = MIBERA.Workflow.DocumentBase.Status.Assigned;
            // The trimmed QualifiedName is saved as the document's current step, and the Oracle
            // insert stores the same trimmed name.
            Document.ActivityName = this.QualifiedName.Trim();

            try
            {
                // Splits on '$' and drops empty pieces, so "u1$$u2$" yields two assignees, u1 and
                // u2; an empty name yields none and nothing is written.
                string[] ss = this.EmployeeName.Split("$".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < ss.Length; i++)
                {
                    string sEmp = ss[i];
                    // A new DAL per assignee serves the absence checks, the transaction and the
                    // employee lookups for that assignee.
                    DAL dal = new DAL();
                    // Absence is checked against the current time. An absent employee is replaced
                    // only when a replacement exists and is itself present; otherwise the original
                    // keeps the task. For example, if u1 is absent and its replacement u3 is also
                    // absent, u1 keeps it.
                    if (dal.bIsEmployeeAbsent(DateTime.Now, ss[i]))
                    {
                        sEmp = dal.sGetReplacementEmp(ss[i], DateTime.Now);
                        if (string.IsNullOrEmpty(sEmp))
                        {
                            sEmp = ss[i];
                        }
                        else
                        {
                            if (dal.bIsEmployeeAbsent(DateTime.Now, sEmp))
                            {
                                sEmp = ss[i];
                            }
                        }
                    }


                    // The configured provider picks the data layer. The document record is
                    // rewritten on every pass, so with three assignees it is saved three times,
                    // each time followed by one workflow row for that assignee.
                    if (DatabaseConfig.DataBaseType == DatabaseConfig.ProviderType.SQLServer)
                    {
                        SqlDocumentDataAccess.UpdateDocumentRecord(Document);
                        SqlDocumentDataAccess.InsertDocumentWorkflow(Document, this.WorkflowInstanceId, sEmp);
                    }
                    else
                    {
                        OracleDocumentDataAccess.UpdateDocumentRecord(Document);
                        OracleDocumentDataAccess.InsertDocumentWorkflow(Document, this.WorkflowInstanceId, sEmp, this.QualifiedName.Trim(), (int)ReadStatus.UnRead, this.AllowEditOnForm);

                        // Only the first assignee's transaction carries the comments and
                        // attachments, so they are stored once per assignment; later rows get
                        // empty strings.
                        dal.AddTransaction(this.WorkflowInstanceId.ToString(), "", sEmp, DocumentStatus.Assign, (i == 0 ? sComments : string.Empty), (i == 0 ? sAttachments : string.Empty));

                        if (MiberaMailMsg.EnableSendMsg)
                        {
                            DataTable dt = dal.GetEmployeeInfo(sEmp);
                            // An employee with no info row gets no mail; the remaining assignees
                            // are still assigned.
                            string strEmail, strName, sUsername;
                            if (dt.Rows.Count > 0)
                            {
                                // A database null email becomes an empty string rather than the
                                // text form of DBNull.
                                strEmail = dt.Rows[0]["Email"] == System.DBNull.Value ? string.Empty : dt.Rows[0]["Email"].ToString();
                                strName = dt.Rows[0]["Name"].ToString();
                                sUsername = dt.Rows[0]["UserName"].ToString();
                                Notification.Send(strEmail, strName, Document, sUsername, NotificationBodyTemplate.ActionOrNotifiedTemplate);
                            }


                            //Get initiator to send him CC email 
                            if (MiberaMailMsg.InitiatorOnCC)
                            {
                                // This lookup sits inside the per-assignee loop, so it runs once
                                // per assignee. The user name returned by
                                // EmployeeUtility.CheckEmployeeIsAbsent for the depositor is what
                                // gets looked up, while the mail itself is sent with
                                // Document.Depositor as the user name.
                                dt = dal.GetEmployeeInfo(Workflow.Utility.EmployeeUtility.CheckEmployeeIsAbsent(Document.Depositor));
                                if (dt != null && dt.Rows.Count > 0)
                                {
                                    // CSR_GRP_ID holds comma-separated group IDs, and an initiator
                                    // in NotAuthorizedGroup gets no copy. For example, "3,7" with
                                    // NotAuthorizedGroup "7" is skipped. The match is exact, so "
                                    // 7" with a leading space would not match.
                                    string[] sGroups = dt.Rows[0]["CSR_GRP_ID"].ToString().Split(',');
                                    if (!sGroups.Contains(MiberaMailMsg.NotAuthorizedGroup))
                                    {
                                        strEmail = dt.Rows[0]["Email"] == System.DBNull.Value ? string.Empty : dt.Rows[0]["Email"].ToString();
                                        strName = dt.Rows[0]["Name"].ToString();
                                        sUsername = dt.Rows[0]["UserName"].ToString();
                                        Notification.Send(strEmail, strName, Document, Document.Depositor, NotificationBodyTemplate.InitiatorTemplate);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLogHandler objWorkFlowLogs = new ErrorLogHandler();
                // The log file path is the configured log folder plus a fixed subpath, and the
                // message is prefixed with the document ID.
                objWorkFlowLogs.nInsertToLog(
                    WebsiteConfig.ErrorLogPath + @"Activites Log\ErrorLog.xml",
                    this.Name,
                    "Document ID = " + Document.ID + " " + ex.Message,
                    ex.StackTrace,
                    this.WorkflowInstanceId.ToString()
                    );
                objWorkFlowLogs.nInsertErrorToDB(ex.Message, this.Name, this.WorkflowInstanceId.ToString());
                // A bare throw keeps the original stack trace for the workflow runtime.
                throw;
            }
        }
        #endregion
    }
}
