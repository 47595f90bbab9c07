/*
 * Defines a workflow activity that waits for the approve event on IDocumentService and then
 * records the approval. InitializeComponent sets the event name, the interface and the Invoked
 * handler. When the event arrives, the handler finds the nearest MIBERA.MyWorkflow ancestor (or
 * the root), loads workflow parameters from it, and copies the document and the lower-cased
 * approver from the event arguments. executeActivity then marks the document Approved and writes
 * it through the SQL Server or Oracle data access class chosen by configuration, logging and
 * rethrowing any failure.
 */
namespace MIBERA.Workflow.Activities
{
    [System.ComponentModel.Designer(typeof(MIBERA.Workflow.Activities.ApproveDocumentActivityDesigner))]
    [System.Drawing.ToolboxBitmap(typeof(MIBERA.Workflow.Activities.ApproveDocumentActivity), "ToolboxResources.ApproveDocumentActivity.bmp")]
    [System.Workflow.ComponentModel.Compiler.ActivityValidatorAttribute(typeof(MIBERA.Workflow.Activities.ApproveDocumentActivityValidator))]
    public class ApproveDocumentActivity : System.Workflow.Activities.HandleExternalEventActivity
    {
        #region Public Fields

        /// <summary>
        /// Filled in lower case from the event, so "JSmith" is stored as "jsmith", and passed to
        /// InsertDocumentWorkflow.
        /// </summary>
        public string ApprovalUserName;

        #endregion Public Fields

        #region Fields

        private string actionTitle;

        #endregion Fields

        #region Constructors

