/*
 * Runs as a workflow step that assigns the current document to one configured employee, or to a
 * replacement when that employee is absent or resigned. Execute climbs to the document workflow,
 * marks the document in workflow, saves it and records the assignment, then mails the performer
 * and optionally the initiator. With auto-approve on and the performer absent, it records an
 * Absent transaction and starts auto-approval; otherwise it records Notified and, if a delay is
 * set, adds a delay queue entry. Designer-visible dependency properties hold the employee, the
 * edit permission and the delay parts.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Compiler;
using System.Workflow.ComponentModel.Design;
using System.Workflow.ComponentModel.Serialization;


using System.Workflow.Activities;
using MIBERA.Workflow.DocumentBase;
using MIBERA.Workflow.WorkflowDocument;
using MIBERA.Workflow.Configuration;
using System.Data;
using System.Reflection;
using Component.BLL;
using System.Text;
using System.Linq;
using MIBERA.Workflow.Activities.Workflow.Utility;
namespace MIBERA.Workflow.Activities
{
    [ToolboxBitmap(typeof(AutoAssignActivity), "ToolboxResources.AutoAssignActivity.bmp")]
    [ActivityValidator(typeof(AutoAssignActivityValidator))]
    [Designer(typeof(AutoAssignActivityDesigner), typeof(IDesigner))]
    [ToolboxItem(typeof(ActivityToolboxItem))]
    public class AutoAssignActivity : Activity
    {
        #region Member Variables
        /// <summary>
        /// Each Register call binds a property name to a type so the getters and setters below can
        /// store values through GetValue and SetValue.
        /// </summary>
        public static DependencyProperty AllowEditOnFormProperty = DependencyProperty.Register("AllowEditOnForm", typeof(bool), typeof(AutoAssignActivity));
        public static DependencyProperty MinutesProperty = DependencyProperty.Register("Minutes", typeof(int), typeof(AutoAssignActivity));
        public static DependencyProperty HoursProperty = DependencyProperty.Register("Hours", typeof(int), typeof(AutoAssignActivity));
        public static DependencyProperty DaysProperty = DependencyProperty.Register("Days", typeof(int), typeof(AutoAssignActivity));
        public static readonly DependencyProperty ManagerUserNameProperty = DependencyProperty.Register("ManagerUserName", typeof(string), typeof(AutoAssignActivity));
        public static readonly DependencyProperty ManagerEmailProperty = DependencyProperty.Register("ManagerEmail", typeof(string), typeof(AutoAssignActivity));
        /// <summary>
        /// The Required validation option marks the employee name as mandatory in the designer;
        /// Execute still checks it at run time.
        /// </summary>
        public static readonly DependencyProperty EmployeeUserNameProperty = DependencyProperty.Register("EmployeeUserName", typeof(string), typeof(AutoAssignActivity), new PropertyMetadata("", DependencyPropertyOptions.Metadata, new Attribute[] { new ValidationOptionAttribute(ValidationOption.Required) }));


        #endregion

        public AutoAssignActivity()
        {
            InitializeComponent();
        }

        [System.Diagnostics.DebuggerNonUserCode]
        private void InitializeComponent()
        {
            this.Name = "AutoAssignActivity";
        }

        [Description("The Selected Employee's UserName.")]
        [Category("AutoAssign")]
        public string ManagerUserName
        {
            get
            {
                return ((string)(base.GetValue(ManagerUserNameProperty)));
            }

            set
            {
                base.SetValue(ManagerUserNameProperty, value);
            }

        }

        [Category("AutoAssign")]
        [Description("Select Employee UserName")]
        public string EmployeeUserName
        {
            get
            {
                return ((string)(base.GetValue(EmployeeUserNameProperty)));
            }

            set
            {
                base.SetValue(EmployeeUserNameProperty, value);
            }

        }

        [Description("Allow User to make changes on the form fields values")]
        [DefaultValue(false)]
        [Category("Manager")]
        public bool AllowEditOnForm
        {
            get
            {
                return ((bool)(base.GetValue(AllowEditOnFormProperty)));
            }

            set
            {
                base.SetValue(AllowEditOnFormProperty, value);
            }

        }

        [DefaultValue(0)]
        [Description("Set the  minutes ")]
        [Category("Delay Time")]
        public int Minutes
        {
            get
            {
                return ((int)(base.GetValue(MinutesProperty)));
            }

            set
            {
                // Negative input is stored as its absolute value, so setting -5 keeps 5; Hours and
                // Days do the same.
                base.SetValue(MinutesProperty, value < 0 ? (value * -1) : value);
            }

        }

        [Description("Set the  Hours ")]
        [DefaultValue(0)]
        [Category("Delay Time")]
        public int Hours
        {
            get
            {
                return ((int)(base.GetValue(HoursProperty)));
            }

            set
            {
                base.SetValue(HoursProperty, value < 0 ? (value * -1) : value);
            }
        }

        [DefaultValue(0)]
        [Category("Delay Time")]
        [Description("Set the  Days ")]
        public int Days
        {
            get
            {
                return ((int)(base.GetValue(DaysProperty)));
            }

            set
            {
                base.SetValue(DaysProperty, value < 0 ? (value * -1) : value);
            }
        }
        /// <summary>
        /// Returns the configured delay in minutes, used by Execute to decide whether to add a
        /// delay queue entry.
        /// </summary>
        private double GetDelay()
        {
            try
            {
                // Example: Days 1, Hours 2, Minutes 30 give 1440 + 120 + 30 = 1590 minutes.
                TimeSpan diff = new TimeSpan(this.Days, this.Hours, this.Minutes, 0);

                // A delay of exactly zero falls back to the configured default, but only when that
                // default is non-zero; otherwise zero is returned and no delay is queued.
                if (diff.TotalMinutes == 0)
                {
                    if (DesignerConfig.DefaultDelayTimeMin != 0)
                    {
                        return DesignerConfig.DefaultDelayTimeMin; ;
                    }
                }

                return diff.TotalMinutes;

            }
            catch (Exception e)
            {
                // Any exception while building the span, such as values too large for a TimeSpan,
                // is treated as no delay.
                return 0;
            }
        }
        /// <summary>
        /// Returns Faulting when no employee is configured or when any later step throws, and
        /// Closed when every step completes.
        /// </summary>
        protected override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {

            ActivityExecutionStatus retVal = ActivityExecutionStatus.Executing;
            // This check runs before the document is touched, so a missing employee leaves the
            // document and transactions unchanged.
            if (string.IsNullOrEmpty(EmployeeUserName))
            {
                ErrorLogHandler objError = new ErrorLogHandler();


                objError.nInsertToLog(WebsiteConfig.ErrorLogPath + "Activites Log\\ErrorLog.xml",
                Name,
                "There is no assgin employee.",
                "AutoAssign Activity Execution",
                WorkflowInstanceId.ToString());

                retVal = ActivityExecutionStatus.Faulting;
                objError.nInsertErrorToDB("There is no assgin employee", Name, WorkflowInstanceId.ToString());
                return retVal;
            }
            // Starts from the parent because the search for the document workflow begins one level
            // up from this activity.
            CompositeActivity currentworkflow = GetDocumentParent(base.Parent);
            WorkflowParameters.LoadWorkflowParameters(currentworkflow);
            Component.DAl.DAL objDataAccess = new Component.DAl.DAL();
            // The document is read by reflection from a public property named Document on the
            // workflow found above.
            PropertyInfo documentProperty = currentworkflow.GetType().GetProperty("Document");

            IDocument docCurrentDocument = documentProperty.GetValue(currentworkflow, null) as IDocument;

            WorkflowParameters.LoadWorkflowParameters(currentworkflow);

            // The document records this activity's trimmed qualified name as its current step
            // before it is saved below.
            docCurrentDocument.ActivityName = this.QualifiedName.Trim();

            docCurrentDocument.Status = MIBERA.Workflow.DocumentBase.Status.InWorkflow;

            string PerformerUserName = this.EmployeeUserName;

            string sReplacementUserName = string.Empty;
            bool bIsAvailable = false;
            // Absence is checked at the current time; if the replacement is empty or also absent,
            // the original employee stays the performer.
            bool bIsAbsent = objDataAccess.bIsEmployeeAbsent(DateTime.Now, this.EmployeeUserName);
            if (bIsAbsent)
            {
                sReplacementUserName = objDataAccess.sGetReplacementEmp(this.EmployeeUserName, System.DateTime.Now);
                if (objDataAccess.bIsEmployeeAbsent(System.DateTime.Now, sReplacementUserName) == false && string.IsNullOrEmpty(sReplacementUserName) == false)
                {
                    PerformerUserName = sReplacementUserName;
                }
                else
                {
                    PerformerUserName = this.EmployeeUserName;
                }
            }

            try
            {
                // The resignation check runs only under HR integration and looks at the configured
                // employee, not the replacement chosen above; a resigned employee's replacement
                // overrides any absence replacement.
                if (string.IsNullOrEmpty(this.EmployeeUserName) == false && Configuration.WebsiteConfig.HRIntegrated == true)
                {

                    bool isResigned = false;
                    if (MIBERA.Workflow.Configuration.WebsiteConfig.HRIntegrated == true)
                    {
                        isResigned = objDataAccess.bIsEmployeeResigned(this.EmployeeUserName);
                        if (isResigned)
                        {
                            ErrorLogHandler objError = new ErrorLogHandler();
                            objError.nInsertErrorToDB(" Employee : " + EmployeeUserName + " is Resigned ", Name, WorkflowInstanceId.ToString());
                            PerformerUserName = objDataAccess.GetResignedReplacement(EmployeeUserName, docCurrentDocument.ID);
                        }

                    }
                }
                // Its first row supplies the mail recipient below: the performer.
                DataTable empTable = objDataAccess.GetEmployeeInfo(PerformerUserName);
                retVal = ActivityExecutionStatus.Executing;



                // The document record is saved first, then the workflow assignment row naming the
                // performer, marked unread and carrying the edit permission.
                OracleDocumentDataAccess.UpdateDocumentRecord(docCurrentDocument);

                OracleDocumentDataAccess.InsertDocumentWorkflow(docCurrentDocument, this.WorkflowInstanceId, PerformerUserName,
                    this.QualifiedName.Trim(), (int)ReadStatus.UnRead, this.AllowEditOnForm);

                // Mail is sent only when messaging is enabled and the performer has an employee
                // row.
                if (Configuration.MiberaMailMsg.EnableSendMsg && empTable.Rows.Count > 0)
                {
                    // A performer with no employee row gets no mail. A null Email becomes an empty
                    // address.
                    string sEmail = empTable.Rows[0]["Email"] == DBNull.Value ? string.Empty : empTable.Rows[0]["Email"].ToString();
                    string sName = empTable.Rows[0]["Name"].ToString();
                    string sUserName = empTable.Rows[0]["UserName"].ToString();

                    MIBERA.Workflow.Activities.Workflow.Activities.Notification.Send(sEmail, sName, docCurrentDocument,
                        sUserName, NotificationBodyTemplate.ActionOrNotifiedTemplate);
                }

                // The performer is checked again here; an absent employee with no usable
                // replacement sends the document into auto-approval.
                if (Configuration.WebsiteConfig.ActivateAutoApprove && objDataAccess.bIsEmployeeAbsent(System.DateTime.Now, PerformerUserName))
                {

                    objDataAccess.AddTransaction(this.WorkflowInstanceId.ToString(), "", PerformerUserName, Component.DAl.DocumentStatus.Absent, "", "");
                    bool bIsListen = false, bIsAssign = false;
                    OracleDocumentDataAccess.GetUserAction(out bIsListen, out bIsAssign, WorkflowInstanceId.ToString(), QualifiedName.Trim());
                    // The four values are packed in the order RunAutoApproval unpacks them:
                    // instance ID, qualified name, performer and document ID.
                    object objWorkflowInfo = new object[] { this.WorkflowInstanceId, this.QualifiedName, PerformerUserName, docCurrentDocument.ID };

                    RunAutoApproval(objWorkflowInfo);


                }
                else
                {
                    // The non-absent path records the performer as notified.
                    objDataAccess.AddTransaction(this.WorkflowInstanceId.ToString(), "", PerformerUserName, Component.DAl.DocumentStatus.Notified, "", "");
                }

                if (Configuration.MiberaMailMsg.EnableSendMsg)
                {
                    if (Configuration.MiberaMailMsg.InitiatorOnCC)
                    {

                        // The initiator is looked up through EmployeeUtility.CheckEmployeeIsAbsent
                        // with the depositor and document ID, and that result's employee row is
                        // used.
                        empTable = objDataAccess.GetEmployeeInfo(EmployeeUtility.CheckEmployeeIsAbsent(docCurrentDocument.Depositor, docCurrentDocument.ID));

                        if (empTable != null && empTable.Rows.Count > 0)
                        {
                            // CSR_GRP_ID holds comma-separated group IDs; an initiator in the
                            // configured not-authorized group gets no copy, e.g. "3,7" with group
                            // "7" sends nothing.
                            string[] arrGroups = empTable.Rows[0]["CSR_GRP_ID"].ToString().Split(',');
                            if (!arrGroups.Contains(Configuration.MiberaMailMsg.NotAuthorizedGroup))
                            {
                                string sEmail = empTable.Rows[0]["Email"] == DBNull.Value ? string.Empty : empTable.Rows[0]["Email"].ToString();
                                string sName = empTable.Rows[0]["Name"].ToString();
                                string sUserName = empTable.Rows[0]["UserName"].ToString();

                                MIBERA.Workflow.Activities.Workflow.Activities.Notification.Send(sEmail, sName, docCurrentDocument,
                                    docCurrentDocument.Depositor, NotificationBodyTemplate.InitiatorTemplate);

                            }
                        }
                    }

                }
                // A zero delay, after the default fallback, skips the delay queue entirely.
                double minutesDelay = GetDelay();
                if (minutesDelay != 0)
                {
                    // Repeats the auto-approve condition so a document already sent to
                    // auto-approval is not also queued for delay.
                    if (!(Configuration.WebsiteConfig.ActivateAutoApprove && objDataAccess.bIsEmployeeAbsent(System.DateTime.Now, PerformerUserName)))
                    {
                        bool bIsListen = false, bIsAssign = false;
                        OracleDocumentDataAccess.GetUserAction(out bIsListen, out bIsAssign, WorkflowInstanceId.ToString(), QualifiedName.Trim());

                        objDataAccess.InsertDelayQueue(WorkflowInstanceId.ToString(), QualifiedName,
                            minutesDelay, PerformerUserName, docCurrentDocument.ID);
                    }
                        

                }
                // Reached only when every step above completes; any exception jumps to the catch
                // and leaves Faulting.
                retVal = ActivityExecutionStatus.Closed;


            }
            catch (Exception err)
            {
                ErrorLogHandler objError = new ErrorLogHandler();
                // The log entry includes the document ID so the failing document can be traced
                // from the message.
                retVal = ActivityExecutionStatus.Faulting;
                objError.nInsertToLog(WebsiteConfig.ErrorLogPath + "Activites Log\\ErrorLog.xml",
                    Name, "Document ID = " + docCurrentDocument.ID + " " + err.Message, err.StackTrace,
                    WorkflowInstanceId.ToString());

                objError.nInsertErrorToDB(err.Message, Name, WorkflowInstanceId.ToString());
            }
            return retVal;
        }

        /// <summary>
        /// Takes a single object so callers pass the four workflow values packed into one object
        /// array.
        /// </summary>
        public static void RunAutoApproval(object value)
        {
            object[] objWorkflowInfo = (object[])value;
            // The target page path is the configured dummy page with Process.aspx replaced by
            // Process2.aspx.
            NotificationQueue.autoApproval(MiberaMailMsg.DummyPageVPath.Replace("Process.aspx", "Process2.aspx"),
                objWorkflowInfo[0].ToString(), objWorkflowInfo[1].ToString(), objWorkflowInfo[2].ToString(), objWorkflowInfo[3].ToString());

        }
        /// <summary>
        /// Finds the workflow whose runtime type name is exactly MIBERA.MyWorkflow, or else the
        /// root workflow.
        /// </summary>
        private CompositeActivity GetDocumentParent(CompositeActivity activity)
        {
            // Matches on the exact runtime type name string; with no match the climb stops at the
            // topmost activity with no parent.
            if (activity.GetType().ToString() == "MIBERA.MyWorkflow" || activity.Parent == null)
            {
                return activity;
            }
            else
            {
                return GetDocumentParent(activity.Parent);
            }
        }

        /// <summary>
        /// Offers positions as designer drop-down values built from the position collection.
        /// </summary>
        public class PositionTypeConverter : TypeConverter
        {
            public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
            {
                Component.BLL_COLLECTION.POSITION_COLLECTION positions = new Component.BLL_COLLECTION.POSITION_COLLECTION();
                positions.POSITION();
                List<string> values = new List<string>();
                StringBuilder sbPosition = null;
                foreach (Component.BLL.Position_Bll position in positions)
                {
                    sbPosition = new StringBuilder();
                    // Each entry reads ID-name, e.g. ID 3 and position Clerk give "3-Clerk".
                    sbPosition.Append(position.ID).Append("-").Append(position.POSITION);
                    values.Add(sbPosition.ToString());
                }
                // The leading empty entry lets the designer clear the selection.
                values.Insert(0, "");
                return new StandardValuesCollection(values);
            }

            /// <summary>
            /// Returning false lets the user type a value that is not in the list.
            /// </summary>
            public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
            {
                return false;
            }

            public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
            {
                return true;
            }
        }
    }
}
