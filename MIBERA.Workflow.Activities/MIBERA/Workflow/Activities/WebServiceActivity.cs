/*
 * Defines a workflow activity that calls one web service method at run time and stores the
 * returned string in WebServiceResult. In the designer, URL is set through a modal dialog and
 * WebMethods is picked through a type converter. ParameterBindings supplies values for the
 * method's parameters, matched by name. Execute loads workflow parameters from an enclosing
 * workflow, raises CommandExecuting, parses the service description, invokes the method and raises
 * CommandExecuted. Any failure is logged and the activity ends Faulting. The validator and
 * designer are attached by attributes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Collections.Generic;
using System.Linq;

using System.Workflow.Activities;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Compiler;
using System.Workflow.ComponentModel.Design;
using System.Windows.Forms;
using WebServiceActivityUtility;
using MIBERA.Workflow.Configuration;

namespace MIBERA.Workflow.Activities
{
    [ActivityValidatorAttribute(typeof(WebServiceActivityValidator))]
    [ToolboxBitmap(typeof(DatabaseActivity), "ToolboxResources.DatabaseActivity.bmp")]
    [Designer(typeof(WebServiceActivityDesigner))]
    public class WebServiceActivity : Activity
    {
        #region "Command Properties"
        /// <summary>
        /// Property-grid editor for URL that opens WebServiceURLDialog seeded with the current
        /// value. It returns the dialog's ServiceURL only when the user confirms with OK; any other
        /// result keeps the old value. The using block disposes the dialog either way.
        /// </summary>
        private class WebServiceURLEditor : UITypeEditor 
        {
            public override UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
            {
                return UITypeEditorEditStyle.Modal;
            }

            public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value)
            {
                using (WebServiceURLDialog urlDlg = new WebServiceURLDialog(Convert.ToString(value)))
                {
                    DialogResult result = urlDlg.ShowDialog();
                    if (result == DialogResult.OK)
                        return urlDlg.ServiceURL;
                    else
                        return value;
                }
            }

            public override bool GetPaintValueSupported(System.ComponentModel.ITypeDescriptorContext context)
            {
                return false;
            }
        }
        /// <summary>
        /// Registered as a dependency property so URL can be bound; the validator skips its not-set
        /// check when a binding exists.
        /// </summary>
        public static DependencyProperty URLProperty = System.Workflow.ComponentModel.DependencyProperty.Register("URL", typeof(string), typeof(WebServiceActivity));
        /// <summary>
        /// Read/Write the Web Service URL
        /// </summary>
        [Editor(typeof(WebServiceURLEditor), typeof(UITypeEditor))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [ValidationOption(ValidationOption.Required)]
        [Browsable(true)]
        [Description("The Web Service URL")]
        [Category("Activity")]
        public string URL
        {
            get
            {
                return (string)GetValue(URLProperty);
            }
            set
            {
                SetValue(URLProperty, value);
            }
        }
        
        /// <summary>
        /// WebMethods is a plain field-backed property, not a dependency property, so it cannot be
        /// bound and the validator always requires a literal method name.
        /// </summary>
        string _webMethods;
        /// <summary>
        /// Read/Write the web method to call
        /// </summary>
        [Description("Service Methods")]
        [Category("Activity")]
        [TypeConverter(typeof(WebServiceMethodConverter))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [ValidationOption(ValidationOption.Required)]
        [Browsable(true)]
        public string WebMethods
        {
            get { return _webMethods; }
            set { _webMethods = value; }
        }
        
        

        /// <summary>
        /// Registered as read-only metadata: the collection is assigned once in the constructor,
        /// and only its contents are serialized.
        /// </summary>
        public static DependencyProperty ParameterBindingsProperty = System.Workflow.ComponentModel.DependencyProperty.Register("ParameterBindings", typeof(System.Workflow.ComponentModel.WorkflowParameterBindingCollection), typeof(WebServiceActivity), new System.Workflow.ComponentModel.PropertyMetadata(DependencyPropertyOptions.Metadata | DependencyPropertyOptions.ReadOnly));
        /// <summary>
        /// ParameterBinding collection is used for binding the values from webservice to the properties of the class.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public WorkflowParameterBindingCollection ParameterBindings
        {
            get
            {
                return this.GetValue(ParameterBindingsProperty) as WorkflowParameterBindingCollection;
            }
        }
        #endregion

        #region "Event Handlers"

        /// <summary>
        /// Handlers are stored through AddHandler on this dependency property and fired by
        /// RaiseEvent in Execute before the service is contacted.
        /// </summary>
        public static DependencyProperty CommandExecutingEvent = System.Workflow.ComponentModel.DependencyProperty.Register("CommandExecuting", typeof(System.EventHandler), typeof(WebServiceActivity));
        /// <summary>
        /// Event fires before the command executes.
        /// </summary>
        [Browsable(false)]
        [Description("Event fires before the command executes.")]
        [Category("Handlers")]
        [MergableProperty(false)]
        public event EventHandler CommandExecuting
        {
            add
            {
                AddHandler(CommandExecutingEvent, value);
            }
            remove
            {
                
                RemoveHandler(CommandExecutingEvent, value);
            }
        }

        /// <summary>
        /// Raised after the call attempt, whether it succeeded or failed, just before Execute
        /// returns.
        /// </summary>
        public static DependencyProperty CommandExecutedEvent = System.Workflow.ComponentModel.DependencyProperty.Register("CommandExecuted", typeof(System.EventHandler), typeof(WebServiceActivity));
        /// <summary>
        /// Event fires after the command executes.
        /// </summary>
        [MergableProperty(false)]
        [Browsable(false)]
        [Category("Handlers")]
        [Description("Event fires after the command executes.")]
        public event EventHandler CommandExecuted
        {
            add
            {
                this.AddHandler(CommandExecutedEvent, value);
            }
            remove
            {
                RemoveHandler(CommandExecutedEvent, value);
            }
        }

       
        /// <summary>
        /// A dependency property so other activities can bind to the result; it keeps its previous
        /// value when Execute makes no call.
        /// </summary>
        public static readonly DependencyProperty WebServiceResultProperty = System.Workflow.ComponentModel.DependencyProperty.Register("WebServiceResult", typeof(string), typeof(WebServiceActivity));
        /// <summary>
        /// Web service result property
        /// </summary>
        [Category("Result")]
        [Description("Web Service REturn Result.")]
        public string WebServiceResult
        {
            get { return ((string)(base.GetValue(WebServiceResultProperty))); }
            set { base.SetValue(WebServiceResultProperty, value); }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// WebService Constructor.
        /// </summary>
        public WebServiceActivity()
            : base()
        {
            InitializeComponent();
            // The read-only ParameterBindings value can only be set through
            // SetReadOnlyPropertyValue, so this happens at construction before any binding is
            // added.
            SetReadOnlyPropertyValue(ParameterBindingsProperty, new WorkflowParameterBindingCollection(this));
        }

        #endregion

        #region Methods
        /// <summary>
        /// Walks up the parent chain and returns the first ancestor whose runtime type name equals
        /// the fixed workflow type name, or the root when none matches.
        /// </summary>
        private CompositeActivity GetDocumentParent(CompositeActivity activity)
        {
            if (activity.GetType().ToString() == "MIBERA.MyWorkflow" || activity.Parent == null)
                return activity;
            return GetDocumentParent(activity.Parent);
        }
        protected override ActivityExecutionStatus Execute(ActivityExecutionContext context)
        {
            CompositeActivity documentParrent = GetDocumentParent(Parent);
            // Workflow parameters are loaded from the enclosing workflow before either event fires
            // and before the service is called.
            WorkflowParameters.LoadWorkflowParameters(documentParrent);
            bool isSuccess = false;
            RaiseEvent(CommandExecutingEvent, this, EventArgs.Empty);
            try
            {
                // Without both a method name and a URL no call is made, yet the activity still
                // closes successfully.
                if (!string.IsNullOrEmpty(WebMethods) && !string.IsNullOrEmpty(URL))
                {
                    ServiceInformation information = WebServiceParser.GetServiceInformation(URL);
                    // Names are compared in lower case, so WebMethods "getdata" matches a service
                    // method "GetData"; only the first match is used.
                    var methodInfo = from m in information.ServiceMethods
                                     where m.Name.ToLower().Equals(WebMethods.ToLower())
                                     select m;
                    List<ServiceMethodInfo> serviceMethods = methodInfo.ToList();
                    if (serviceMethods != null && serviceMethods.Count > 0)
                        if (serviceMethods[0].Parameters != null)
                        {
                            for (int i = 0; i < serviceMethods[0].Parameters.Count; i++)
                            {
                                // Only parameters with a binding of the same name get a value; the
                                // rest keep what the parsed service information gave them.
                                if (ParameterBindings.Contains(serviceMethods[0].Parameters[i].Name))
                                {
                                    serviceMethods[0].Parameters[i].Value = ParameterBindings[serviceMethods[0].Parameters[i].Name].Value;
                                }
                            }
                            // Reached only when a matching method with a non-null parameter list
                            // was found. Otherwise WebServiceResult is left unchanged and the
                            // activity still closes.
                            WebServiceResult=WebServiceParser.sCallWebServiceMethod(URL, WebMethods, serviceMethods[0].Parameters);
                        }
                }
                isSuccess = true;
            }
            catch (Exception ex)
            {
                // The cause goes to both error logs; the step ends Faulting.
                ErrorLogHandler objErrorLogHandler = new ErrorLogHandler();
                // The XML log path is the configured error-log folder followed by a fixed
                // subfolder and file name. The workflow instance id ties both entries to the
                // failing run.
                objErrorLogHandler.nInsertToLog(WebsiteConfig.ErrorLogPath + "Activites Log\\ErrorLog.xml", this.Name, ex.Message, ex.StackTrace, WorkflowInstanceId.ToString());
                objErrorLogHandler.nInsertErrorToDB(ex.Message, this.Name, WorkflowInstanceId.ToString());
            }
            finally
            { }

            // Raised on both the success and failure paths, since exceptions are caught above.
            RaiseEvent(CommandExecutedEvent, this, EventArgs.Empty);
                                    
            // Closed ends the activity normally; Faulting hands the failure to the workflow
            // runtime's fault handling.
            return (isSuccess) == true ? ActivityExecutionStatus.Closed : ActivityExecutionStatus.Faulting;
        }

       

        #endregion
        /// <summary>
        /// Gives each new instance the default name "WebService", which is also the name written to
        /// the error logs.
        /// </summary>
        private void InitializeComponent()
        {
            this.Name = "WebService";
        }

    }
}
