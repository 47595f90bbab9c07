/*
 * Defines a workflow step that sends one email. Its address, subject, body, host and port fields
 * are dependency properties, so each can hold a literal value or a binding. The constructor names
 * the step and seeds Port, From and SmtpHost before any designer or host sets them. When run,
 * Execute walks up the parents to the enclosing document workflow and calls
 * WorkflowParameters.LoadWorkflowParameters on it. It then passes the current field values to
 * SmtpMail.Send and returns Closed. If the send throws, the error goes to an XML log file and to
 * the database, and the step returns Faulting.
 */
using System;
using System.Linq;
using System.Workflow.Activities;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Compiler;
using System.Workflow.ComponentModel.Design;
using System.Drawing.Design;
using System.Drawing;
using System.Net.Mail;
using System.ComponentModel;
using System.ComponentModel.Design;
using MIBERA.Workflow.Configuration;


namespace MIBERA.Workflow.Activities
{
    /// <summary>
    /// Step that sends one email through the SMTP host and port set on it; address fields are
    /// checked by SendEmailActivityValidator.
    /// </summary>
    [ToolboxBitmap(typeof(SendEmailActivity), "ToolboxResources.SendEmailActivity.bmp")]
    [Designer(typeof(SendEmailActivityDesigner))]
    [ActivityValidator(typeof(SendEmailActivityValidator))]
    public class SendEmailActivity : Activity
    {
        #region Private Members
        private bool _useSSL;        
        #endregion

        #region Constructor

        public SendEmailActivity()
        {
            // Gives each new step the Name "SendEmailActivity", which Execute later writes into
            // its error log entries.
            InitializeComponent();
            // Port starts at 25, the standard SMTP port, and From and SmtpHost start empty rather
            // than null.
            setDefaultValue();
        }
        #endregion

        #region Set default value
        /// <summary>
        /// Writes through the public setters, so the defaults land in the dependency properties;
        /// To, CC, Subject and Body get no default here.
        /// </summary>
        private void setDefaultValue()
        {
            Port = 25;
            From = "";
            SmtpHost = "";
        }
        #endregion

        /// <summary>
        /// Exposes the component design-mode flag to other code in this assembly.
        /// </summary>
        internal bool IsDesignMode
        {
            get { return this.DesignMode; }
        }

       

       
        #region Email Properties
        /// <summary>
        /// To holds one or more addresses separated by semicolons.
        /// </summary>
        public static DependencyProperty ToProperty = DependencyProperty.Register("To", typeof(System.String), typeof(SendEmailActivity));
        /// <summary>
        /// The CLR property only wraps GetValue and SetValue on ToProperty, so the value and any
        /// binding live in the dependency property store, not in a field.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Browsable(true)]
        [DescriptionAttribute("The address collection (Separated by ;) that contains the recipients of this Email message.")]
        [CategoryAttribute("Email")]
        public string To
        {
            get
            {
                return ((string)(base.GetValue(SendEmailActivity.ToProperty)));
            }
            set
            {
                base.SetValue(SendEmailActivity.ToProperty, value);
            }
        }

        /// <summary>
        /// From starts as an empty string, which the validator reports as not set unless From is
        /// bound.
        /// </summary>
        public static DependencyProperty FromProperty = DependencyProperty.Register("From", typeof(System.String), typeof(SendEmailActivity));
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Browsable(true)]
        [DescriptionAttribute("The from address for this Email message (System Defined).")]
        [CategoryAttribute("Email")]
        public string From
        {
            get
            {
                return ((string)(base.GetValue(SendEmailActivity.FromProperty)));
            }
            set
            {
                base.SetValue(SendEmailActivity.FromProperty, value);
            }
        }

