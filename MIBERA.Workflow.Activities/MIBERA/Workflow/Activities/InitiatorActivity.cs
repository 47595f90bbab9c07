/*
 * Runs one workflow step that marks a document as notified to its initiator, or to the initiator's
 * substitute when the initiator is absent and the substitute is not, and records that step in the
 * database. Execute walks up the parents with GetDocumentParent, loads workflow parameters, then
 * reads the workflow's Document and Initiator properties by reflection. It writes the document and
 * workflow rows through the SQL Server or the Oracle data access class, depending on the
 * configured provider, and adds a transaction. On the Oracle path it may also email the recipient
 * and CC the depositor. Any exception inside the try is logged to an XML file and the database,
 * and the step ends as Faulting.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using System.Workflow.ComponentModel.Compiler;
using System.Workflow.ComponentModel.Serialization;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Design;
using System.Workflow.Runtime;
using MIBERA.Workflow.Activities.Workflow.Activities;
using MIBERA.Workflow.DocumentBase;
using MIBERA.Workflow.Configuration;
using System.Diagnostics;
using System.Reflection;
using System.Data;
using Component.DAl;
using MIBERA.Workflow.Activities.Workflow.Utility;
using MIBERA.Workflow.WorkflowDocument;

namespace MIBERA.Workflow.Activities
{
    [ToolboxBitmap(typeof(MIBERA.Workflow.Activities.InitiatorActivity), "ToolboxResources.InitiatorActivity.bmp")]
    [ToolboxItem(typeof(ActivityToolboxItem))]
    [Designer(typeof(MIBERA.Workflow.Activities.InitiatorActivityDesigner), typeof(IDesigner))]
    public class InitiatorActivity : Activity
    {
        #region Properties

        /// <summary>
        /// allow initiator to edit on form property
        /// </summary>
        public static DependencyProperty AllowEditOnFormProperty = DependencyProperty.Register("AllowEditOnForm", typeof(bool), typeof(InitiatorActivity));

        /// <summary>
        /// allow initiator to edit on form
        /// </summary>
        [Category("Initiator")]
        [Browsable(true)]
        [DefaultValue(false)]
        [Description("Allow User to make changes on the form fields values")]
        public bool AllowEditOnForm
        {
            // The value lives in the workflow dependency property store, so it defaults to false
            // when never set; Execute passes it only to the Oracle InsertDocumentWorkflow call.
            get { return ((bool)GetValue(InitiatorActivity.AllowEditOnFormProperty)); }
            set { SetValue(InitiatorActivity.AllowEditOnFormProperty, value); }
        }

        /// <summary>
        /// Set initiator email dependency property
        /// </summary>
        public static DependencyProperty InitiatorEmailProperty = DependencyProperty.Register("InitiatorEmail", typeof(System.String), typeof(MIBERA.Workflow.Activities.InitiatorActivity));

        /// <summary>
        ///  Initiator Email Address
        /// </summary>
        [TypeConverter(typeof(string))]
        [CategoryAttribute("Initiator")]
        [Browsable(true)]
        [ReadOnly(true)]
        [Description("The Initiator's Email Address.")]
        public string InitiatorEmail
        {
            // ReadOnly hides this from editing in the designer grid only; Execute overwrites it at
            // run time with the email of the resolved recipient, or an empty string when that
            // column is DBNull.
            get { return ((System.String)(base.GetValue(InitiatorEmailProperty))); }
            set { base.SetValue(InitiatorEmailProperty, value); }
        }
        #endregion

        public InitiatorActivity()
        {
            InitializeComponent();
        }

        [System.Diagnostics.DebuggerNonUserCode]
        private void InitializeComponent()
        {
            this.Name = "InitiatorActivity";
        }

        protected override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {

            // This needs a non-null Parent; the search starts from the enclosing composite, not
            // from this activity.
            CompositeActivity parent = GetDocumentParent(this.Parent);
            WorkflowParameters.LoadWorkflowParameters(parent);

            // The reflection lookups and the document updates sit outside the try, so a workflow
            // type without a Document property, or a null Document, throws instead of being
            // logged.
            PropertyInfo propDocument = parent.GetType().GetProperty("Document");
            IDocument document = propDocument.GetValue(parent, null) as IDocument;

            // set activity name
            document.ActivityName = this.QualifiedName.Trim();

            // Executing is the value only until the try finishes: success sets Closed and an
            // exception sets Faulting.
            ActivityExecutionStatus result = ActivityExecutionStatus.Executing;

            // The status is set before the update calls below, so the stored document record
            // carries Notified.
            document.Status = Status.Notified;

            try
            {
                PropertyInfo propInit = parent.GetType().GetProperty("Initiator");
                string sInitiator = propInit.GetValue(parent, null) as string;
                string sInitiatorMain = sInitiator;

                DAL dalObject = new DAL();
                #region add to check if emp absent then substitute with his substitute
                // Example: initiator A is absent today and the replacement lookup gives B; B is
                // used if B is present, while A is kept when no replacement comes back or B is
                // also absent.
                if (dalObject.bIsEmployeeAbsent(DateTime.Now, sInitiator))
                {
                    sInitiatorMain = dalObject.sGetReplacementEmp(sInitiator, DateTime.Now);
                    if (string.IsNullOrEmpty(sInitiatorMain))
                    {
                        sInitiatorMain = sInitiator;
                    }
                    else
                    {
                        if (dalObject.bIsEmployeeAbsent(DateTime.Now, sInitiatorMain))
                        {
                            sInitiatorMain = sInitiator;
                        }
                    }

                }
                #endregion
                // Rows[0] expects at least one employee row; an empty table throws and goes to the
                // catch block.
                DataTable dtblEmployee = dalObject.GetEmployeeInfo(sInitiatorMain);
                this.InitiatorEmail = dtblEmployee.Rows[0]["Email"] == System.DBNull.Value ? string.Empty : dtblEmployee.Rows[0]["Email"].ToString();
                // This stays empty on the SQL Server path, which means the depositor CC block
                // below runs only after an Oracle-path mail.
                string ApproverUserName = string.Empty;
                if (DatabaseConfig.DataBaseType == MIBERA.Workflow.Configuration.DatabaseConfig.ProviderType.SQLServer)
                {
                    SqlDocumentDataAccess.UpdateDocumentRecord(document);
                    SqlDocumentDataAccess.InsertDocumentWorkflow(document, WorkflowInstanceId, sInitiatorMain);
                }
                else
                {
                    OracleDocumentDataAccess.UpdateDocumentRecord(document);
                    // The Oracle overload also stores the activity name, an unread flag and the
                    // AllowEditOnForm setting, which the SQL Server call does not receive.
                    OracleDocumentDataAccess.InsertDocumentWorkflow(document, WorkflowInstanceId, sInitiatorMain, this.QualifiedName.Trim(), (int)ReadStatus.UnRead, this.AllowEditOnForm);                    

                    // The mail goes to the resolved recipient, who may be the substitute, and the
                    // user name kept here later enables the CC step.
                    if (MiberaMailMsg.EnableSendMsg)
                    {

                        string sRecipientMail = dtblEmployee.Rows[0]["Email"] == System.DBNull.Value ? string.Empty : dtblEmployee.Rows[0]["Email"].ToString();
                        string sRecipientName = dtblEmployee.Rows[0]["Name"].ToString();
                        ApproverUserName = dtblEmployee.Rows[0]["UserName"].ToString();
                        Workflow.Activities.Notification.Send(sRecipientMail, sRecipientName,
                           document, ApproverUserName, NotificationBodyTemplate.ActionOrNotifiedTemplate);
                        }
                }

                #region OpenWorkflow process
                // Closed is set before the transaction and the mail steps, but a throw in them
                // still replaces it with Faulting in the catch.
                result = ActivityExecutionStatus.Closed;
                
                // The transaction is recorded under the resolved recipient, not the original
                // initiator, with the unused text fields left empty.
                dalObject.AddTransaction(this.WorkflowInstanceId.ToString(), "", sInitiatorMain, Component.DAl.DocumentStatus.Notified, "", "");
                
                 #endregion

                 #region MIBERA Send Msg
                 
                 // Both conditions must hold: messaging is enabled and the first notification was
                 // sent on the Oracle path.
                 if (!ApproverUserName.Equals(string.Empty) && MiberaMailMsg.EnableSendMsg)
                 {
                     if (MiberaMailMsg.InitiatorOnCC)
                     {
                         //Get Initiator Name and Email address
                         dtblEmployee = dalObject.GetEmployeeInfo(Workflow.Utility.EmployeeUtility.CheckEmployeeIsAbsent(document.Depositor));
                         // The depositor is passed through the absence check first, so the CC may
                         // go to that depositor's substitute; a null or empty table skips the
                         // mail.
                         if (dtblEmployee != null && dtblEmployee.Rows.Count > 0)
                         { 
                             //check this initiator is not belong to "Corporate Service Representatives" group
                             string[] arrGrpIDs = dtblEmployee.Rows[0]["CSR_GRP_ID"].ToString().Split(new char[] { ',' });
                             // The group list is split on commas with no trimming. Example: "3,7"
                             // skips the mail when NotAuthorizedGroup is "7", but "3, 7" yields "
                             // 7" and does not match.
                             if (!arrGrpIDs.Contains(MiberaMailMsg.NotAuthorizedGroup))
                             {
                                 //Send MIBERA Mail 
                                 string sRecipientMail = dtblEmployee.Rows[0]["Email"] == System.DBNull.Value ? string.Empty : dtblEmployee.Rows[0]["Email"].ToString();
                                 string sRecipientName = dtblEmployee.Rows[0]["Name"].ToString();
                                 ApproverUserName = dtblEmployee.Rows[0]["UserName"].ToString();
                                 Workflow.Activities.Notification.Send(sRecipientMail, sRecipientName,
                                         document, document.Depositor, NotificationBodyTemplate.InitiatorTemplate);
                             }
                         }
                     }
                 }
                 #endregion
            }
            catch (Exception ex)
            {
                //Log Error
                ErrorLogHandler logHandler = new ErrorLogHandler();
                // The error file path is the configured log folder plus a fixed subfolder, and the
                // message names the document ID to tie the entry to it.
                logHandler.nInsertToLog(MIBERA.Workflow.Configuration.WebsiteConfig.ErrorLogPath + "Activites Log\\ErrorLog.xml",
                                        this.Name, "Document ID = " + document.ID + " " + ex.Message,
                                        ex.StackTrace,
                                        this.WorkflowInstanceId.ToString());
                logHandler.nInsertErrorToDB(ex.Message, this.Name, this.WorkflowInstanceId.ToString());
                // Faulting hands the failure to the runtime's fault handling instead of closing
                // the step normally.
                result = ActivityExecutionStatus.Faulting;
            }

            return result;
        }
        /// <summary>
        /// Get the Workflow activity
        /// </summary>
        /// <param name="activity"></param>
        /// <returns></returns>
        private CompositeActivity GetDocumentParent(CompositeActivity activity)
        {
            // Matched by full type name text; another workflow class is found as the root.
            if (activity.GetType().ToString() == "MIBERA.MyWorkflow" || activity.Parent == null)
            {
                return activity;
            }
            else
            {
                // Walks up one parent at a time; with no matching ancestor, the walk ends at the
                // root workflow.
                return GetDocumentParent(activity.Parent);
            }

        }

    }
}
