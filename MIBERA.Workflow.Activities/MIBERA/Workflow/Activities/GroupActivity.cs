/*
 * Defines a workflow step that hands a document to every member of a configured group, together
 * with its validator, designer and group picker. At design time the name converter loads the
 * groups into two shared static lists, and setting GroupName looks the name up there to store the
 * matching GroupID. At run time Execute finds the enclosing workflow, reads its Document by
 * reflection, writes one workflow row per member and records one Notified transaction for the
 * group. It then mails the members and optionally the initiator, and queues a delay entry when a
 * delay is set. The step closes at once on success and faults on any error.
 */
namespace MIBERA.Workflow.Activities
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Data;
    using System.Diagnostics;
    using System.Drawing;
    using System.Drawing.Design;
    using System.Linq;
    using System.Reflection;
    using System.Workflow.ComponentModel;
    using System.Workflow.ComponentModel.Compiler;
    using System.Workflow.ComponentModel.Design;
    using System.Workflow.ComponentModel.Serialization;
    using System.Workflow.Runtime;
    using MIBERA.Workflow.DocumentBase;
    using MIBERA.Workflow.WorkflowDocument;
    using MIBERA.Workflow.Activities.Workflow.Activities;
    using MIBERA.Workflow.Configuration;
    using Component.DAl;

    /// <summary>
    /// Throws for any object that is not a GroupActivity; the attribute on GroupActivity binds this
    /// validator to that type.
    /// </summary>
    internal class GroupActivityValidator : ActivityValidator
    {
        public override ValidationErrorCollection Validate(ValidationManager manager, object obj)
        {
            if (!(obj is GroupActivity))
            {
                throw new ArgumentException("Error: UnexpectedArgumentType");
            }

            // Base validation runs first, so its errors stay in the returned collection.
            ValidationErrorCollection validationErrors = base.Validate(manager, obj);
            GroupActivity groupActivity = obj as GroupActivity;

            // The group name must be set.
            if (groupActivity.Parent != null)
            {
                // The check runs only when the activity has a parent, so an activity with no
                // parent is not reported.
                if (string.IsNullOrEmpty(groupActivity.GroupName))
                {
                    validationErrors.Add(ValidationError.GetNotSetValidationError(GroupActivity.GroupNameProperty.Name));
                }
            }

            return validationErrors;
        }
    }

    public class GroupActivityDesigner : ActivityDesignerBase
    {
        private GroupActivity parentActivity;

        protected override void Initialize(Activity activity)
        {
            base.Initialize(activity);
            parentActivity = (GroupActivity)activity;
        }

        /// <summary>
        /// An empty GroupName paints as empty text; only null is swapped for a single space.
        /// </summary>
        protected override void OnPaint(ActivityDesignerPaintEventArgs e)
        {
            string text = String.Empty;
            if (parentActivity.GroupName == null)
                text = " ";
            else
                text = parentActivity.GroupName;
            base.PaintActivity(text, Properties.Resources.GroupActivity, e.Graphics);
        }
    }

    [ToolboxBitmap(typeof(GroupActivity), "ToolboxResources.GroupActivity.bmp")]
    [ActivityValidator(typeof(GroupActivityValidator))]
    [Designer(typeof(GroupActivityDesigner), typeof(IDesigner))]
    public class GroupActivity : Activity
    {
        public GroupActivity()
        {
            InitializeComponent();
        }

        [DebuggerNonUserCode]
        private void InitializeComponent()
        {
            this.Name = "Group";
        }


        /// <summary>
        /// Hidden from the grid and set through the GroupName setter, which maps the picked name to
        /// its ID.
        /// </summary>
        [Browsable(false)]
        public int GroupID
        {
            get
            {
                return ((int)(base.GetValue(GroupActivity.GroupIDProperty)));
            }
            set
            {
                base.SetValue(GroupActivity.GroupIDProperty, value);
            }
        }

        /// <summary>
        /// Defaults to an empty string and is marked required for validation.
        /// </summary>
        public static readonly DependencyProperty GroupNameProperty =
            DependencyProperty.Register("GroupName", typeof(string), typeof(GroupActivity),
            new PropertyMetadata("", DependencyPropertyOptions.Default, new ValidationOptionAttribute(ValidationOption.Required)));

        public static readonly DependencyProperty GroupIDProperty = DependencyProperty.Register("GroupID", typeof(int), typeof(GroupActivity));

        [Category("Group")]
        [TypeConverter(typeof(GroupNameConverter))]
        [Description("Select Group")]

        public string GroupName
        {
            get
            {
                return ((string)(base.GetValue(GroupActivity.GroupNameProperty)));
            }
            set
            {
                // The name is always stored. The ID lookup runs only when the converter has
                // already filled both caches in this process; otherwise GroupID keeps its current
                // value.
                base.SetValue(GroupActivity.GroupNameProperty, value);
                // Get group id
                if (CoreGroupsIDs.Count > 0 && CoreGroups.Count > 0)
                {
                    // The two lists are filled in step, so the same index in both belongs to the
                    // same group. A typed name that is no group clears the ID chosen before.
                    int index = CoreGroups.IndexOf(value);
                    // For example, with CoreGroups ["Finance","Legal"] and CoreGroupsIDs [12,40],
                    // "Legal" gives index 1 and so GroupID 40, while "Sales" gives -1 and so
                    // GroupID 0. The lookup is case-sensitive and compares against trimmed names.
                    if (index >= 0)
                    {
                        base.SetValue(GroupActivity.GroupIDProperty, CoreGroupsIDs[index]);
                    }
                    else
                    {
                        base.SetValue(GroupActivity.GroupIDProperty, 0);
                    }
                }
            }
        }

        public static DependencyProperty MinutesProperty = DependencyProperty.Register("Minutes", typeof(int), typeof(GroupActivity));
        [DefaultValue(0)]
        [Description("Set the  minutes ")]
        [Category("Delay Time")]
        public int Minutes
        {
            get
            {

                return ((int)(base.GetValue(GroupActivity.MinutesProperty)));
            }
            set
            {
                // Negative input is stored as its absolute value, e.g. -15 becomes 15. Hours and
                // Days do the same.
                base.SetValue(GroupActivity.MinutesProperty, (value < 0) ? value * -1 : value);
            }
        }

        public static DependencyProperty HoursProperty = DependencyProperty.Register("Hours", typeof(int), typeof(GroupActivity));
        [DefaultValue(0)]
        [Category("Delay Time")]
        [Description("Set the  Hours ")]
        public int Hours
        {
            get
            {
                return ((int)(base.GetValue(GroupActivity.HoursProperty)));

            }
            set
            {
                base.SetValue(GroupActivity.HoursProperty, (value < 0) ? value * -1 : value);
            }
        }

        public static DependencyProperty DaysProperty = DependencyProperty.Register("Days", typeof(int), typeof(GroupActivity));
        [Description("Set the  Days ")]
        [Category("Delay Time")]
        [DefaultValue(0)]
        public int Days
        {
            get
            {
                return ((int)(base.GetValue(GroupActivity.DaysProperty)));

            }
            set
            {
                base.SetValue(GroupActivity.DaysProperty, (value < 0) ? value * -1 : value);
            }
        }
        /// <summary>
        /// Sums the three parts in minutes, e.g. 1 day, 2 hours and 30 minutes gives 1440+120+30 =
        /// 1590. A zero total falls back to DesignerConfig.DefaultDelayTimeMin when that is
        /// non-zero. A total too large for TimeSpan throws and yields 0, which queues no delay.
        /// </summary>
        private double GetDelay()
        {
            try
            {
                TimeSpan ts = new TimeSpan(Days, Hours, Minutes, 0);
                if (ts.TotalMinutes == 0)
                {
                    if (DesignerConfig.DefaultDelayTimeMin != 0)
                        return DesignerConfig.DefaultDelayTimeMin;
                }

                return ts.TotalMinutes;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        public static DependencyProperty AllowEditOnFormProperty = DependencyProperty.Register("AllowEditOnForm", typeof(bool), typeof(GroupActivity));

        [Description("Allow User to make changes on the form fields values")]
        [Category("Data")]
        [DefaultValue(false)]
        [Browsable(true)]
        public bool AllowEditOnForm
        {
            get { return (bool)base.GetValue(GroupActivity.AllowEditOnFormProperty); }
            set { base.SetValue(GroupActivity.AllowEditOnFormProperty, value); }
        }


        /// <summary>
        /// Shared by all instances and filled only by GroupNameConverter. Index i in CoreGroups
        /// names the group whose ID is at index i in CoreGroupsIDs.
        /// </summary>
        public static List<string> CoreGroups = new List<string>();
        public static List<int> CoreGroupsIDs = new List<int>();
        /// <summary>
        /// Converted to int, these give 0 and 1, which is the flag GetGroupUsers receives.
        /// </summary>
        public enum IsHRIntegrated
        {
            HRIntegrated,
            NotHRIntegrated
        };

        public class GroupNameConverter : TypeConverter
        {

            /// <summary>
            /// Called by the designer to fill the drop-down, so each opening of the list hits the
            /// data layer again.
            /// </summary>
            public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
            {
                // Each call reloads the groups and rebuilds both caches with the trimmed names the
                // list shows.
                global::Component.BLL_COLLECTION.CORE_GROUP_COLLECTION obj = new global::Component.BLL_COLLECTION.CORE_GROUP_COLLECTION();
                obj.GetCoreGruops();
                List<string> lstGroups = new List<string>();
                CoreGroups.Clear();
                CoreGroupsIDs.Clear();
                foreach (global::Component.BLL.Group objGroup in obj)
                {
                    lstGroups.Add(objGroup.Name.Trim());
                    CoreGroups.Add(objGroup.Name.Trim());
                    CoreGroupsIDs.Add(objGroup.ID);
                }
                return new StandardValuesCollection(lstGroups);
            }

            /// <summary>
            /// Returning false lets the designer accept a typed name that is not in the list; when
            /// the caches are filled, the setter then sets GroupID to 0.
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
        protected override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            // Reflection to retrieve the document from the parent activity
            CompositeActivity documentWorkflow = GetDocumentParent(this.Parent);

            // Loads the parameters of the found workflow before the document is read from it.
            WorkflowParameters.LoadWorkflowParameters(documentWorkflow);

            // Requires the found activity to expose a public Document property holding an
            // IDocument; the property is found by name through reflection.
            PropertyInfo pf = documentWorkflow.GetType().GetProperty("Document");
            IDocument doc = pf.GetValue(documentWorkflow, null) as IDocument;
            doc.ActivityName = this.QualifiedName.Trim();

            ActivityExecutionStatus aes = ActivityExecutionStatus.Executing;

            // Unlike the assign step, the group step sets the status to InWorkflow, not Assigned.
            doc.Status = DocumentBase.Status.InWorkflow;

            try
            {
                global::Component.BLL_COLLECTION.CORE_GROUP_COLLECTION obj = new global::Component.BLL_COLLECTION.CORE_GROUP_COLLECTION();
                DataTable dt = new DataTable();

                if (WebsiteConfig.HRIntegrated)
                {
                    // Members are selected by GroupID, not by GroupName, along with the HR flag
                    // from configuration.
                    dt = obj.GetGroupUsers(this.GroupID, Convert.ToInt32(IsHRIntegrated.HRIntegrated));
                }
                else
                {
                    dt = obj.GetGroupUsers(this.GroupID, Convert.ToInt32(IsHRIntegrated.NotHRIntegrated));
                }


                // One pass per member. On SQL Server the raw user name gets the row. On Oracle the
                // name first goes through EmployeeUtility.CheckEmployeeIsAbsent with the document
                // ID, and the group ID is stored with the row. An empty group writes neither the
                // document nor any rows.
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    if (DatabaseConfig.DataBaseType == DatabaseConfig.ProviderType.SQLServer)
                    {
                        SqlDocumentDataAccess.UpdateDocumentRecord(doc);
                        SqlDocumentDataAccess.InsertDocumentWorkflow(doc, WorkflowInstanceId, dt.Rows[i]["USERNAME"].ToString());
                    }
                    else
                    {
                        OracleDocumentDataAccess.UpdateDocumentRecord(doc);
                        //Check if Employee is Absent then get his assignee
                        string sUserName = MIBERA.Workflow.Activities.Workflow.Utility.EmployeeUtility.CheckEmployeeIsAbsent(dt.Rows[i]["USERNAME"].ToString(), doc.ID);
                        OracleDocumentDataAccess.InsertDocumentWorkflowGroup(doc, WorkflowInstanceId, sUserName, this.QualifiedName.Trim(), (int)ReadStatus.UnRead, this.AllowEditOnForm, this.GroupID);
                    }
                }


                DAL dal = new DAL();
                // One Notified transaction covers the whole group and is written on both
                // providers, with the group name plus " Group" in the user-name place, e.g.
                // "Finance Group".
                dal.AddTransaction(this.WorkflowInstanceId.ToString(), "", GroupName + " Group", DocumentStatus.Notified, "", "");

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    if (MiberaMailMsg.EnableSendMsg)
                    {
                        DAL dal2 = new DAL();
                        // The absence check is repeated here, so the mail goes to the same
                        // resolved user as the Oracle row; a member with no info row gets no mail.
                        string sUsername = Workflow.Utility.EmployeeUtility.CheckEmployeeIsAbsent(dt.Rows[i]["USERNAME"].ToString(), doc.ID);
                        DataTable dt2 = dal2.GetEmployeeInfo(sUsername);

                        if (dt2.Rows.Count > 0)
                        {
                            string strEmail = dt2.Rows[0]["Email"] == System.DBNull.Value ? string.Empty : dt2.Rows[0]["Email"].ToString();
                            string strName = dt2.Rows[0]["Name"].ToString();
                            Notification.Send(strEmail, strName, doc, sUsername, NotificationBodyTemplate.ActionOrNotifiedTemplate);
                        }
                    }
                }

                //Get initiator to send him CC email 
                if (MiberaMailMsg.EnableSendMsg)
                {
                    DAL dal3 = new DAL();
                    if (MiberaMailMsg.InitiatorOnCC)
                    {
                        // Unlike the assign step, the initiator copy is sent at most once per
                        // execution, under the same NotAuthorizedGroup exclusion.
                        DataTable Inidt = dal3.GetEmployeeInfo(Workflow.Utility.EmployeeUtility.CheckEmployeeIsAbsent(doc.Depositor, doc.ID));
                        if (Inidt != null && Inidt.Rows.Count > 0)
                        {
                            string[] sGroups = Inidt.Rows[0]["CSR_GRP_ID"].ToString().Split(',');
                            if (!sGroups.Contains(MiberaMailMsg.NotAuthorizedGroup))
                            {
                                string strEmail = Inidt.Rows[0]["Email"] == System.DBNull.Value ? string.Empty : Inidt.Rows[0]["Email"].ToString();
                                string strName = Inidt.Rows[0]["Name"].ToString();
                                string sUsername = Inidt.Rows[0]["UserName"].ToString();
                                Notification.Send(strEmail, strName, doc, doc.Depositor, NotificationBodyTemplate.InitiatorTemplate);
                            }
                        }
                    }
                }
                //End

                aes = ActivityExecutionStatus.Closed;

                // The step already counts as closed here. A non-zero delay in minutes, e.g. 90, is
                // queued against this instance, step name, group and document, and an exception in
                // this part still turns the result into Faulting.
                double iDelayMin = GetDelay();
                if (iDelayMin != 0)
                {
                    bool bIsListen = false;
                    bool bIsAssign = false;

                    OracleDocumentDataAccess.GetUserAction(out bIsListen, out bIsAssign, WorkflowInstanceId.ToString(), this.QualifiedName.Trim());

                    DAL dal3 = new DAL();
                    dal3.InsertDelayQueue(WorkflowInstanceId.ToString(), this.QualifiedName, iDelayMin, GroupName, doc.ID);
                }
            }
            catch (Exception ex)
            {
                ErrorLogHandler objWorkFlowLogs = new ErrorLogHandler();
                objWorkFlowLogs.nInsertToLog(
                    WebsiteConfig.ErrorLogPath + @"Activites Log\ErrorLog.xml",
                    this.Name,
                    "Document ID = " + doc.ID + " " + ex.Message,
                    ex.StackTrace,
                    this.WorkflowInstanceId.ToString()
                    );
                objWorkFlowLogs.nInsertErrorToDB(ex.Message, this.Name, this.WorkflowInstanceId.ToString());
                // Failure here faults the activity instead of letting the workflow carry on.
                aes = ActivityExecutionStatus.Faulting;
            }

            // Closed lets the workflow move on at once; Faulting hands the error to the runtime's
            // fault handling.
            return aes;
        }

        /// <summary>
        /// Gets the document that is containing this instance of the <see cref="GroupActivity"/> class.
        /// </summary>
        /// <param name="activity">
        /// Information about the activity's parents.
        /// </param>
        /// <returns>
        /// The activity that is containing the current <see cref="GroupActivity"/> object.
        /// </returns>
        private CompositeActivity GetDocumentParent(CompositeActivity activity)
        {
            // Stops at the first ancestor whose full type name is exactly MIBERA.MyWorkflow, or at
            // the root if none matches. For a group inside a sequence inside MyWorkflow, the call
            // starts at the sequence and returns MyWorkflow one step later.
            if (activity.GetType().ToString() == "MIBERA.MyWorkflow" || activity.Parent == null)
            {
                return activity;
            }
            else
            {
                return this.GetDocumentParent(activity.Parent);
            }
        }
    }
}