        /// <summary>
        /// CC may stay empty; the validator checks it only when it holds text.
        /// </summary>
        public static DependencyProperty CCProperty = DependencyProperty.Register("CC", typeof(System.String), typeof(SendEmailActivity));
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Browsable(true)]
        [DescriptionAttribute("The address collection (Separated by ;) that contains the carbon copy (CC) recipients for this Email message.")]
        [CategoryAttribute("Email")]
        public string CC
        {
            get
            {
                return ((string)(base.GetValue(SendEmailActivity.CCProperty)));
            }
            set
            {
                base.SetValue(SendEmailActivity.CCProperty, value);
            }
        }

        /// <summary>
        /// SmtpHost starts empty and is handed to SmtpMail.Send unchanged as the host.
        /// </summary>
        public static DependencyProperty SmtpHostProperty = DependencyProperty.Register("SmtpHost", typeof(System.String), typeof(SendEmailActivity));
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Browsable(true)]
        [DescriptionAttribute("SMTP Host's Name or IP (System Defined).")]
        [CategoryAttribute("Email")]
        public string SmtpHost
        {
            get
            {
                return ((string)(base.GetValue(SendEmailActivity.SmtpHostProperty)));
            }
            set
            {
                base.SetValue(SendEmailActivity.SmtpHostProperty, value);
            }
        }

        /// <summary>
        /// Unlike To, From and CC, Subject is validated without regard to any binding on it.
        /// </summary>
        public static DependencyProperty SubjectProperty = DependencyProperty.Register("Subject", typeof(System.String), typeof(SendEmailActivity));
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Browsable(true)]
        [DescriptionAttribute("The Email Message Subject.")]
        [CategoryAttribute("Email")]
        public string Subject
        {
            get
            {
                return ((string)(base.GetValue(SendEmailActivity.SubjectProperty)));
            }
            set
            {
                base.SetValue(SendEmailActivity.SubjectProperty, value);
            }
        }

        /// <summary>
        /// Body is neither validated nor given a default in this class.
        /// </summary>
        public static DependencyProperty BodyProperty = DependencyProperty.Register("Body", typeof(System.String), typeof(SendEmailActivity));
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Browsable(true)]
        [DescriptionAttribute("The message body.")]
        [CategoryAttribute("Email")]
        public string Body
        {
            get
            {
                return ((string)(base.GetValue(SendEmailActivity.BodyProperty)));
            }
            set
            {
                base.SetValue(SendEmailActivity.BodyProperty, value);
            }
        }

        
       
        /// <summary>
        /// The 25 in DefaultValueAttribute matches the value setDefaultValue stores, so the
        /// designer treats a port of 25 as unchanged.
        /// </summary>
        public static DependencyProperty PortProperty = DependencyProperty.Register("Port", typeof(System.Int32), typeof(SendEmailActivity));
        [DefaultValueAttribute(25)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Browsable(true)]
        [DescriptionAttribute("The Email Host's Port Number (System Defined).")]
        [CategoryAttribute("Email")]
        public int Port
        {
            get
            {
                // Convert.ToInt32 turns an unset value into 0 instead of failing on a null unbox.
                return Convert.ToInt32(base.GetValue(SendEmailActivity.PortProperty));
            }
            set
            {
                base.SetValue(SendEmailActivity.PortProperty, value);
            }
        }
        #endregion

        /// <summary>
        /// Walks up the parents until it finds the workflow whose type name is MIBERA.MyWorkflow;
        /// that type's full name is matched as a string, and without a match the root workflow is
        /// returned.
        /// </summary>
        private CompositeActivity GetDocumentParent(CompositeActivity activity)
        {
            // The runtime type's full name is compared as text, so a subclass of that workflow
            // does not match and the walk goes on up. For example, a step nested two levels below
            // a MIBERA.MyWorkflow root recurses twice and returns the root.
            if (activity.GetType().ToString() == "MIBERA.MyWorkflow" || activity.Parent == null)
                return activity;
            return GetDocumentParent(activity.Parent);
        }
        /// <summary>
        /// Loads the workflow parameters from the enclosing document workflow before sending, then
        /// sends synchronously.
        /// </summary>
        protected override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            // The walk starts from Parent rather than this step because the step is not itself a
            // CompositeActivity.
            CompositeActivity documentParrent = GetDocumentParent(Parent);
            // This call sits outside the try, so an exception it throws is not logged below and
            // leaves Execute.
            WorkflowParameters.LoadWorkflowParameters(documentParrent);
            try
            {
                // The send is synchronous, so the step finishes within this one Execute call and
                // never returns Executing.
                Workflow.Utility.SmtpMail.Send(From, To, CC, SmtpHost, Port, Subject, Body);
                return ActivityExecutionStatus.Closed;
            }
            catch (Exception ex)
            {
                // A failed send is logged twice, once to the XML file and once to the database.
                // Both entries carry the step Name and the workflow instance id.
                ErrorLogHandler objErrorLogHandler = new ErrorLogHandler();
                // The file path is ErrorLogPath with "Activites Log\ErrorLog.xml" appended
                // directly, so ErrorLogPath must end with its own separator.
                objErrorLogHandler.nInsertToLog(
                    WebsiteConfig.ErrorLogPath + "Activites Log\\ErrorLog.xml",
                    this.Name, "Document ID(GUID) = " + WorkflowInstanceId + " " + ex.Message, ex.StackTrace, WorkflowInstanceId.ToString());
                objErrorLogHandler.nInsertErrorToDB(ex.Message,this.Name, WorkflowInstanceId.ToString());
                // The exception is not rethrown; after logging, the runtime sees the failure only
                // as the Faulting status.
                return ActivityExecutionStatus.Faulting;
            }

        }

        private void InitializeComponent()
        {
            this.Name = "SendEmailActivity";
        }
    }
}
