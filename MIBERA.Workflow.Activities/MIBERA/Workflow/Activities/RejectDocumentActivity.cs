/*
 * Handles the document rejection event of a document workflow. When the event arrives, it loads
 * workflow parameters from the nearest MIBERA.MyWorkflow ancestor, or from the root. It then takes
 * the rejecting user and the document from the event arguments, marks the document Rejected and
 * writes both the document record and a workflow history row. The write goes to SQL Server or
 * Oracle, depending on the configured provider. A companion designer paints the activity with a
 * fixed label, and a validator accepts only this activity type.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Workflow.Activities;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Compiler;
using System.Workflow.ComponentModel.Design;
using System.Workflow.ComponentModel.Serialization;
using MIBERA.Workflow.Activities.Properties;
using MIBERA.Workflow.Configuration;
using MIBERA.Workflow.WorkflowDocument;
using MIBERA.Workflow.DocumentBase;

namespace MIBERA.Workflow.Activities
{
    /// <summary>
    /// The attributes bind the activity to its validator, its designer and a bitmap embedded as a
    /// resource for the toolbox.
    /// </summary>
    [ActivityValidator(typeof(RejectDocumentActivityValidator)),
    Designer(typeof(RejectDocumentActivityDesigner)),
    ToolboxBitmap(typeof(RejectDocumentActivity), "ToolboxResources.RejectDocumentActivity.bmp")]

    public class RejectDocumentActivity : HandleExternalEventActivity
    {
        /// <summary>
        /// Set from the event arguments in lower case and passed with each workflow history insert
        /// as the acting user.
        /// </summary>
        public string RejectionUserName;

        /// <summary>
        /// Backing field for ActionTitle; InitializeComponent sets it to "Reject".
        /// </summary>
        private string _actionTitle;

        #region Constructor method

        public RejectDocumentActivity()
        {
            // InitializeComponent sets the event name and interface type and subscribes the
            // Invoked handler, so the activity reacts to nothing without it.
            InitializeComponent();
        }

        #endregion

        #region Public properities

        [BrowsableAttribute(true),
        DescriptionAttribute("Please specify the description of the reject button."),
        CategoryAttribute("Activity")]
        public string ActionTitle
        {
            get { return _actionTitle; }
            set { _actionTitle = value; }
        }

        /// <summary>
        /// Hidden from the property grid; InitializeComponent fixes the value to the rejection
        /// event name.
        /// </summary>
        [Browsable(false)]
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

        /// <summary>
        /// Hidden from the property grid; InitializeComponent fixes the value to IDocumentService.
        /// </summary>
        [Browsable(false)]
        public override Type InterfaceType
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

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Description("the current document, that will participate in workflow")]
        [Category("Data")]
        [Browsable(false)]
        public IDocument Document
        {
            get
            {
                return ((IDocument)(this.GetValue(DocumentProperty)));
            }
            set
            {
                this.SetValue(DocumentProperty, value);
            }
        }

        /// <summary>
        /// Storage for Document through GetValue and SetValue; RejectDocument_Invoked fills it from
        /// the event arguments before anything reads it.
        /// </summary>
        public static DependencyProperty DocumentProperty = DependencyProperty.Register("Document", typeof(IDocument), typeof(RejectDocumentActivity));

        #endregion

        #region event handler
        private void RejectDocument_Invoked(object sender, ExternalDataEventArgs e)
        {
            // The workflow parameters are loaded from the enclosing workflow of type
            // MIBERA.MyWorkflow, or else from the root workflow.
            CompositeActivity myWorkflow = GetDocumentParent(this.Parent);
            WorkflowParameters.LoadWorkflowParameters(myWorkflow);

            // The handler expects the event to carry ExternalDocumentEventArgs, which supplies
            // both the user name and the document.
            ExternalDocumentEventArgs args = e as ExternalDocumentEventArgs;
            // Lower-casing makes the stored name independent of how it was typed, e.g. "JSmith" is
            // stored as "jsmith".
            RejectionUserName = args.ApprovalUsername.ToLower();
            this.Document = args.Document;

            // Runs inside the Invoked handler, so the status change and database writes happen
            // during event handling, not later in the workflow.
            executeActivity();
        }

        #endregion

        #region :: Update Document Status ::
        /// <summary>
        /// Update Document Status
        /// </summary>
        private void executeActivity()
        {
            // The status is set before the database calls; if they fail, the error is logged and
            // thrown on, so the workflow does not carry on as if the rejection were saved.
            this.Document.Status = Status.Rejected;
            try
            {
                // Any provider type other than SQLServer takes the Oracle branch.
                if (DatabaseConfig.DataBaseType == DatabaseConfig.ProviderType.SQLServer)
                {
                    SqlDocumentDataAccess.UpdateDocumentRecord((this.Document));
                    // The document record is updated first, then a history row links it to this
                    // workflow instance and the rejecting user.
                    SqlDocumentDataAccess.InsertDocumentWorkflow(this.Document, this.WorkflowInstanceId, RejectionUserName);
                }
                else
                {
                    OracleDocumentDataAccess.UpdateDocumentRecord((this.Document));
                    // The Oracle insert also records this activity's trimmed qualified name, the
                    // Read status as an int, and a false flag.
                    OracleDocumentDataAccess.InsertDocumentWorkflow(this.Document, this.WorkflowInstanceId, RejectionUserName, QualifiedName.Trim(), (int)ReadStatus.Read, false);
                }
            }
            catch (Exception ex)
            {
                Configuration.ErrorLogHandler logHandler = new Configuration.ErrorLogHandler();
                // The log entry goes to an XML file under the configured error log path and
                // carries the document ID so the failing document can be traced; a second entry
                // goes to the database.
                logHandler.nInsertToLog(Configuration.WebsiteConfig.ErrorLogPath + "Activites Log\\ErrorLog.xml", this.Name, "Document ID = " + this.Document.ID + " " + ex.Message, ex.StackTrace, this.WorkflowInstanceId.ToString());
                logHandler.nInsertErrorToDB(ex.Message, this.Name, this.WorkflowInstanceId.ToString());
                throw;
            }
        }


        #endregion

        /// <summary>
        /// Walks up the parent chain until it finds the activity whose runtime type name is exactly
        /// MIBERA.MyWorkflow; if no ancestor matches, the root workflow is returned.
        /// </summary>
        CompositeActivity GetDocumentParent(CompositeActivity activity)
        {
            // The match is an exact, case-sensitive comparison of the full runtime type name; a
            // null Parent stops the walk at the root.
            if (activity.GetType().ToString() == "MIBERA.MyWorkflow" || activity.Parent == null)
                return activity;
            else
                return GetDocumentParent(activity.Parent);

        }

        /// <summary>
        /// Wires the activity to its event: the default button text, the event name, the service
        /// interface, the activity name and the Invoked handler.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode]
        private void InitializeComponent()
        {
            this.ActionTitle = "Reject";
            this.EventName = "RaiseRejectDocumentWorkflowEvent";
            this.InterfaceType = typeof(IDocumentService);
            this.Name = "RejectDocumentActivity";
            this.Invoked += new EventHandler<ExternalDataEventArgs>(this.RejectDocument_Invoked);
        }
    }

    /// <summary>
    /// Draws the activity on the workflow design surface using the shared ActivityDesignerBase
    /// painting routine.
    /// </summary>
    public class RejectDocumentActivityDesigner : ActivityDesignerBase
    {
        RejectDocumentActivity parentActivity;
        #region Methods

        protected override void Initialize(Activity activity)
        {
            base.Initialize(activity);
            parentActivity = (RejectDocumentActivity)(activity);

        }

        protected override void OnPaint(ActivityDesignerPaintEventArgs e)
        {
            string strDisplayName = "Reject";
            // The label is always the literal "Reject", so changing ActionTitle does not change
            // what the designer draws.
            base.PaintActivity(strDisplayName, Resources.RejectDocumentActivity, e.Graphics);
        }

        #endregion

    }

    public class RejectDocumentActivityValidator : ActivityValidator
    {
        public override ValidationErrorCollection Validate(ValidationManager manager, object obj)
        {
            // Any object other than a RejectDocumentActivity raises ArgumentException; otherwise
            // only the base validation rules apply.
            if (!(obj is RejectDocumentActivity))
                throw new ArgumentException("Error: UnexpectedArgumentType");

            return base.Validate(manager, obj);
        }
    }
}
