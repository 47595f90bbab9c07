/*
 * A workflow activity that routes a document to an approving manager. It resolves the manager from
 * the configured employee user names and optional position, then picks an approver by checking
 * absence, replacement and resignation. It then records the document's workflow state,
 * transactions, e-mail notifications and an optional delay-queue entry. Designer settings are
 * stored as dependency properties, and PositionTypeConverter feeds the Position dropdown with
 * "ID-name" strings that Execute parses back to an ID. Execute first finds the ancestor that owns
 * the document, because the document it updates is read from that ancestor. It ends Closed when a
 * manager is found and every write succeeds, and Faulting after logging otherwise.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Design;
using System.Workflow.ComponentModel.Compiler;
using System.Workflow.ComponentModel.Serialization;
using System.Workflow.Activities;
using System.Workflow.Activities.Rules;
using MIBERA.Workflow.Activities.Properties;
using System.Text;
using Component.BLL;
using MIBERA.Workflow.Activities.Workflow.Utility;
using MIBERA.Workflow.Activities.Workflow.Activities;
using Component.DAl;
using MIBERA.Workflow.WorkflowDocument;
using MIBERA.Workflow.Configuration;
using Component.BLL_COLLECTION;
using System.Data;
using MIBERA.Workflow.DocumentBase;
using Oracle.DataAccess.Client;
using System.Reflection;

namespace MIBERA.Workflow.Activities
{
    [ActivityValidator(typeof(ManagerActivityValidator))]
    [ToolboxBitmap(typeof(ManagerActivity), "ToolboxResources.ManagerActivity.bmp")]
    [Designer(typeof(ManagerActivityDesigner), typeof(IDesigner))]
    [ToolboxItem(typeof(ActivityToolboxItem))]
    public class ManagerActivity : Activity
    {
        public static DependencyProperty AllowEditOnFormProperty = DependencyProperty.Register("AllowEditOnForm", typeof(bool), typeof(ManagerActivity));
        /// <summary>
        /// Supplies the Position dropdown. Each entry is the position ID, a hyphen, then the
        /// position name, so ID 12 named Director gives "12-Director". Execute relies on the part
        /// before the first hyphen being that numeric ID.
        /// </summary>
        public class PositionTypeConverter : TypeConverter
        {
            public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
            {
                // POSITION() fills the collection in place before it is enumerated. The list is
                // rebuilt every time the property grid asks for standard values.
                POSITION_COLLECTION coll = new POSITION_COLLECTION();
                coll.POSITION();

                List<string> newlist = new List<string>();
                StringBuilder sb = null;

                foreach (Position_Bll pos in coll)
                {
                    sb = new StringBuilder();
                    sb.Append(pos.ID).Append("-").Append(pos.POSITION);
                    newlist.Add(sb.ToString());
                }

                // An empty first entry lets the designer clear the position. Execute then treats
                // the position as absent and looks up managers without a position filter.
                newlist.Insert(0, "");

                return new StandardValuesCollection(newlist);
            }

            /// <summary>
            /// Not exclusive, so a typed value outside the list is accepted. Execute uses it as an
            /// ID only when it contains a hyphen.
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

        public ManagerActivity()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// May be set at design time. When it is left empty, Execute fills it from the manager
        /// lookup through the same dependency property.
        /// </summary>
        public static readonly DependencyProperty ManagerUserNameProperty = DependencyProperty.Register("ManagerUserName", typeof(string), typeof(ManagerActivity));
        [Description("The Manager's UserName.")]
        [Category("Manager")]
        public string ManagerUserName
        {
            get { return (string)GetValue(ManagerUserNameProperty); }
            set { SetValue(ManagerUserNameProperty, value); }
        }

        /// <summary>
        /// Written by Execute from the manager's employee row. A DBNull email, or no row at all,
        /// gives an empty string.
        /// </summary>
        public static readonly DependencyProperty ManagerEmailProperty = DependencyProperty.Register("ManagerEmail", typeof(string), typeof(ManagerActivity));
        [Description("The Manager's Email Address.")]
        [Category("Manager")]
        public string ManagerEmail
        {
            get { return (string)GetValue(ManagerEmailProperty); }
            set { SetValue(ManagerEmailProperty, value); }
        }

        /// <summary>
        /// Marked required in its metadata. Execute splits it on '$', so several user names can be
        /// given, e.g. "a$b".
        /// </summary>
        public static readonly DependencyProperty EmployeeUserNameProperty = DependencyProperty.Register("EmployeeUserName", typeof(string), typeof(ManagerActivity), new PropertyMetadata("", DependencyPropertyOptions.Default, new ValidationOptionAttribute(ValidationOption.Required)));
        [Description("Select Employee UserName")]
        [Category("Employee")]
        public string EmployeeUserName
        {
            get { return (string)GetValue(EmployeeUserNameProperty); }
            set { SetValue(EmployeeUserNameProperty, value); }
        }
        
        public static readonly DependencyProperty PositionProperty = DependencyProperty.Register("Position", typeof(string), typeof(ManagerActivity), new PropertyMetadata("", DependencyPropertyOptions.Default, new ValidationOptionAttribute(ValidationOption.Required)));
        [Description("The Manager's Position.")]
        [Category("Manager")]
        [TypeConverter(typeof(PositionTypeConverter))]
        public string Position
        {
            get { return (string)GetValue(PositionProperty); }
            // Every set also copies the value into the static sSelectedPosition. That field is
            // shared by all ManagerActivity instances, so it holds the last position assigned to
            // any of them.
            set { SetValue(PositionProperty, value); sSelectedPosition = value; }
        }
        public static string sSelectedPosition;
        [Description("Allow User to make changes on the form fields values")]
        [DefaultValue(false)]
        [Category("Manager")]
        public bool AllowEditOnForm
        {
            get { return (bool)GetValue(AllowEditOnFormProperty); }
            set { SetValue(AllowEditOnFormProperty, value); }
        } 
        #region Delay Time
        public static DependencyProperty MinutesProperty = DependencyProperty.Register("Minutes", typeof(int), typeof(ManagerActivity));
        [Description("Set the  minutes ")]
        [DefaultValue(0)]
        [Category("Delay Time")]
        public int Minutes
        {
            get { return (int)GetValue(MinutesProperty); }
            // A negative input is stored as its absolute value, so -15 is kept as 15. Hours and
            // Days behave the same way.
            set { SetValue(MinutesProperty, ((value < 0) ? value * -1 : value)); }
        }

        public static DependencyProperty HoursProperty = DependencyProperty.Register("Hours", typeof(int), typeof(ManagerActivity));
        [Description("Set the  Hours ")]
        [Category("Delay Time")]
        [DefaultValue(0)]
        public int Hours
        {
            get { return (int)GetValue(HoursProperty); }
            set { SetValue(HoursProperty, ((value < 0) ? value * -1 : value)); }
        }


        public static DependencyProperty DaysProperty = DependencyProperty.Register("Days", typeof(int), typeof(ManagerActivity));
        [Description("Set the  Days ")]
        [DefaultValue(0)]
        [Category("Delay Time")]
        public int Days
        {
            get { return (int)GetValue(DaysProperty); }
            set { SetValue(DaysProperty, ((value < 0) ? value * -1 : value)); }
        }

        
        #endregion

        /// <summary>
        /// Converts Days, Hours and Minutes into total minutes, e.g. 1 day, 2 hours and 30 minutes
        /// give 1440 + 120 + 30 = 1590. When all three are zero it returns
        /// DesignerConfig.DefaultDelayTimeMin if that is non-zero, and 0 otherwise. If the TimeSpan
        /// constructor throws for an out-of-range total, the result is 0, so no delay entry is
        /// queued.
        /// </summary>
        private double GetDelay()
        {
            try
            {


                TimeSpan ts = new TimeSpan(Days, Hours, Minutes, 0);

                if (ts.TotalMinutes == 0)
                {
                    if (DesignerConfig.DefaultDelayTimeMin != 0)
                    {
                        return DesignerConfig.DefaultDelayTimeMin;
                    }
                }

                return ts.TotalMinutes;

            }
            catch (Exception)
            {

                return 0.0;
            }
            

        }

        #region Overrides
        protected override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            ErrorLogHandler err;


            String empSurname = "";
            // Resolved before anything else, because both the workflow parameters and the Document
            // object updated further down come from this ancestor.
            CompositeActivity documentParent = GetDocumentParent(this.Parent);
            WorkflowParameters.LoadWorkflowParameters(documentParent);

            if (!string.IsNullOrEmpty(EmployeeUserName))
            {
                try
                {
                    DAL dal = new DAL();
                    DataTable dt = dal.GetEmployeeInfo(EmployeeUserName);
                    // An employee with no row has no name for the log, and the manager lookup
                    // below still runs.
                    if (dt.Rows.Count > 0)
                        empSurname = dt.Rows[0]["Name"].ToString();
                    // Each '$'-separated name is tried in turn, but only while ManagerUserName is
                    // still empty. The first name that yields a manager therefore decides it, and
                    // later names are skipped.
                    foreach (string sEmp in EmployeeUserName.Split('$'))
                    {
                        DAL dalMng = new DAL();

                        if (string.IsNullOrEmpty(ManagerUserName))
                        {

                            EMP_COLLECTION emps_collection = new EMP_COLLECTION();
                            int? iPosID=null;
                            // Position is parsed only in the "ID-name" form, so "12-Director"
                            // gives ID 12. A non-numeric part before the hyphen makes
                            // Convert.ToInt32 throw, and the catch below logs that.
                            if (!string.IsNullOrEmpty(Position) && Position.Contains('-'))
                            {
                                iPosID = Convert.ToInt32(Position.Split('-')[0].Trim());
                            }
                            
                            emps_collection.EMP_MNGR(sEmp, iPosID);
                            // If the position-filtered lookup finds nobody, the same collection is
                            // queried again with no position.
                            if (emps_collection == null || emps_collection.Count == 0)
                            {
                                emps_collection.EMP_MNGR(sEmp, null);
                            }

                            List<string> lsManagers = new List<string>();

                            foreach (Component.BLL.User mng in emps_collection)
                            {
                                lsManagers.Add(mng.UserName);
                            }
                            // The first returned manager wins. With none returned, the fallback
                            // table lookup is used, and its result may still be empty, which
                            // leaves the next name to try.
                            if (lsManagers.Count != 0)
                            {
                                this.ManagerUserName = lsManagers[0];
                            }
                            else
                            {
                                ManagerUserName = dalMng.GetManagerFromTable(sEmp);
                            }
                        }
                    }
                }
                catch (Exception exc)
                {
                    // A lookup failure is logged to the XML file and the database but not
                    // rethrown. Execution goes on to the manager check below, which faults if no
                    // manager was set.
                    err = new ErrorLogHandler();
                    err.nInsertToLog(WebsiteConfig.ErrorLogPath + "Activites Log\\ErrorLog.xml", Name, "Document ID(GUID) = " + this.WorkflowInstanceId + " " + exc.Message, exc.StackTrace, this.WorkflowInstanceId.ToString());
                    err.nInsertErrorToDB(exc.Message, this.Name, this.WorkflowInstanceId.ToString());
                }
            }

            // Replaced on every path below: Closed on success, and Faulting on an exception or a
            // missing manager.
            ActivityExecutionStatus retValue = ActivityExecutionStatus.Executing;

            if (!string.IsNullOrEmpty(ManagerUserName))
            {
                DAL dal = new DAL();
                DataTable dt = dal.GetEmployeeInfo(ManagerUserName);

                if (dt.Rows.Count > 0)
                {
                    // Only the first matching row is read. A DBNull email becomes an empty string
                    // rather than the text of DBNull.
                    ManagerEmail = dt.Rows[0]["Email"] == DBNull.Value ? string.Empty : dt.Rows[0]["Email"].ToString();
                }
                else
                {
                    ManagerEmail = string.Empty;
                }

                // set document status
                PropertyInfo ownerDocumentProperty = documentParent.GetType().GetProperty("Document");
                // Reads the ancestor's public Document property by reflection. The status and
                // activity name set on it here are what UpdateDocumentRecord writes below.
                IDocument document = ownerDocumentProperty.GetValue(documentParent, null) as IDocument;
                document.Status = MIBERA.Workflow.DocumentBase.Status.InWorkflow;
                document.ActivityName = this.QualifiedName.Trim();
                string sApproverUserName;
                bool bIsManagerAbsent;
                // Absence is checked at the current time. For an absent manager, the replacement
                // is used only if one exists and is not absent itself; otherwise the absent
                // manager stays the approver.
                bIsManagerAbsent = dal.bIsEmployeeAbsent(DateTime.Now, ManagerUserName);


                if (bIsManagerAbsent)
                {
                    sApproverUserName = dal.sGetReplacementEmp(ManagerUserName, DateTime.Now);
                    if (dal.bIsEmployeeAbsent(DateTime.Now, sApproverUserName) || string.IsNullOrEmpty(sApproverUserName))
                    {
                        sApproverUserName = ManagerUserName;
                    }
                }
                else
                {
                    sApproverUserName = ManagerUserName;
                }
                try
                {
                    // Resignation is checked only when HR integration is enabled. A resigned
                    // manager's replacement overrides any absence replacement chosen above, and
                    // the resignation is logged to the database.
                    bool isResignedManager = WebsiteConfig.HRIntegrated ? dal.bIsEmployeeResigned(ManagerUserName) : false;
                    if (isResignedManager)
                    {//schedule to remind Admin about resigned manager
                        sApproverUserName = dal.GetResignedReplacement(ManagerUserName, document.ID);
                        err = new ErrorLogHandler();
                        err.nInsertErrorToDB(" Employee : " + ManagerUserName + " is Resigned ", Name, this.WorkflowInstanceId.ToString());
                    }
                    string sUsername = string.Empty;
                    // Only the Oracle branch passes QualifiedName and AllowEditOnForm, and only it
                    // sends the action e-mail and sets sUsername.
                    if (DatabaseConfig.DataBaseType == DatabaseConfig.ProviderType.SQLServer)
                    {
                        SqlDocumentDataAccess.UpdateDocumentRecord(document);
                        SqlDocumentDataAccess.InsertDocumentWorkflow(document, this.WorkflowInstanceId, sApproverUserName);
                        
                    }
                    else
                    {
                        OracleDocumentDataAccess.UpdateDocumentRecord(document);
                        OracleDocumentDataAccess.InsertDocumentWorkflow(document, this.WorkflowInstanceId, sApproverUserName, this.QualifiedName.Trim(), (int)ReadStatus.UnRead, AllowEditOnForm);
                        if (MiberaMailMsg.EnableSendMsg)
                        {
                            // The approver's own employee row supplies the recipient's address,
                            // display name and user name. If there is no row, an exception is
                            // raised here, and the catch below turns it into Faulting.
                            dt = dal.GetEmployeeInfo(sApproverUserName);
                            string sTo = dt.Rows[0]["Email"] == DBNull.Value ? string.Empty : dt.Rows[0]["Email"].ToString();
                            string sToShow = dt.Rows[0]["Name"].ToString();
                            sUsername = dt.Rows[0]["UserName"].ToString();
                            Workflow.Activities.Notification.Send(sTo, sToShow, document, sUsername, NotificationBodyTemplate.ActionOrNotifiedTemplate);
                        }
                    }
                    // Set before the transactions so that success ends Closed; any exception
                    // thrown after this point still switches the result to Faulting in the catch.
                    retValue = ActivityExecutionStatus.Closed;
                    // When auto-approve is on and the chosen approver is absent, e.g. because no
                    // usable replacement was found, an Absent transaction is recorded.
                    // RunAutoApproval then runs synchronously with the instance id, qualified
                    // name, approver and document id. Otherwise a Notified transaction is
                    // recorded.
                    if (WebsiteConfig.ActivateAutoApprove && dal.bIsEmployeeAbsent(DateTime.Now, sApproverUserName))
                    {
                        dal.AddTransaction(this.WorkflowInstanceId.ToString(), "", sApproverUserName, DocumentStatus.Absent, "", "");

                        bool bIsListen, bIsAssign;
                        OracleDocumentDataAccess.GetUserAction(out bIsListen, out bIsAssign, this.WorkflowInstanceId.ToString(), this.QualifiedName.Trim());

                        object[] o = new object[] { this.WorkflowInstanceId, this.QualifiedName, sApproverUserName, document.ID };
                        RunAutoApproval(o);
                    }
                    else
                    {
                        dal.AddTransaction(this.WorkflowInstanceId.ToString(), "", sApproverUserName, DocumentStatus.Notified, "", "");
                    }

                    // sUsername is empty on the SQL path, so the initiator copy is only sent after
                    // the Oracle path has mailed the approver.
                    if (!sUsername.Equals(string.Empty) && MiberaMailMsg.EnableSendMsg)
                    {
                        if (MiberaMailMsg.InitiatorOnCC)
                        {
                            // The initiator is the document's Depositor, passed through
                            // EmployeeUtility.CheckEmployeeIsAbsent before the employee lookup.
                            dt = dal.GetEmployeeInfo(EmployeeUtility.CheckEmployeeIsAbsent(document.Depositor));
                            if (dt != null && dt.Rows.Count > 0)
                            {
                                // ignor sending notification to Check Resigned Initiator in template                                                 

                                string[] sGroups = dt.Rows[0]["CSR_GRP_ID"].ToString().Split(',');
                                // CSR_GRP_ID is split on commas and compared by exact string
                                // match. An initiator in NotAuthorizedGroup gets no copy.
                                if (!sGroups.Contains(MiberaMailMsg.NotAuthorizedGroup))
                                {
                                    string sTo = dt.Rows[0]["Email"] == DBNull.Value ? string.Empty : dt.Rows[0]["Email"].ToString();
                                    string sToShow = dt.Rows[0]["Name"].ToString();
                                    sUsername = dt.Rows[0]["UserName"].ToString();

                                    Workflow.Activities.Notification.Send(sTo, sToShow, document, document.Depositor, NotificationBodyTemplate.InitiatorTemplate);
                                }

                            }

                        }

                    }

                    // A non-zero delay adds a delay-queue entry for the approver. The
                    // auto-approved case is excluded, since that case was already passed to
                    // RunAutoApproval above.
                    double dDelay = GetDelay();
                    if (dDelay != 0)
                    {
                        if (!WebsiteConfig.ActivateAutoApprove || !dal.bIsEmployeeAbsent(DateTime.Now, sApproverUserName))
                        {

                            bool bIsListen, bIsAssign;
                            OracleDocumentDataAccess.GetUserAction(out bIsListen, out bIsAssign, this.WorkflowInstanceId.ToString(), this.QualifiedName.Trim());
                            dal.InsertDelayQueue(this.WorkflowInstanceId.ToString(), this.QualifiedName, dDelay, sApproverUserName, document.ID);
                        }
                    }
                }
                catch (Exception exc)
                {
                    // Any failure after the approver is chosen is logged to both the XML file and
                    // the database, and the activity faults.
                    err = new ErrorLogHandler();
                    err.nInsertToLog(WebsiteConfig.ErrorLogPath + "Activites Log\\ErrorLog.xml", Name, exc.Message, exc.StackTrace, this.WorkflowInstanceId.ToString());
                    err.nInsertErrorToDB(exc.Message, this.Name, this.WorkflowInstanceId.ToString());
                    retValue = ActivityExecutionStatus.Faulting;
                }

            }
            else
            {
                // No manager was configured or found. The message names the employee and the
                // position, if any, and the activity faults.
                err = new ErrorLogHandler();
                err.nInsertToLog(WebsiteConfig.ErrorLogPath + "Activites Log\\ErrorLog.xml", Name, "There is no Manager for the employee " + empSurname + (!string.IsNullOrEmpty(Position) ? " with Position " + Position : string.Empty), "Manager Activity Execution", this.WorkflowInstanceId.ToString());
                retValue = ActivityExecutionStatus.Faulting;
                err.nInsertErrorToDB("There is no Manager for the employee " + empSurname + (!string.IsNullOrEmpty(Position) ? " with Position " + Position : string.Empty), this.Name, this.WorkflowInstanceId.ToString());
            }

            return retValue;
        }

        /// <summary>
        /// Recurses up to the activity whose runtime type name is exactly "MIBERA.MyWorkflow".
        /// With no such ancestor it returns the root workflow.
        /// </summary>
        private CompositeActivity GetDocumentParent(CompositeActivity activity)
        {
            if (activity.GetType().ToString() == "MIBERA.MyWorkflow" || activity.Parent == null)
            {
                return activity;
            }
            else
            {
                return GetDocumentParent(activity.Parent);
            }
        }
        #endregion

        /// <summary>
        /// Expects an object[] of four entries in this order: instance id, qualified name, approver
        /// user name, document id. Each entry is converted to a string. The target page path is
        /// DummyPageVPath with "Process.aspx" replaced by "Process2.aspx".
        /// </summary>
        public static void RunAutoApproval(object value)
        {
            object[] o = (object[])value;
            NotificationQueue.autoApproval(MiberaMailMsg.DummyPageVPath.Replace("Process.aspx", "Process2.aspx"),
                o[0].ToString(), o[1].ToString(), o[2].ToString(), o[3].ToString());
        }

        /// <summary>
        /// Called from the constructor, so every new instance starts with the Name
        /// "ManagerActivity" until the designer renames it.
        /// </summary>
        [DebuggerNonUserCode()]
        private void InitializeComponent()
        {
            this.Name = "ManagerActivity";
        }
    }
}