        public ApproveDocumentActivity()
            : base()
        {

            this.InitializeComponent();
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Defaults to "Approve" through InitializeComponent; the designer paints its own fixed
        /// "Approve" text, not this value.
        /// </summary>
        [System.ComponentModel.Category("Activity")]
        [System.ComponentModel.Description("Please specify the description of the approve button.")]
        [System.ComponentModel.Browsable(true)]
        public string ActionTitle
        {
            get { return this.actionTitle; }
            set { this.actionTitle = value; }
        }

        [System.ComponentModel.Browsable(false)]
        public override string EventName
        {
            get
            {
                return base.EventName;
            }
            set
            {
                base.EventName = value;
            }
        }

        [System.ComponentModel.Browsable(false)]
        public override System.Type InterfaceType
        {
            get
            {
                return base.InterfaceType;
            }
            set
            {
                base.InterfaceType = value;
            }
        }

        #endregion Properties

        #region Dependency Properties

        /// <summary>
        /// Backs Document as a dependency property; ApproveDocument_Invoked overwrites it with the
        /// document carried by the event.
        /// </summary>
        public static System.Workflow.ComponentModel.DependencyProperty DocumentProperty = System.Workflow.ComponentModel.DependencyProperty.Register("Document", typeof(MIBERA.Workflow.DocumentBase.IDocument), typeof(MIBERA.Workflow.Activities.ApproveDocumentActivity));

        [System.ComponentModel.Category("Data")]
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
        [System.ComponentModel.Description("the current document, that will participate in workflow")]
        public MIBERA.Workflow.DocumentBase.IDocument Document
        {
            get { return (MIBERA.Workflow.DocumentBase.IDocument)(base.GetValue(MIBERA.Workflow.Activities.ApproveDocumentActivity.DocumentProperty)); }
            set { base.SetValue(MIBERA.Workflow.Activities.ApproveDocumentActivity.DocumentProperty, value); }
        }
        #endregion
        #region Methods

        private void ApproveDocument_Invoked(object sender, System.Workflow.Activities.ExternalDataEventArgs e)
        {
            System.Workflow.ComponentModel.CompositeActivity activity = GetDocumentParent(this.Parent);
            WorkflowParameters.LoadWorkflowParameters(activity);
            // The event must carry ExternalDocumentEventArgs with a non-null ApprovalUsername. Any
            // other args type gives null here, and the next line then throws
            // NullReferenceException.
            DocumentBase.ExternalDocumentEventArgs args = e as DocumentBase.ExternalDocumentEventArgs;
            this.ApprovalUserName = (args.ApprovalUsername).ToLower();
            this.Document = args.Document;
            executeActivity();
        }


        private void executeActivity()
        {
            // The status is set in memory before either write, so the document object stays
            // Approved even when a write fails and the exception propagates.
            this.Document.Status = MIBERA.Workflow.DocumentBase.Status.Approved;
            try
            {
                // The SQL Server path passes three arguments. The Oracle path also passes this
                // activity's trimmed qualified name, the Read status as an int, and false.
                if (MIBERA.Workflow.Configuration.DatabaseConfig.DataBaseType == MIBERA.Workflow.Configuration.DatabaseConfig.ProviderType.SQLServer)
                {
                    //** Update the document with the Approved workflow status
                    MIBERA.Workflow.WorkflowDocument.SqlDocumentDataAccess.UpdateDocumentRecord(this.Document);

                    //** Create the workflow instance for this document in the database
                    MIBERA.Workflow.WorkflowDocument.SqlDocumentDataAccess.InsertDocumentWorkflow(this.Document, this.WorkflowInstanceId, this.ApprovalUserName);
                }
                else
                {
                    //** Update the document with the Approved workflow status
                    MIBERA.Workflow.WorkflowDocument.OracleDocumentDataAccess.UpdateDocumentRecord(this.Document);

                    //** Create the workflow instance for this document in the database
                    MIBERA.Workflow.WorkflowDocument.OracleDocumentDataAccess.InsertDocumentWorkflow(this.Document, this.WorkflowInstanceId, this.ApprovalUserName, this.QualifiedName.Trim(), (int)MIBERA.Workflow.DocumentBase.ReadStatus.Read, false);
                }
            }
            catch (System.Exception ex)
            {
                // The failure goes to the ErrorLog.xml file under ErrorLogPath plus "Activites
                // Log\" and to the database, both tagged with this activity's name and the
                // workflow instance ID.
                Configuration.ErrorLogHandler erHandler = new MIBERA.Workflow.Configuration.ErrorLogHandler();
                erHandler.nInsertToLog(Configuration.WebsiteConfig.ErrorLogPath + "Activites Log\\ErrorLog.xml", this.Name, "Document ID = " + this.Document.ID + " " + ex.Message, ex.StackTrace, this.WorkflowInstanceId.ToString());
                erHandler.nInsertErrorToDB(ex.Message, this.Name, this.WorkflowInstanceId.ToString());
                // Thrown on, so the workflow does not carry on as if the approval were saved.
                throw;
            }

           
        }

        /// <summary>
        /// Climbs parents recursively until the runtime type name is MIBERA.MyWorkflow or no parent
        /// remains. For example, starting from a sequence inside MyWorkflow, it returns MyWorkflow
        /// after one step. The argument must not be null, since GetType is called on it.
        /// </summary>
        private System.Workflow.ComponentModel.CompositeActivity GetDocumentParent(System.Workflow.ComponentModel.CompositeActivity activity)
        {
            // The root workflow stands in when no ancestor has that name.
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
        /// Runs from the constructor, so every instance starts with this event name and handler.
        /// The name must match an event on IDocumentService for the activity to be triggered.
        /// </summary>
        private void InitializeComponent()
        {
            this.ActionTitle = "Approve";
            this.EventName = "RaiseApproveDocumentWorkflowEvent";
            this.InterfaceType = typeof(MIBERA.Workflow.DocumentBase.IDocumentService);
            this.Name = "ApproveDocumentActivity";
            this.Invoked += new System.EventHandler<System.Workflow.Activities.ExternalDataEventArgs>(ApproveDocument_Invoked);
        }

        #endregion Methods
    }
}
