/*
 * Runs one SQL Server or Oracle command as a workflow step. Execute loads workflow parameters from
 * the enclosing document workflow, builds a provider-specific command and connection from
 * ConnectionString, and fills the command's parameters from ParameterBindings. It then either
 * fills DataSet or runs a non-query, and stores the count in RowsAffected. CommandExecuting and
 * CommandExecuted are raised around this work even when no command runs. An exception is logged,
 * mailed to the people involved, and ends the step as Faulting instead of Closed.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Drawing;
using System.Drawing.Design;
using System.Reflection;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Serialization;
using System.Workflow.ComponentModel.Compiler;
using MIBERA.Workflow.Activities.Properties;
using MIBERA.Workflow.Data;
using Oracle.DataAccess.Client;
using System.Globalization;
using MIBERA.Workflow.Configuration;

namespace MIBERA.Workflow.Activities
{
    [Designer(typeof(DatabaseActivityDesigner))]
    [ActivityValidator(typeof(DatabaseActivityValidator))]
    [ToolboxBitmap(typeof(DatabaseActivity), "ToolboxResources.DatabaseActivity.bmp")]
    public class DatabaseActivity : Activity
    {
        /// <summary>
        /// Sets the defaults that the attributes below advertise (dataset mode and stored
        /// procedure). It also gives a new activity a default-constructed ConnectionString and
        /// attaches the binding collection, which is read-only and can be set only through
        /// SetReadOnlyPropertyValue.
        /// </summary>
        public DatabaseActivity()
        {
            this.InitializeComponent();
            this.ExecuteDataset = true;
            this.commandType = CommandType.StoredProcedure;
            this.ConnectionString = new Data.ConnectionString();
            this.SetReadOnlyPropertyValue(ParameterBindingsProperty, new WorkflowParameterBindingCollection(this));
        }
        /// <summary>
        /// Walks up the parent chain until it reaches the activity whose runtime type name matches
        /// exactly; without a match the root workflow is returned.
        /// </summary>
        CompositeActivity GetDocumentParent(CompositeActivity activity)
        {
            if (activity.GetType().ToString() == "MIBERA.MyWorkflow" || activity.Parent == null)
            {
                return activity;
            }
            return GetDocumentParent(activity.Parent);
        }
        protected override ActivityExecutionStatus Execute(ActivityExecutionContext context)
        {
            // The walk starts at Parent, not at this activity. The workflow found there is used
            // for parameter loading and, on failure, for the Document lookup by reflection.
            var documentWorkflow = GetDocumentParent(Parent);
            WorkflowParameters.LoadWorkflowParameters(documentWorkflow);
            bool isSuccess = false; bool return_val_added = false;
            // Trimming comes before the emptiness test, so text made only of whitespace skips
            // execution and the step ends Faulting.
            CommandText = CommandText.Trim();
            // Raised before the validity check, so handlers run even when no command will be
            // executed.
            RaiseEvent(CommandExecutingEvent, this, EventArgs.Empty);
            // If either condition fails, nothing is run, logged or mailed. isSuccess stays false
            // and the step returns Faulting after CommandExecuted.
            if (this.ConnectionString.IsValid && !string.IsNullOrEmpty(CommandText))
            {
                // Declared outside the try so the finally block can close whatever connection was
                // created, whichever step failed.
                DbConnection dataSourceConnection = null;

                try
                {
                    // CreateCommand and CreateConnection both switch on this.ConnectionString's
                    // provider, so the command and the connection belong to the same provider
                    // family.
                    DbCommand command = CreateCommand();
                    dataSourceConnection = CreateConnection(this.ConnectionString);
                    command.Connection = dataSourceConnection;
                    dataSourceConnection.Open();
                    // A text command takes its parameters from its text, as the designer does; a
                    // stored procedure's are derived from the server, which replaces any
                    // parameters on the command and needs an open connection.
                    if (command.CommandType == CommandType.Text)
                    {
                        DatabaseHelper.GetTextParameters(command, this.ConnectionString.DataSourceProvider);
                    }
                    else if (this.ConnectionString.DataSourceProvider == DatabaseConfig.ProviderType.Oracle)
                    {
                        OracleCommandBuilder.DeriveParameters(command as OracleCommand);
                    }
                    else
                    {
                        SqlCommandBuilder.DeriveParameters(command as SqlCommand);
                    }
                    for (int i = 0; i < command.Parameters.Count; i++)
                    {
                        // Only input parameters and the return value with a binding of the same
                        // trimmed name are taken; unbound parameters keep the derived state.
                        if (this.ParameterBindings.Contains(command.Parameters[i].ParameterName.Trim()) && (command.Parameters[i].Direction == ParameterDirection.Input || command.Parameters[i].Direction == ParameterDirection.ReturnValue))
                        {
                            WorkflowParameterBinding param = this.ParameterBindings.GetItem(command.Parameters[i].ParameterName.Trim());
                            // The derived parameter is replaced by a new provider parameter built
                            // from the binding's value. Only the derived DbType is passed on, and
                            // it decides whether Oracle date parsing is used.
                            command.Parameters[i] = GetParamWithValue(param, command.Parameters[i].DbType);
                            // The replacement is made as an input; a bound return value gets its
                            // direction back, and its value is copied to the binding after the
                            // call.
                            if (command.Parameters[i].ParameterName == "@RETURN_VALUE")
                            {
                                command.Parameters[@"@RETURN_VALUE"].Direction = ParameterDirection.ReturnValue;
                                return_val_added = true;

                            }
                        }
                    }
                    // The DataSet is created once and kept in the dependency property, so a later
                    // run fills into the same DataSet, not a fresh one.
                    if (this.DataSet == null)
                    {
                        this.DataSet = new DataSet();
                        this.DataSet.Locale = CultureInfo.CurrentCulture;
                    }
                    // The adapter wraps the command whose connection is already open; Fill leaves
                    // an open connection open, and the finally block closes it.
                    DbDataAdapter adapter = this.CreateAdapter(command);
                    if (ExecuteDataset)
                    {
                        // With a SourceTable name the first result is mapped to that table;
                        // otherwise Fill uses its default table names. RowsAffected is then the
                        // number of rows Fill added or refreshed.
                        if (this.SourceTable != null && this.SourceTable.Length > 0)
                            this.RowsAffected = adapter.Fill(this.DataSet, this.SourceTable);
                        else
                            this.RowsAffected = adapter.Fill(this.DataSet);
                    }
                    else
                    {
                        // In non-query mode, RowsAffected holds the row count the server reports
                        // for the command.
                        this.RowsAffected = command.ExecuteNonQuery();
                    }
                    if (return_val_added)
                    {
                        // Copied only after the command has run, because the return value is set
                        // by the call.
                        this.ParameterBindings["@RETURN_VALUE"].Value = command.Parameters["@RETURN_VALUE"].Value;
                    }

                    // Reached only if every step above completed without an exception.
                    isSuccess = true;
                }
                catch (Exception Ex)
                {
                    // Newlines and double quotes become spaces and colons become underscores,
                    // giving one line of text for the mail body. For example, a:b"c becomes a_b c.
                    string descToshowInMail = Ex.Message.Replace("\n", " ").Replace("\"", " ").Replace(":", "_");
                    if (descToshowInMail.Contains("#"))
                    {
                        // When a '#' is present, only the text between the first and second '#' is
                        // kept. For example, x#Amount too large#y gives "Amount too large", and a
                        // message that ends with its only '#' gives an empty string.
                        descToshowInMail = descToshowInMail.Split('#')[1];
                    }
                    Component.DAl.DAL objDal = new Component.DAl.DAL();
                    // Looks up the last approver before this activity by instance id and qualified
                    // name; every mail below depends on this returning a row.
                    DataTable dtLastApprovalBeforeDBActivity = objDal.GetLastApprovaluserBeforeDBActivity(WorkflowInstanceId.ToString(), QualifiedName);
                    ErrorLogHandler ObjWorkflowError = new ErrorLogHandler();
                    // The error is written to an XML log under the configured error log path and
                    // to the database before any mail is sent. It is recorded even when no
                    // approver row is found.
                    ObjWorkflowError.nInsertToLog(WebsiteConfig.ErrorLogPath + "Activites Log\\ErrorLog.xml", Name, Ex.Message, Ex.StackTrace, WorkflowInstanceId.ToString());
                    ObjWorkflowError.nInsertErrorToDB(Ex.Message, Name, WorkflowInstanceId.ToString());

                    if (dtLastApprovalBeforeDBActivity.Rows.Count > 0)
                    {
                        // The document is read by reflection from a property named Document on the
                        // workflow found by GetDocumentParent.
                        PropertyInfo prop = documentWorkflow.GetType().GetProperty("Document");
                        MIBERA.Workflow.DocumentBase.IDocument doc = prop.GetValue(documentWorkflow, null) as MIBERA.Workflow.DocumentBase.IDocument;
                        string username = dtLastApprovalBeforeDBActivity.Rows[0]["USERNAME"].ToString();
                        string email = dtLastApprovalBeforeDBActivity.Rows[0]["COMPANY_EMAIL"].ToString();
                        Activities.Workflow.Activities.Notification.Send(email, username, doc, doc.Depositor, NotificationBodyTemplate.ErrorINProcessTemplate, descToshowInMail);

                        // The employee lookup uses the result of the absence check on the
                        // depositor, not the depositor directly.
                        DataTable dt = objDal.GetEmployeeInfo(Workflow.Utility.EmployeeUtility.CheckEmployeeIsAbsent(doc.Depositor));
                        // A depositor with no employee row gets no mail; the administrator still
                        // does.
                        if (dt.Rows.Count > 0)
                        {
                            // A null Email column becomes an empty address instead of the text
                            // form of DBNull.
                            string strMail = dt.Rows[0]["Email"] == DBNull.Value ? string.Empty : dt.Rows[0]["Email"].ToString();
                            string strName = dt.Rows[0]["Name"].ToString();
                            string strUserName = dt.Rows[0]["UserName"].ToString();
                            Activities.Workflow.Activities.Notification.Send(strMail, strUserName, doc, doc.Depositor, NotificationBodyTemplate.ErrorINProcessTemplate, descToshowInMail);
                        }
                        // The administrator mail is skipped when no administrator address is
                        // configured.
                        if (!string.IsNullOrEmpty(MiberaMailMsg.AdministratorEmail))
                        {
                            Activities.Workflow.Activities.Notification.Send(MiberaMailMsg.AdministratorEmail, MiberaMailMsg.AdminUsername, doc, doc.Depositor, NotificationBodyTemplate.ErrorINProcessTemplate, descToshowInMail);
                        }
                    }
                }
                finally
                {
                    // Runs on both success and failure. The connection is null only when the
                    // failure came before the connection was created.
                    if (dataSourceConnection != null)
                    {
                        dataSourceConnection.Close();
                        dataSourceConnection.Dispose();
                    }
                }
            }
            // Raised on every path: after success, after a caught failure, or after a skipped
            // command.
            RaiseEvent(CommandExecutedEvent, this, EventArgs.Empty);
            // A caught exception does not propagate; the failure is reported only through the
            // Faulting status.
            if (isSuccess)
                return ActivityExecutionStatus.Closed;
            else
                return ActivityExecutionStatus.Faulting;
        }
        /// <summary>
        /// The command comes from CreateCommand with the same provider, so the cast matches. Any
        /// provider other than Oracle or SQL Server gives null.
        /// </summary>
        private DbDataAdapter CreateAdapter(DbCommand command)
        {
            switch (this.ConnectionString.DataSourceProvider)
            {
                case DatabaseConfig.ProviderType.Oracle:
                    return new OracleDataAdapter(command as OracleCommand);

                case DatabaseConfig.ProviderType.SQLServer:
                    return new SqlDataAdapter(command as SqlCommand);
            }
            return null;
        }
        /// <summary>
        /// Builds the replacement parameter for one binding. Oracle dates and date-times are parsed
        /// from the value's text with GetExactFormat, other Oracle values get a sized parameter,
        /// and SQL Server takes the value as is. An invalid ConnectionString or an unknown provider
        /// gives null.
        /// </summary>
        private DbParameter GetParamWithValue(WorkflowParameterBinding param, DbType ParamType)
        {
            if (this.ConnectionString.IsValid)
            {
                switch (this.ConnectionString.DataSourceProvider)
                {
                    case DatabaseConfig.ProviderType.Oracle:
                        if (ParamType == DbType.Date)
                        {
                            // An empty value parses to DateTime.MinValue, so a missing date ends
                            // in an exception that Execute's catch logs and mails.
                            if (GetExactFormat(Convert.ToString(param.Value)).Date == DateTime.MinValue.Date)
                            {
                                throw new Exception("DB Activity Param=" + param.ParameterName + " value =" + param.Value.ToString());
                            }
                            return new OracleParameter(param.ParameterName, GetExactFormat(Convert.ToString(param.Value)).Date);
                        }
                        else if (ParamType == DbType.DateTime)
                        {
                            if (GetExactFormat(Convert.ToString(param.Value)) == DateTime.MinValue)
                            {
                                throw new Exception("DB Activity Param=" + param.ParameterName + " value =" + param.Value.ToString());
                            }
                            return new OracleParameter(param.ParameterName, GetExactFormat(Convert.ToString(param.Value)));
                        }
                        else
                        {
                            OracleParameter oraParam = new OracleParameter(param.ParameterName, param.Value);
                            // A size of at least 1000 is set on every other Oracle parameter so
                            // output and variable-length values have a buffer; a longer value
                            // gets its own length, so it is not cut.
                            oraParam.Size = Math.Max(1000, Convert.ToString(param.Value).Length);
                            return oraParam;
                        }
                    case DatabaseConfig.ProviderType.SQLServer:
                        return new SqlParameter(param.ParameterName, param.Value);
                }

            }
            return null;
        }
        /// <summary>
        /// Parses a fixed layout: two digits at offset 0, two at offset 3 and four at offset 6.
        /// Separators are skipped by position and anything after the year is ignored. Under
        /// MM/dd/yyyy the first pair is the month, otherwise it is the day. For example, pairs 12
        /// and 31 give month 12 and day 31 under MM/dd/yyyy. Text shorter than ten characters, or
        /// fields that are not numbers, throw.
        /// </summary>
        private DateTime GetExactFormat(string sValue)
        {
            if (string.IsNullOrEmpty(sValue))
            {
                return default(DateTime);
            }
            Int32 iDay = Convert.ToInt32(sValue.Substring(0, 2));
            Int32 iMonth = Convert.ToInt32(sValue.Substring(3, 2));
            Int32 iYear = Convert.ToInt32(sValue.Substring(6, 4));
            System.Globalization.CultureInfo ct;
            if (ActivitiesConfig.DateFormat == "MM/dd/yyyy")
            {
                ct = new System.Globalization.CultureInfo("en-us");
                // The variables are named for day-first order, so under MM/dd/yyyy iDay holds the
                // month and is passed in the month position.
                return new DateTime(iYear, iDay, iMonth, ct.Calendar);
            }
            else
            {
                ct = new System.Globalization.CultureInfo("en-gb");
                return new DateTime(iYear, iMonth, iDay, ct.Calendar);
            }
        }
        /// <summary>
        /// Only builds the connection; it does not open it. The provider is read from the argument,
        /// while the validity check and the text come from this.ConnectionString. Execute passes
        /// that same object, so the two agree.
        /// </summary>
        private DbConnection CreateConnection(ConnectionString connectionString)
        {
            if (this.ConnectionString.IsValid)
            {
                switch (connectionString.DataSourceProvider)
                {
                    case DatabaseConfig.ProviderType.Oracle:
                        return new OracleConnection(this.ConnectionString.ConnectionStringText);
                    case DatabaseConfig.ProviderType.SQLServer:
                        return new SqlConnection(this.ConnectionString.ConnectionStringText);
                }
            }
            return null;
        }
        /// <summary>
        /// Uses the commandText field directly; Execute has already trimmed it through CommandText
        /// before calling this.
        /// </summary>
        internal DbCommand CreateCommand()
        {
            DbCommand command = null;
            switch (this.ConnectionString.DataSourceProvider)
            {
                case DatabaseConfig.ProviderType.Oracle:
                    command = new OracleCommand(this.commandText);
                    command.CommandType = this.CommandType;
                    break;
                case DatabaseConfig.ProviderType.SQLServer:
                    command = new SqlCommand(this.commandText);
                    command.CommandType = this.CommandType;
                    break;
            }
            return command;
        }
        #region " CommandText Property "
        /// <summary>
        /// CommandText, CommandType and SourceTable are plain fields, not dependency properties, so
        /// unlike ConnectionString they cannot be bound to other activities' values.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
        Browsable(true),
        TypeConverter(typeof(CommandTextConverter)),
        Category("Database"),
        Description("The Transact-Oracle statement or stored procedure to execute at the data source."),
        ValidationOption(ValidationOption.Required)]
        public string CommandText
        {
            get { return commandText; }
            set { commandText = value; }
        }
        private string commandText;
        #endregion
        #region " CommandType Property "
        /// <summary>
        /// DefaultValue only tells the designer when to leave the value out of serialization; the
        /// constructor is what actually sets StoredProcedure.
        /// </summary>
        [Category("Database"),
        Description("Specifies how a command string is interpreted."),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
        Browsable(true),
        DefaultValue(CommandType.StoredProcedure),
        ValidationOption(ValidationOption.Required)]
        public CommandType CommandType
        {
            get { return commandType; }
            set { commandType = value; }
        }
        private CommandType commandType;
        #endregion
        /// <summary>
        /// Registered as a dependency property so the value can be bound; the validator accepts a
        /// binding in place of a valid value.
        /// </summary>
        public static DependencyProperty ConnectionStringProperty = DependencyProperty.Register("ConnectionString", typeof(Data.ConnectionString), typeof(DatabaseActivity));

        [Category("Database"),
        ValidationOption(ValidationOption.Required),
        Editor(typeof(ConnectionStringEditor), typeof(UITypeEditor)),
        Description("The string used to open a Server database."),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
        Browsable(true)]
        public MIBERA.Workflow.Data.ConnectionString ConnectionString
        {
            get
            {
                return (MIBERA.Workflow.Data.ConnectionString)base.GetValue(ConnectionStringProperty);
            }
            set
            {
                base.SetValue(ConnectionStringProperty, value);
            }
        }
        /// <summary>
        /// Not browsable, so the value comes from a binding, from code, or from Execute creating it
        /// on the first run.
        /// </summary>
        public static DependencyProperty DataSetProperty = DependencyProperty.Register("DataSet", typeof(System.Data.DataSet), typeof(DatabaseActivity));

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
        Category("Database"),
        Browsable(false),
        Description("The data retrieved from a data source."),
        ValidationOption(ValidationOption.Optional)]
        public DataSet DataSet
        {
            get
            {
                return (DataSet)base.GetValue(DataSetProperty);
            }
            set
            {
                base.SetValue(DataSetProperty, value);
            }
        }
        /// <summary>
        /// True makes Execute fill DataSet through an adapter. False runs ExecuteNonQuery, although
        /// Execute still creates an empty DataSet when none exists.
        /// </summary>
        public static DependencyProperty ExecuteDatasetProperty = DependencyProperty.Register("ExecuteDataset", typeof(System.Boolean), typeof(DatabaseActivity));

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
        Browsable(false),
        Category("Database"),
        Description("Specifies whether the activity executes command that returns rows."),
        ValidationOption(ValidationOption.Optional),
        DefaultValue(true)]
        public bool ExecuteDataset
        {
            get
            {
                return (bool)base.GetValue(ExecuteDatasetProperty);
            }
            set
            {
                base.SetValue(ExecuteDatasetProperty, value);
            }
        }
        #region " Parameter Property "

        /// <summary>
        /// The collection instance is attached once in the constructor. Content serialization
        /// writes its items, not the collection object itself.
        /// </summary>
        public static DependencyProperty ParameterBindingsProperty = DependencyProperty.Register("ParameterBindings", typeof(WorkflowParameterBindingCollection), typeof(DatabaseActivity), new PropertyMetadata(DependencyPropertyOptions.ReadOnly | DependencyPropertyOptions.NonSerialized));
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
        Browsable(false)]
        public WorkflowParameterBindingCollection ParameterBindings
        {
            get
            {
                return this.GetValue(ParameterBindingsProperty) as WorkflowParameterBindingCollection;
            }
        }
        #endregion
        /// <summary>
        /// Set only after a successful Fill or ExecuteNonQuery; a failed or skipped run leaves the
        /// previous count.
        /// </summary>
        public static DependencyProperty RowsAffectedProperty = DependencyProperty.Register("RowsAffected", typeof(int), typeof(DatabaseActivity));
        [ValidationOption(ValidationOption.Optional),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
        Browsable(false),
        Category("Database"),
        Description("The number of rows affected. ")]
        public int RowsAffected
        {
            get
            {
                return (int)base.GetValue(RowsAffectedProperty);
            }
            set
            {
                base.SetValue(RowsAffectedProperty, value);
            }
        }
        #region " SourceTable Property "
        /// <summary>
        /// Used only in dataset mode; a null or empty name makes Fill use its default table names.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
        Browsable(false),
        Category("Database"),
        Description("The name of the source table to use for table mapping."),
        ValidationOption(ValidationOption.Optional),
        TypeConverter(typeof(SourceTableConverter))]
        public string SourceTable
        {
            get { return sourceTable; }
            set { sourceTable = value; }
        }
        private string sourceTable;
        #endregion
        #region " CommandExecuting Event "
        /// <summary>
        /// Handlers are stored on the activity through AddHandler, and Execute invokes them through
        /// RaiseEvent with empty event arguments.
        /// </summary>
        public static DependencyProperty CommandExecutingEvent = DependencyProperty.Register("CommandExecuting", typeof(EventHandler), typeof(DatabaseActivity));
        [Browsable(false),
        MergableProperty(false),
        Category("Handlers"),
        Description("Event fires before the command executes.")]
        public event EventHandler CommandExecuting
        {
            add
            {
                base.AddHandler(CommandExecutingEvent, value);
            }
            remove
            {
                base.RemoveHandler(CommandExecutingEvent, value);
            }
        }
        #endregion
        #region " CommandExecuted Event "
        public static DependencyProperty CommandExecutedEvent = DependencyProperty.Register("CommandExecuted", typeof(EventHandler), typeof(DatabaseActivity));

        [Category("Handlers"),
        MergableProperty(false),
        Browsable(false),
        Description("Event fires after the command executes.")]
        public event EventHandler CommandExecuted
        {
            add
            {
                base.AddHandler(CommandExecutedEvent, value);
            }
            remove
            {
                base.RemoveHandler(CommandExecutedEvent, value);
            }
        }

        #endregion
        /// <summary>
        /// The Name set here is what the error log and the error database use to identify the
        /// activity, unless it is changed.
        /// </summary>
        private void InitializeComponent()
        {
            this.Name = "DatabaseActivity";
        }
    }

}
