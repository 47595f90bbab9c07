/*
 * Assigns a workflow document to one employee, then records, notifies and schedules follow-up for
 * that assignment. At design time EmployeeNameConverter loads all employees into three static
 * parallel lists, and the EmployeeName setter uses them to fill UserName, UserEmail and the shared
 * User.CurrentUser. At run time Execute finds the enclosing document workflow and picks the
 * assignee, using a replacement when the employee is absent or resigned. It then writes the
 * document and its workflow row, sends notifications, logs a transaction, may start auto-approval
 * and queues a delay. It returns Closed on success and Faulting when any of that throws.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Drawing;
using System.Reflection;
using MIBERA.Workflow.WorkflowDocument;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Compiler;
using System.Workflow.ComponentModel.Design;
using System.Workflow.ComponentModel.Serialization;
using System.Workflow.Runtime;
using MIBERA.Workflow.Configuration;
using System.Linq;
using MIBERA.Workflow.DocumentBase;
using MIBERA.Workflow.Activities.Workflow.Utility;
namespace MIBERA.Workflow.Activities
{
    [Designer(typeof(EmployeeActivityDesigner), typeof(IDesigner))]
    [ToolboxItem(typeof(System.Workflow.ComponentModel.Design.ActivityToolboxItem))]
    [ActivityValidator(typeof(EmployeeActivityValidator))]
    [ToolboxBitmap(typeof(EmployeeActivity), "ToolboxResources.EmployeeActivity.bmp")]
    public class EmployeeActivity : Activity

    {
        /// <summary>
        /// These lists are static and shared by every instance. Entry i of lUserNames, lEmpNames
        /// and lEmpEmails describes the same employee, because the converter adds to all three in
        /// one loop. They stay empty until the converter has run in this process.
        /// </summary>
        public static List<string> lUserNames = new List<string>();
        public static List<string> lEmpNames = new List<string>();
        public static List<string> lEmpEmails = new List<string>();
        public static readonly DependencyProperty EmployeeNameProperty =DependencyProperty.Register("EmployeeName", typeof(string), typeof(EmployeeActivity));
        /// <summary>
        /// Marked required through ValidationOption.Required, as is UserEmail; EmployeeName only
        /// feeds these two.
        /// </summary>
        public static DependencyProperty UserNameProperty = DependencyProperty.Register("UserName", typeof(string),
            typeof(EmployeeActivity), new PropertyMetadata(String.Empty, new System.Attribute[] {
				new ValidationOptionAttribute(ValidationOption.Required)}));

        public static DependencyProperty UserEmailProperty = DependencyProperty.Register("UserEmail", typeof(string),
        typeof(EmployeeActivity), new PropertyMetadata(String.Empty, new System.Attribute[] {
				new ValidationOptionAttribute(ValidationOption.Required)}));
        public static DependencyProperty AllowEditOnFormProperty = DependencyProperty.Register("AllowEditOnForm", typeof(bool),
        typeof(EmployeeActivity));

        /// <summary>
        /// Minutes, Hours and Days together make up the delay that GetDelay turns into total
        /// minutes.
        /// </summary>
        public static DependencyProperty MinutesProperty = System.Workflow.ComponentModel.DependencyProperty.Register("Minutes", typeof(System.Int32), typeof(EmployeeActivity));
        public static DependencyProperty HoursProperty = DependencyProperty.Register("Hours", typeof(int), typeof(EmployeeActivity));
        public static DependencyProperty DaysProperty = DependencyProperty.Register("Days", typeof(int), typeof(EmployeeActivity));


        public EmployeeActivity()
        {
            InitializeComponent();
        }

     
        #region DependencyProperties
        [CategoryAttribute("Employee")]
        [Description("User That will Approve, document")]
        public string UserName
        {
            get { return ((string)(this.GetValue(UserNameProperty))); }

            set
            {
                this.SetValue(UserNameProperty, value);

            }
          
           
                
            
        }
        [CategoryAttribute("Employee")]
        [Description("User Email, document")]
        public string UserEmail
        {
            get { return ((string)(this.GetValue(UserEmailProperty))); }

            set
            {
                this.SetValue(UserEmailProperty, value); 
                
            }
        }

        [CategoryAttribute("Employee")]
        [DescriptionAttribute("Select Employee Name")]
        [TypeConverter(typeof(EmployeeNameConverter))]
        public string EmployeeName
        {
            get { return ((string)(this.GetValue(EmployeeNameProperty))); }
            set 

            {
                this.SetValue(EmployeeNameProperty, value);
                // Only maps the name when the converter has filled the lists and holds it;
                // otherwise, as for a typed name that no employee has, UserName and UserEmail
                // keep their earlier values.
                if (lUserNames != null && lUserNames.Count > 0 && lEmpNames != null && lEmpNames.Count > 0 && lEmpNames.Contains(value))
            {
                // IndexOf returns the first match, so when two employees share a name, the first
                // one's user name and email are taken.
                UserName = lUserNames[lEmpNames.IndexOf(value)];
                // Cleared first so that a stale email is not kept when the email list is empty.
                UserEmail = string.Empty;

                if (lEmpEmails != null && lEmpEmails.Count > 0)
                {
                    UserEmail = lEmpEmails[lEmpNames.IndexOf(value)];
                }

                // Also written into the process-wide current user object.
                User.CurrentUser.UserName = UserName;
                User.CurrentUser.Email = UserEmail;
            }  
            
            }
        }
        [CategoryAttribute("Employee")]
        [DescriptionAttribute("Allow User to make changes on the form fields values")]
        [DefaultValueAttribute(false)]
        public bool AllowEditOnForm
        {
            get { return ((bool)(this.GetValue(AllowEditOnFormProperty))); }
            set { this.SetValue(AllowEditOnFormProperty, value); }
        }

        [CategoryAttribute("Delay Time")]
        [DescriptionAttribute("Set the  minutes ")]
        [DefaultValueAttribute(0)]
        public int Minutes
        {
            
            get { return ((int)(this.GetValue(MinutesProperty))); }
            set 
            { 
                // Negative input is stored as its absolute value, so setting -15 keeps 15. The
                // same holds for Hours and Days.
                this.SetValue(MinutesProperty, (value < 0 ? value *-1 : value)); 
            }
        }
        
        [DescriptionAttribute("Set the  Hours ")]
        [DefaultValueAttribute(0)]
        [CategoryAttribute("Delay Time")]
        public int Hours
        {
            get { return ((int)(this.GetValue(HoursProperty))); }
            set { this.SetValue(HoursProperty, (value < 0 ? value * -1 : value)); }
        }
        [CategoryAttribute("Delay Time")]
         
        [DefaultValueAttribute(0)]
        [DescriptionAttribute("Set the  Days ")]
        public int Days
        {
            get { return ((int)(this.GetValue(DaysProperty))); }
            set 
            { 
                this.SetValue(DaysProperty, (value < 0 ? value *-1 : value)); 
            }
        }

        #endregion
        /// <summary>
        /// Converts the delay parts to minutes: Days 1, Hours 2, Minutes 30 gives 1440 + 120 + 30 =
        /// 1590. A zero delay is replaced by DesignerConfig.DefaultDelayTimeMin when that is
        /// non-zero. If building the TimeSpan throws, 0 is returned, which Execute treats as no
        /// delay.
        /// </summary>
        private double GetDelay()
        {
            try
            {

                TimeSpan delay = new TimeSpan(Days, Hours, Minutes, 0);

                if (delay.TotalMinutes == 0)
                {
                    if (DesignerConfig.DefaultDelayTimeMin != 0)
                    {

                        return DesignerConfig.DefaultDelayTimeMin;
                    }
                }
                return delay.TotalMinutes;
            }
            catch (Exception timeEx)
            {
                return 0;
            }
        }

        /// <summary>
        /// Order matters here. The assignee is settled before the document workflow row is written,
        /// and the notification, transaction and delay entry all use that same assignee.
        /// </summary>
        protected override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
    
            // Starts from the parent; the result is where the workflow parameters and the Document
            // property are read from.
            CompositeActivity documentWorkflow = GetDocumentParent(this.Parent);

            WorkflowParameters.LoadWorkflowParameters(documentWorkflow);

            // The ancestor must expose a Document property holding an IDocument. These steps run
            // before the try, so a failure here escapes Execute instead of being logged as
            // Faulting.
            PropertyInfo docMember = documentWorkflow.GetType().GetProperty("Document");
            
            
            IDocument document = docMember.GetValue(documentWorkflow, null) as IDocument ;
            document.ActivityName = this.QualifiedName.Trim();
            ActivityExecutionStatus aExecutionStatus = ActivityExecutionStatus.Executing;
            document.Status = DocumentBase.Status.InWorkflow;
            Component.DAl.DAL dal = new Component.DAl.DAL();

            string AssignedTo = UserName;
            string NominatedTo = string.Empty;

            // Absence is checked for the current moment. The nominated replacement is used only
            // when one exists and is not absent too; otherwise the original user keeps the task.
            bool bAbsentHR = dal.bIsEmployeeAbsent(DateTime.Now, UserName);

            if (bAbsentHR)
            {
                NominatedTo = dal.sGetReplacementEmp(UserName, DateTime.Now);

                if( !dal.bIsEmployeeAbsent(DateTime.Now, NominatedTo)  && !string.IsNullOrEmpty(NominatedTo) ){

                    AssignedTo = NominatedTo;
                }
                else{

                    AssignedTo = UserName;
                }
            }



            try
            {
                // Checked only when HR integration is on, and applied after the absence step, so a
                // resigned user's replacement overrides any absence nominee.
                bool bResigned = (WebsiteConfig.HRIntegrated)? dal.bIsEmployeeResigned( this.UserName ) : false;

                if (bResigned)
                {
                    ErrorLogHandler errHandler = new ErrorLogHandler();
                    errHandler.nInsertErrorToDB(" Employee : " + this.EmployeeName + " is Resigned ", this.Name, this.WorkflowInstanceId.ToString());
                    AssignedTo = dal.GetResignedReplacement(this.UserName, document.ID);
                }

               
                // The SQL Server path only stores the document and its workflow row. The read
                // status, the edit flag and the assignment email belong to the Oracle path.
                if (DatabaseConfig.DataBaseType == DatabaseConfig.ProviderType.SQLServer)
                {
                    SqlDocumentDataAccess.UpdateDocumentRecord(document);
                    SqlDocumentDataAccess.InsertDocumentWorkflow(document, this.WorkflowInstanceId, AssignedTo);
                }
                else
                {
                    OracleDocumentDataAccess.UpdateDocumentRecord(document);
                    OracleDocumentDataAccess.InsertDocumentWorkflow(document, this.WorkflowInstanceId, AssignedTo, this.QualifiedName.Trim(), (int)ReadStatus.UnRead, this.AllowEditOnForm);
                  
                    if (MiberaMailMsg.EnableSendMsg == true)
                    {

                        DataTable dEmp = dal.GetEmployeeInfo(AssignedTo);



                        // Reads only the first row, so an assignee with no employee row makes this
                        // throw and the activity ends Faulting. A null email becomes an empty
                        // string.
                        string sEmail = dEmp.Rows[0]["Email"] == DBNull.Value ? string.Empty : dEmp.Rows[0]["Email"].ToString();
                        string sName = dEmp.Rows[0]["Name"].ToString();
                        // Overwrites the UserName property with the assignee's user name, so from
                        // here on UserName may name a replacement rather than the employee picked
                        // in the designer.
                        this.UserName = dEmp.Rows[0]["UserName"].ToString();

                        MIBERA.Workflow.Activities.Workflow.Activities.Notification.Send(sEmail, sName, document, this.UserName, NotificationBodyTemplate.ActionOrNotifiedTemplate);


                    }
                }

                // Set before the remaining steps; if any of them throws, the catch turns it into
                // Faulting.
                aExecutionStatus = ActivityExecutionStatus.Closed;



                // With auto-approve on and the assignee absent, an Absent transaction is logged
                // and auto-approval runs with instance id, activity name, assignee and document
                // id, in that order. Otherwise a Notified transaction is logged.
                if ( WebsiteConfig.ActivateAutoApprove && dal.bIsEmployeeAbsent(DateTime.Now, AssignedTo) )
                {
                    dal.AddTransaction(WorkflowInstanceId.ToString(), "", AssignedTo, Component.DAl.DocumentStatus.Absent, "", "");
                    bool bIsListen;
                    bool bIsAssign;
                    OracleDocumentDataAccess.GetUserAction(out bIsListen, out bIsAssign, WorkflowInstanceId.ToString(), this.QualifiedName.Trim());

                   object[] oParams = new object[4]{ this.WorkflowInstanceId, this.QualifiedName, AssignedTo, document.ID };
                   RunAutoApproval( oParams );

                }

                else
                {
                

                dal.AddTransaction(WorkflowInstanceId.ToString(), "", AssignedTo, Component.DAl.DocumentStatus.Notified, "", "");
                }

                //******INITIATOR NOTIFICATION (BEGIN)
                if (!this.UserName.Equals(string.Empty))
                {
                    if (MiberaMailMsg.EnableSendMsg == true)
                    {
                        if (MiberaMailMsg.InitiatorOnCC == true)
                        {
                            // The depositor is first passed through CheckEmployeeIsAbsent, and the
                            // employee row for the result is then looked up.
                            DataTable dInitiator = dal.GetEmployeeInfo(EmployeeUtility.CheckEmployeeIsAbsent(document.Depositor));

                            if (dInitiator != null && dInitiator.Rows.Count > 0)
                            {
                                // CSR_GRP_ID holds a comma-separated group list. "3,7" splits into
                                // "3" and "7", and the initiator is skipped when any piece equals
                                // NotAuthorizedGroup exactly, with no trimming of spaces.
                                string[] sGroups = dInitiator.Rows[0]["CSR_GRP_ID"].ToString().Split(',');

                                if (!sGroups.Contains(MiberaMailMsg.NotAuthorizedGroup))
                                {
                                    string sEmail = dInitiator.Rows[0]["Email"] == DBNull.Value ? string.Empty : dInitiator.Rows[0]["Email"].ToString();
                                    string sName = dInitiator.Rows[0]["Name"].ToString();
                                    // UserName is overwritten again, now with the initiator's user
                                    // name, and keeps that value after Execute returns.
                                    this.UserName = dInitiator.Rows[0]["UserName"].ToString();

                                    MIBERA.Workflow.Activities.Workflow.Activities.Notification.Send(sEmail, sName, document, document.Depositor, NotificationBodyTemplate.InitiatorTemplate );
                                }
                            }
                        }
                    }
                }
                //******INITIATOR NOTIFICATION (END)

                

                //******ADD DELAY QUEUE (BEGIN)
                double delay = this.GetDelay();

                // A zero delay, whether from GetDelay's catch or from an all-zero setting with no
                // default, queues nothing.
                if (delay != 0)
                {

                    // Mirrors the auto-approval test: the delay entry is added only when that
                    // branch would not run, with absence queried again at this moment.
                    if (!WebsiteConfig.ActivateAutoApprove || !dal.bIsEmployeeAbsent(DateTime.Now, AssignedTo))
                    {
                    bool bIsListen;
                    bool bIsAssign;
                    OracleDocumentDataAccess.GetUserAction(out bIsListen, out bIsAssign, WorkflowInstanceId.ToString(), this.QualifiedName.Trim());

                    dal.InsertDelayQueue(WorkflowInstanceId.ToString(), this.QualifiedName, delay, AssignedTo, document.ID);
                }

                }

                //******ADD DELAY QUEUE (END)

            }
            catch (Exception exUpdateResult)
            {
                // Any failure in the try is written both to the XML error log under ErrorLogPath
                // and to the database before the activity reports Faulting.
                ErrorLogHandler errHandler = new ErrorLogHandler();
                errHandler.nInsertToLog(WebsiteConfig.ErrorLogPath + "Activites Log\\ErrorLog.xml", this.Name, "Document ID = " + document.ID + " " + exUpdateResult.Message, exUpdateResult.StackTrace, this.WorkflowInstanceId.ToString());
                errHandler.nInsertErrorToDB(exUpdateResult.Message, this.Name, this.WorkflowInstanceId.ToString());
                
                aExecutionStatus = ActivityExecutionStatus.Faulting ;
            }

            return aExecutionStatus;


        }

        private CompositeActivity GetDocumentParent(CompositeActivity activity)
        {
            // Compares by full type name; if no ancestor matches, the root workflow is returned.
            if (activity.GetType().ToString() == "MIBERA.MyWorkflow" || activity.Parent == null)
                return activity;
            else
                return GetDocumentParent(activity.Parent);
        }

        /// <summary>
        /// Every request for the list reloads all employees and rebuilds the three static lists
        /// from scratch, so they match the latest dropdown opening. The displayed list holds the
        /// same trimmed names as lEmpNames.
        /// </summary>
        public class EmployeeNameConverter : TypeConverter
        {

            public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
            {
                Component.BLL_COLLECTION.EMP_COLLECTION employees = new Component.BLL_COLLECTION.EMP_COLLECTION();
                employees.EMP_NAME();

                List<string> l = new List<string>();
                lUserNames.Clear();
                lEmpNames.Clear();
                lEmpEmails.Clear();

                foreach (Component.BLL.User o in employees)
                {
                    l.Add(o.Name.Trim());
                    lUserNames.Add(o.UserName.Trim());
                    lEmpNames.Add(o.Name.Trim());
                    lEmpEmails.Add(o.Email.Trim());
                }

                return new StandardValuesCollection(l);
            }

            /// <summary>
            /// False allows a typed name; the EmployeeName setter then maps it only if it matches a
            /// listed name.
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
        #region RunAutoApproval
        /// <summary>
        /// Expects value to be the four-item object array built in Execute: instance id, activity
        /// name, assignee and document id. Each item is sent as a string, and Process.aspx in the
        /// configured page path is replaced by Process2.aspx.
        /// </summary>
        public static void RunAutoApproval(object value)
        {
            object[] obj = (object[])value;
          Workflow.Utility.NotificationQueue.autoApproval(MiberaMailMsg.DummyPageVPath.Replace("Process.aspx","Process2.aspx"), obj[0].ToString(), obj[1].ToString(), obj[2].ToString(), obj[3].ToString());
               
        }
        #endregion RunAutoApproval
        #region InitializeComponent

        [System.Diagnostics.DebuggerNonUserCode]
        private void InitializeComponent()
        {
            this.Name = "EmployeeActivity";
        }
        #endregion

    }
}
