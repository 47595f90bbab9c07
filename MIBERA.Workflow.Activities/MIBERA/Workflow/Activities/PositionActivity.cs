/*
 * Sends a workflow document to every employee holding the chosen position and, when a delay
 * applies, queues a timed follow-up. Execute finds the root workflow, loads its stored parameters
 * and marks the document InWorkflow under this activity's name. Then, for each holder, it picks
 * the recipient (swapping in a replacement for a resigned or absent employee where the HR data
 * gives one), records the workflow row and a transaction, and on the Oracle path may mail the
 * recipient and, once, the initiator. Position text has the form "ID-Name", built by
 * PositionTypeConverter and split on '-' in Execute. Setting Position also fills the static
 * sSelectedPosition, which EmployeeTypeConverter reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Compiler;
using System.Workflow.ComponentModel.Serialization;
using System.Workflow.Runtime;
using System.Workflow.Activities;
using System.Workflow.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Reflection;
using MIBERA.Workflow.Configuration;
using MIBERA.Workflow.WorkflowDocument;
using System.Web;
using System.Data;
using MIBERA.Workflow.Activities.Workflow.Activities;
using System.Data.Odbc;
using MIBERA.Workflow.Activities.Workflow.Utility;
using Component;
using Component.DAl;

namespace MIBERA.Workflow.Activities
{
    [ActivityValidator(typeof(PositionActivityValidator))]
    [Designer(typeof(PositionActivityDesigner), typeof(IDesigner))]
    [ToolboxBitmap(typeof(PositionActivity), "ToolboxResources.PositionActivity.bmp")]
    public class PositionActivity : Activity
    {
        /// <summary>
        /// These are the delay parts; their setters store negative entries as positive, so a typed
        /// -2 days is kept as 2.
        /// </summary>
        public static System.Workflow.ComponentModel.DependencyProperty AllowEditOnFormProperty = System.Workflow.ComponentModel.DependencyProperty.Register("AllowEditOnForm", typeof(bool), typeof(PositionActivity));
        public static System.Workflow.ComponentModel.DependencyProperty MinutesProperty = System.Workflow.ComponentModel.DependencyProperty.Register("Minutes", typeof(int), typeof(PositionActivity));
        public static System.Workflow.ComponentModel.DependencyProperty HoursProperty = System.Workflow.ComponentModel.DependencyProperty.Register("Hours", typeof(int), typeof(PositionActivity));
        public static System.Workflow.ComponentModel.DependencyProperty DaysProperty = System.Workflow.ComponentModel.DependencyProperty.Register("Days", typeof(int), typeof(PositionActivity));

      
        #region Activity Properties
        /// <summary>
        /// Registered with an empty default and marked Required for validation.
        /// </summary>
        public static readonly System.Workflow.ComponentModel.DependencyProperty PositionProperty = System.Workflow.ComponentModel.DependencyProperty.Register("Position", typeof(string), typeof(PositionActivity)
                           , new System.Workflow.ComponentModel.PropertyMetadata("", System.Workflow.ComponentModel.DependencyPropertyOptions.Default, new Attribute[] { new System.Workflow.ComponentModel.Compiler.ValidationOptionAttribute(System.Workflow.ComponentModel.Compiler.ValidationOption.Required) }));
        /// <summary>
        /// This field is static, so it is shared by every PositionActivity in the process and holds
        /// whichever Position was set last.
        /// </summary>
        public static string sSelectedPosition;
        [Description("Select Position")]
        [TypeConverter(typeof(PositionActivity.PositionTypeConverter))]
        [Category("Position")]
        public string Position
        {
            get
            {
                return (string)base.GetValue(PositionProperty);
            }
            set
            {
                base.SetValue(PositionProperty, value);
                // Keeps the shared selection in step for EmployeeTypeConverter's list.
                PositionActivity.sSelectedPosition = value;
            }
        }

        [DefaultValue(false)]
        [Category("Data")]
        [Browsable(true)]
        [Description("Allow User to make changes on the form fields values")]
        public bool AllowEditOnForm
        {
            get
            {
                return (bool)base.GetValue(AllowEditOnFormProperty);
            }
            set
            {
                base.SetValue(AllowEditOnFormProperty, value);
            }
        }

        [Description("Set the  minutes ")]
        [Category("Delay Time")]
        [DefaultValue(0)]
        public int Minutes
        {
            get
            {
                return (int)base.GetValue(MinutesProperty);
            }
            set
            {
                base.SetValue(MinutesProperty, value < 0 ? value * -1 : value);

            }
        }

        [Category("Delay Time")]
        [Description("Set the  Hours ")]
        [DefaultValue(0)]
        public int Hours
        {
            get
            {
                return (int)base.GetValue(HoursProperty);
            }
            set
            {
                base.SetValue(HoursProperty,value<0?value*-1:value);

            }
        }
       
        [Description("Set the  Days ")]
        [DefaultValue(0)]
        [Category("Delay Time")]
        public int Days
        {

            get
            {
                return (int)base.GetValue(DaysProperty);
            }
            set
            {
                base.SetValue(DaysProperty, value < 0 ? value * -1 : value);

            }
        }
        #endregion

        #region Activity Constructors
        public PositionActivity()
        {
            InitializeComponent();
        }
        #endregion

        #region Activity Methods


        /// <summary>
        /// Returns the total delay in minutes from Days, Hours and Minutes; for example, 1 day, 2
        /// hours and 30 minutes gives 1440 + 120 + 30 = 1590. When all three are zero, the
        /// configured default is used instead if it is non-zero. Any exception, such as a TimeSpan
        /// overflow, yields 0, which means no delay.
        /// </summary>
        private double GetDelay()
        {
            try
            {
           
                TimeSpan time = new TimeSpan(Days, Hours, Minutes, 0);
                if (time.TotalMinutes == 0)
                {
                    if (DesignerConfig.DefaultDelayTimeMin != 0)
                    {
                        return DesignerConfig.DefaultDelayTimeMin;
                    }
                }
                
                return time.TotalMinutes;

            }
            catch (Exception)
            {
                return 0;
            }
        }


        protected override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            // The parameters and Document live on the root workflow, not on this activity's direct
            // parent.
            CompositeActivity oParentActivity = GetDocumentParent(this.Parent);

            // Loads stored values onto the root's properties first. This and the other steps
            // before the try propagate exceptions instead of returning Faulting.
            WorkflowParameters.LoadWorkflowParameters(oParentActivity);
           
            Type typeActivity = oParentActivity.GetType();
            PropertyInfo propertyInfo = typeActivity.GetProperty("Document");

            MIBERA.Workflow.DocumentBase.IDocument doc =  propertyInfo.GetValue(oParentActivity,null) as MIBERA.Workflow.DocumentBase.IDocument;
            // Starts as Executing; the try below sets Closed on success or Faulting on any error.
            ActivityExecutionStatus returnStatus = System.Workflow.ComponentModel.ActivityExecutionStatus.Executing;

            // These changes are stored by UpdateDocumentRecord inside the loop; with no Position
            // set, nothing below writes them.
            doc.Status = MIBERA.Workflow.DocumentBase.Status.InWorkflow;
            doc.ActivityName = this.QualifiedName.Trim();

            try
            {
                string sEmployeeName = string.Empty;
                // The initiator's copy goes out once, not once per holder of the position.
                bool bInitiatorCopied = false;

                // One DAL instance serves every HR lookup and write in this run.
                DAL dbHR=new DAL();
                Component.BLL_COLLECTION.EMP_COLLECTION emps = new Component.BLL_COLLECTION.EMP_COLLECTION();  // get emp list from posistion activity

              #region Employee List
              
                if (!string.IsNullOrEmpty(Position))
                {
                   // Position text is "ID-Name", for example "12-Clerk". Part 0 is the position ID
                   // that gets parsed, and part 1 appears only in the error message.
                   string[] sPositionInfo= Position.Split('-');

                    emps.EMP_POS(Convert.ToInt32(sPositionInfo[0]));
                    // A position with no holders is an error, which turns the whole step into
                    // Faulting.
                    if (emps.Count == 0)
                        throw new Exception("Position has no employees linked with " + sPositionInfo[1]);
                    foreach (Component.BLL.User emp in emps)
                    {
                        // The recipient defaults to the position holder; the branches below may
                        // swap in a replacement.
                        sEmployeeName = emp.UserName.Trim();
                       bool bEmpStatus;
                        // Resignation is checked only when HR integration is on; otherwise every
                        // holder counts as active.
                        bEmpStatus = (MIBERA.Workflow.Configuration.WebsiteConfig.HRIntegrated)? dbHR.bIsEmployeeResigned(emp.UserName.Trim()):false;
                        if (bEmpStatus)
                        {
                            ErrorLogHandler logHanlder = new ErrorLogHandler();
                            logHanlder.nInsertErrorToDB(" Employee : " + emp.UserName.Trim() + " is Resigned ", this.Name, this.WorkflowInstanceId.ToString());
                            // For a resigned holder, the replacement is used as returned, with no
                            // absence check.
                            sEmployeeName = dbHR.GetResignedReplacement(emp.UserName.Trim(), doc.ID);
                        }
                        else if (dbHR.bIsEmployeeAbsent(DateTime.Now, sEmployeeName))
                        {
                            // Reached only for holders who have not resigned and are absent at the
                            // current time.
                            sEmployeeName = dbHR.sGetReplacementEmp(sEmployeeName, DateTime.Now);

                            // Falls back to the original holder when no replacement is found, or
                            // when the replacement is absent too, so the item still goes to
                            // someone.
                            if (string.IsNullOrEmpty(sEmployeeName))
                            {
                                sEmployeeName = emp.UserName.Trim();
                            }
                            else
                            {
                                if (dbHR.bIsEmployeeAbsent(DateTime.Now, sEmployeeName))
                                {
                                    sEmployeeName = emp.UserName.Trim();
                                }
                            }
                        }                  
                        string sUsername = string.Empty;
                        // On SQL Server no e-mail is sent, so sUsername stays empty and the
                        // initiator copy below is skipped as well.
                        if (Configuration.DatabaseConfig.DataBaseType == Configuration.DatabaseConfig.ProviderType.SQLServer)
                        {
                            // The SQL Server path stores the workflow row without this activity's
                            // name, the read status or the AllowEditOnForm flag.
                            MIBERA.Workflow.WorkflowDocument.SqlDocumentDataAccess.UpdateDocumentRecord(doc);
                            MIBERA.Workflow.WorkflowDocument.SqlDocumentDataAccess.InsertDocumentWorkflow(doc, WorkflowInstanceId, sEmployeeName);
                        }
                        else
                        {
                            // Updates the document record, then adds one workflow row per
                            // recipient, tagged with this activity, unread status and the edit
                            // flag.
                            MIBERA.Workflow.WorkflowDocument.OracleDocumentDataAccess.UpdateDocumentRecord(doc);
                            MIBERA.Workflow.WorkflowDocument.OracleDocumentDataAccess.InsertDocumentWorkflow(doc, WorkflowInstanceId, sEmployeeName, QualifiedName.Trim(), (int)MIBERA.Workflow.DocumentBase.ReadStatus.UnRead, AllowEditOnForm);
                            if (MiberaMailMsg.EnableSendMsg)
                            {

                                DataTable dtUserInfo = dbHR.GetEmployeeInfo(sEmployeeName);

                                // If the lookup has no row for the recipient, Rows[0] throws and
                                // the step faults; a null Email becomes an empty address.
                                string sNotificationMail = (dtUserInfo.Rows[0]["Email"] == DBNull.Value) ? string.Empty : dtUserInfo.Rows[0]["Email"].ToString();
                                string sNotificationName = dtUserInfo.Rows[0]["Name"].ToString();
                                // Filling this user name is what allows the initiator copy below.
                                sUsername = dtUserInfo.Rows[0]["UserName"].ToString();

                                Workflow.Activities.Notification.Send(sNotificationMail, sNotificationName, doc, sUsername, NotificationBodyTemplate.ActionOrNotifiedTemplate);

                            }
                        }
                        // Every recipient gets a Notified transaction, whichever database is in
                        // use.
                        dbHR.AddTransaction(WorkflowInstanceId.ToString(), "", sEmployeeName, DocumentStatus.Notified, "", "");
                        // The initiator copy needs mail enabled and a user name set by the Oracle
                        // mail step above.
                        if (!sUsername.Equals(string.Empty) && MiberaMailMsg.EnableSendMsg)
                        {
                            if (MiberaMailMsg.InitiatorOnCC && !bInitiatorCopied)
                            {
                                bInitiatorCopied = true;
                                DataTable dtInitiatorInfo = dbHR.GetEmployeeInfo(EmployeeUtility.CheckEmployeeIsAbsent(doc.Depositor));
                                if (dtInitiatorInfo != null && dtInitiatorInfo.Rows.Count > 0)
                                {
                                    // CSR_GRP_ID holds comma-separated group IDs; an initiator in
                                    // the configured NotAuthorizedGroup gets no copy.
                                    string[] sGroups = dtInitiatorInfo.Rows[0]["CSR_GRP_ID"].ToString().Split(',');
                                    if (!sGroups.Contains(MiberaMailMsg.NotAuthorizedGroup))
                                    {
                                        string sNotificationMail = (dtInitiatorInfo.Rows[0]["Email"] == DBNull.Value) ? string.Empty : dtInitiatorInfo.Rows[0]["Email"].ToString();
                                        string sNotificationName = dtInitiatorInfo.Rows[0]["Name"].ToString();
                                        sUsername = dtInitiatorInfo.Rows[0]["UserName"].ToString(); ;

                                        // Addressed to the document's depositor, using the
                                        // initiator template.
                                        Workflow.Activities.Notification.Send(sNotificationMail, sNotificationName, doc, doc.Depositor, NotificationBodyTemplate.InitiatorTemplate);
                                    }
                                }
                            }

                        }

                    }

                }
             #endregion

                // Set before the delay step, so a successful send does not depend on it; a failure
                // in the delay step still switches the status to Faulting in the catch.
                returnStatus = System.Workflow.ComponentModel.ActivityExecutionStatus.Closed;
                double delayMin = this.GetDelay();
                // Zero means no delay: nothing is queued and the step simply closes.
                if (delayMin != 0)
                {

                    bool bIsListen, bIsAssign;

                    OracleDocumentDataAccess.GetUserAction(out bIsListen, out bIsAssign, WorkflowInstanceId.ToString(), QualifiedName.Trim());

                    // Queues the follow-up with the delay in minutes, this activity's name, the
                    // Position text and the document ID.
                    dbHR.InsertDelayQueue(WorkflowInstanceId.ToString(), QualifiedName, delayMin, Position, doc.ID);

                }

            }
            catch (Exception ex)
            {
                // Logs to both the XML file and the database, then returns Faulting rather than
                // rethrowing.
                ErrorLogHandler objHanlder = new ErrorLogHandler();
                objHanlder.nInsertToLog(WebsiteConfig.ErrorLogPath + "Activites Log\\ErrorLog.xml"
                    , this.Name,  "Document ID = "+doc.ID+" "+ ex.Message, ex.StackTrace, this.WorkflowInstanceId.ToString());
                objHanlder.nInsertErrorToDB(ex.Message, this.Name, this.WorkflowInstanceId.ToString());
                returnStatus = System.Workflow.ComponentModel.ActivityExecutionStatus.Faulting;
            }


            return returnStatus;


        }
        #endregion

        #region Helper Methods

        /// <summary>
        /// Matches the root by exact runtime type name; if no ancestor matches, the recursion
        /// stops at the root workflow.
        /// </summary>
        private CompositeActivity GetDocumentParent(CompositeActivity activity)
        {
            if (activity.GetType().ToString() == "MIBERA.MyWorkflow" || activity.Parent == null)
                return activity;
            else
                return GetDocumentParent(activity.Parent);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        private void InitializeComponent()
        {
            this.Name = "PositionActivity";
        }

        #region Activity position Type Converter
        /// <summary>
        /// Lists every position in the "ID-Name" form that Execute splits. The list is
        /// non-exclusive, so other text can still be typed.
        /// </summary>
        public class PositionTypeConverter : TypeConverter
        {


            public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
            {
                Component.BLL_COLLECTION.POSITION_COLLECTION positions = new Component.BLL_COLLECTION.POSITION_COLLECTION();
                positions.POSITION();


                List<string> list = new List<string>();

                StringBuilder sb = null;

                foreach (Component.BLL.Position_Bll position in positions)
                {
                    sb = new StringBuilder();
                    // For example, ID 12 and name "Clerk" give "12-Clerk".
                    sb.Append(position.ID).Append("-").Append(position.POSITION);
                    list.Add(sb.ToString());
                }
                return new StandardValuesCollection(list);
            }
            public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
            {
                return false;
            }

            public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
            {
                return true;
            }

        }

        /// <summary>
        /// Lists the trimmed names of employees holding the last Position set anywhere in the
        /// process. The names come from the shared static field rather than from the edited
        /// instance, and with nothing selected the list is empty.
        /// </summary>
        public class EmployeeTypeConverter : TypeConverter
        {


            public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
            {
                Component.BLL_COLLECTION.EMP_COLLECTION employees = new Component.BLL_COLLECTION.EMP_COLLECTION();
                                
                List<string> list = new List<string>();

                if (!string.IsNullOrEmpty(sSelectedPosition))
                {
                    string[] position = PositionActivity.sSelectedPosition.Split('-');
                    // Parses the ID part; a selection without a numeric prefix throws here.
                    employees.EMP_POS(Convert.ToInt32(position[0]));
                    StringBuilder empName = null;

                    foreach (Component.BLL.User employee in employees)
                    {
                        empName = new StringBuilder();
                        empName.Append(employee.Name.Trim());
                        list.Add(empName.ToString());
                    }
                }

                return new StandardValuesCollection(list);
            }
            public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
            {
                return false;
            }

            public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
            {
                return true;
            }

        }
        #endregion


        #endregion
    }
}
