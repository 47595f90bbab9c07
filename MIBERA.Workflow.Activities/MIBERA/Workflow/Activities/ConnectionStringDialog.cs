/*
 * Lets a user build, test and store a database connection string for SQL Server or Oracle through
 * a form. One connection string builder per provider holds the parts. Each text box and the
 * database list writes its keyword into the builder of the selected provider, and the
 * ConnectionString property mirrors the result into the read-only text box. Picking a stored entry
 * loads its text into the builder and fills the boxes back from it. On Ok the current string is
 * written to the connection strings config file under a name built from user and server. init runs
 * after InitializeComponent because it binds the controls the designer creates.
 */
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Windows.Forms;

using MIBERA.Workflow.Configuration;
using MIBERA.Workflow.Data;
using MIBERA.Workflow.Utility;

using Oracle.DataAccess.Client;

using SQLServerConnection = System.Data.SqlClient.SqlConnection;
using SQLServerConnectionStringBuilder = System.Data.SqlClient.SqlConnectionStringBuilder;

namespace MIBERA.Workflow.Activities
{
    public partial class ConnectionStringDialog : Form
    {        
        /// <summary>
        /// Keywords used with the builders' indexers: SQL Server and Oracle name the server
        /// differently, and only SQL Server gets a database keyword.
        /// </summary>
        private const string SQL_SERVER_NAME_KEYWORD = "Server";
        private const string ORACLE_SERVER_NAME_KEYWORD = "Data Source";
        private const string USER_NAME_KEYWORD = "User Id";
        private const string PASSWORD_KEYWORD = "Password";
        private const string SQL_DATABASE_KEYWORD = "Database";
        /// <summary>
        /// Written as a UTF-8 file with a byte order mark when the config file or its folder is
        /// missing, so fillExistingConnections has a file with an empty connectionStrings section
        /// to open.
        /// </summary>
        private const string CONFIG_EMPTY_TEMPLATE = "<?xml version=\"1.0\" encoding=\"utf-8\" ?>\r\n" +
                                               "<configuration>\r\n" +
                                               "    <connectionStrings>\r\n" +
                                               "        <clear />\r\n" +
                                               "    </connectionStrings>\r\n" +
                                               "</configuration>";
        
        /// <summary>
        /// Created in init and never replaced. Keeping one builder per provider stores each
        /// provider's edits apart, and every read or write of ConnectionString goes to the builder
        /// for SelectedDataSourceType.
        /// </summary>
        private Dictionary<DatabaseConfig.ProviderType, System.Data.Common.DbConnectionStringBuilder> connectionStringsBuilders;
        /// <summary>
        /// Bound to ddlConnectionList. Index 0 is a blank placeholder, so the indexes here match
        /// the combo box's SelectedIndex.
        /// </summary>
        List<ConnectionString> connectionStringDataSource = null;
        /// <summary>
        /// Bound to ddlDataSourceType, whose ValueMember makes SelectedValue the provider enum.
        /// </summary>
        List<DataSource> dataSourceList = null;
        
        #region Constructors and Private methods

        public ConnectionStringDialog()
        {
            InitializeComponent();
            init();
        }

        /// <summary>
        /// Runs only when the entry IsValid. The provider is selected before ConnectionString is
        /// set because the setter writes to the builder of the selected provider; the boxes are
        /// then filled from that builder.
        /// </summary>
        public ConnectionStringDialog(ConnectionString dbConnectionString)
        {
            InitializeComponent();
            init();

            if (dbConnectionString.IsValid)
            {
                ddlConnectionList.SelectedValue = dbConnectionString.ConnectionStringText;
                ddlDataSourceType.SelectedValue = dbConnectionString.DataSourceProvider;
                ConnectionString = dbConnectionString.ConnectionStringText;

                applySettings(dbConnectionString.DataSourceProvider);
            }
        }
        
        private void ConnectionStringDialog_Load(object sender, System.EventArgs e)
        {
        }
      
        #endregion

        #region Public Properties
        
        /// <summary>
        /// With no selection, SelectedValue is null and Convert.ToInt16 turns it into 0, the enum's
        /// default value. Callers test for that value before using the result.
        /// </summary>
        public DatabaseConfig.ProviderType SelectedDataSourceType
        {
            get
            {
                return (DatabaseConfig.ProviderType)System.Convert.ToInt16(ddlDataSourceType.SelectedValue);
            }
        }

        /// <summary>
        /// The getter returns the selected builder's normalized text. The setter parses the value
        /// into that builder, which can throw on a malformed string, and shows the raw value in the
        /// read-only box.
        /// </summary>
        public string ConnectionString
        {
            get
            {
                return connectionStringsBuilders[SelectedDataSourceType].ConnectionString;
            }

            set
            {
                connectionStringsBuilders[SelectedDataSourceType].ConnectionString = value;
                txtConnectionString.Text = value;
            }
        }

        #endregion

        #region Private Methods

        #region UI Events

        /// <summary>
        /// The builders must exist first because the handlers reached while the lists are bound use
        /// them. The config file must exist before fillExistingConnections opens it.
        /// </summary>
        private void init()
        {
            connectionStringsBuilders = new Dictionary<DatabaseConfig.ProviderType, System.Data.Common.DbConnectionStringBuilder>();
            createConnectionStringsBuilders();

            FileInfo fiConfig = new FileInfo(ActivitiesConfig.ConnectionStringsConfigFilePath);

            if (!fiConfig.Directory.Exists || !fiConfig.Exists)
            {
                createConfigFile(fiConfig);
            }

            fillExistingConnections();
            fillDatasourceType();
        }

        /// <summary>
        /// Replaces the designer's fixed string items with bound DataSource objects, so
        /// SelectedValue yields the provider enum instead of a display string.
        /// </summary>
        private void fillDatasourceType()
        {
            dataSourceList = new List<DataSource>();
            dataSourceList.Add(new DataSource("Oracle Database (OracleClient)", DatabaseConfig.ProviderType.Oracle));
            dataSourceList.Add(new DataSource("Microsoft SQL Server (SqlClient)", DatabaseConfig.ProviderType.SQLServer));

            ddlDataSourceType.Items.Clear();
            ddlDataSourceType.DisplayMember = "Name";
            ddlDataSourceType.ValueMember = "DataSourceType";
            ddlDataSourceType.DataSource = dataSourceList;
        }

        /// <summary>
        /// With no stored entries it returns early and leaves the list unbound and empty. Otherwise
        /// a blank entry goes first; for example, two stored strings give three items, and
        /// SelectedIndex 2 maps to the second stored one.
        /// </summary>
        private void fillExistingConnections()
        { 
            connectionStringDataSource = new List<ConnectionString>();
            ddlConnectionList.Items.Clear();
        
            Utility.Configuration configuration = ConfigurationUtility.OpenConfiguration(ActivitiesConfig.ConnectionStringsConfigFilePath);

            if(configuration.ConnectionStrings.Count == 0) return;

            connectionStringDataSource.Add(new ConnectionString());
            for (int i = 0; i < configuration.ConnectionStrings.Count; i++)
            {
                connectionStringDataSource.Add(new ConnectionString(configuration.ConnectionStrings[i].Name, configuration.ConnectionStrings[i].ConnectionStringText, configuration.ConnectionStrings[i].DataSourceProvider ));
            }

            ddlConnectionList.DisplayMember = "Name";
            ddlConnectionList.ValueMember = "ConnectionStringText";
            ddlConnectionList.DataSource = connectionStringDataSource;
        }

        /// <summary>
        /// Copies server, user and password from the provider's builder into the boxes, plus the
        /// database name for SQL Server; the database group is visible only for SQL Server. Setting
        /// the boxes fires their TextChanged handlers, which write the same values back to the
        /// selected builder.
        /// </summary>
        private void applySettings(DatabaseConfig.ProviderType dbType)
        {
            switch (dbType)
            {
                case DatabaseConfig.ProviderType.SQLServer:
                    gbConnectToDatabase.Visible = true;

                    txtServerName.Text = connectionStringsBuilders[dbType][SQL_SERVER_NAME_KEYWORD].ToString();
                    txtUsername.Text = connectionStringsBuilders[dbType][USER_NAME_KEYWORD].ToString();
                    txtPassword.Text = connectionStringsBuilders[dbType][PASSWORD_KEYWORD].ToString();
                    ddlDatabaseName.Text = connectionStringsBuilders[dbType][SQL_DATABASE_KEYWORD].ToString();
                    break;

                case DatabaseConfig.ProviderType.Oracle:
                    gbConnectToDatabase.Visible = false;
                    
					txtServerName.Text = connectionStringsBuilders[dbType][ORACLE_SERVER_NAME_KEYWORD].ToString();
                    txtUsername.Text = connectionStringsBuilders[dbType][USER_NAME_KEYWORD].ToString();
                    txtPassword.Text = connectionStringsBuilders[dbType][PASSWORD_KEYWORD].ToString();
                    break;
            }
        }

        #endregion
        #region Methods
        
        /// <summary>
        /// CreateDirectory does nothing if the folder is already there. The file is overwritten
        /// with the template, the stream is flushed and closed in finally either way, and any
        /// failure still reaches the caller.
        /// </summary>
        private void  createConfigFile(FileInfo fileInfo)
        {
            Directory.CreateDirectory(fileInfo.DirectoryName);
            FileStream fs = null;
            try
            {
                fs = fileInfo.Create();
                byte[] text = new UTF8Encoding(true).GetBytes(CONFIG_EMPTY_TEMPLATE);
                fs.Write(text, 0, text.Length);
            }
            catch
            {
                throw;
            }
            finally
            {
                if (fs != null)
                {
                    fs.Flush();
                    fs.Close();
                    fs.Dispose();
                }
            }
        }
        
        /// <summary>
        /// Seeds both builders with placeholder values, so every keyword applySettings reads is
        /// present from the start.
        /// </summary>
        private void createConnectionStringsBuilders()
        {
            connectionStringsBuilders.Add(DatabaseConfig.ProviderType.Oracle, new OracleConnectionStringBuilder("Data Source=local;User ID=user;Password=pass;Persist Security Info=True;"));
            connectionStringsBuilders.Add(DatabaseConfig.ProviderType.SQLServer, new SQLServerConnectionStringBuilder("Server=local;User Id=user;Password=pass" ));
        }

        /// <summary>
        /// The entry is named user/server, or ANONYMOUS/server when the user box is empty; for
        /// example, user sa and server db01 give sa/db01. The loop overwrites every stored entry
        /// with that exact, case-sensitive name, and the entry is appended only if none matched.
        /// Unboxing SelectedValue throws if no provider is selected.
        /// </summary>
        private void saveConnectionString()
        {
            Utility.Configuration configuration = ConfigurationUtility.OpenConfiguration(ActivitiesConfig.ConnectionStringsConfigFilePath);

            ConnectionString newItem = new ConnectionString(string.Format("{0}/{1}", string.IsNullOrEmpty(txtUsername.Text) ? "ANONYMOUS" : txtUsername.Text, txtServerName.Text), ConnectionString, (DatabaseConfig.ProviderType)ddlDataSourceType.SelectedValue);

            bool updated = false;
            for (int i = 0; i < configuration.ConnectionStrings.Count; i++)
            {
                if (string.Equals(newItem.Name, configuration.ConnectionStrings[i].Name ))
                {
                    configuration.ConnectionStrings[i] = newItem;
                    updated = true;
                }
            }

            if (!updated)
            {
                configuration.ConnectionStrings.Add(newItem);
            }

            configuration.Save();
        }

        /// <summary>
        /// Queries the server only when server, user and password are all filled and SQL Server is
        /// selected. Otherwise, or if the query fails, the database list stays as it was. The query
        /// uses the current builder text, so a database already chosen is part of it.
        /// </summary>
        private void fillSqlDatabaseNames()
        {
            string serverName = txtServerName.Text;
            string userName = txtUsername.Text;
            string password = txtPassword.Text;

			if (!string.IsNullOrEmpty(serverName) &&
				!string.IsNullOrEmpty(userName) &&
				!string.IsNullOrEmpty(password) &&
				SelectedDataSourceType == DatabaseConfig.ProviderType.SQLServer)
			{
                DataTable table = null;
                if (ConnectionUtility.GetSqlServerUserDatabases(ref table, ConnectionString))
                {
                    ddlDatabaseName.Items.Clear();

                    // The table is the SqlClient Databases schema collection; its database_name
                    // column is used both for display and as the value.
                    ddlDatabaseName.DisplayMember = "database_name";
                    ddlDatabaseName.ValueMember = "database_name";
                    ddlDatabaseName.DataSource = table;
                }
            }
        }

        /// <summary>
        /// Returns both builders and the three boxes to the placeholder values, and empties the
        /// database list so the next mouse-down queries again. Changing the boxes runs the
        /// TextChanged handlers, which rewrite those keys in the selected builder and refresh the
        /// displayed string.
        /// </summary>
        private void resetUI()
        {
            ddlDatabaseName.DataSource = null;
            ddlDatabaseName.Items.Clear();
            connectionStringsBuilders[DatabaseConfig.ProviderType.Oracle].ConnectionString = "Data Source=local;User ID=user;Password=pass;Persist Security Info=True";           
            connectionStringsBuilders[DatabaseConfig.ProviderType.SQLServer].ConnectionString = "Server=local;User Id=user;Password=pass";
            txtServerName.Text = "local";
            txtUsername.Text = "user";
            txtPassword.Text = "pass";
        }
        
        #endregion
        #region Events

        /// <summary>
        /// The string is saved before closing, so the file is already updated when the caller sees
        /// OK.
        /// </summary>
        private void btnOk_Click(object sender, System.EventArgs e)
        {
            DialogResult = DialogResult.OK;
            
            saveConnectionString();

            Close();
        }

        private void btnCancel_Click(object sender, System.EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// TestConnection either returns true or throws. The message shows the inner exception's
        /// text in preference to the outer one.
        /// </summary>
        private void btnTestConnection_Click(object sender, System.EventArgs e)
        {
            DatabaseConfig.ProviderType type = SelectedDataSourceType;
            try
            {
                if (ConnectionUtility.TestConnection(type, ConnectionString))
                    MessageBox.Show("Connection successful!", "Test Connection");
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.InnerException == null ? ex.Message : ex.InnerException.Message, "Unable to open connection");
            }
        }

        /// <summary>
        /// Skips the zero value seen while the list has no selection. applySettings loads the boxes
        /// from the new provider's builder, but resetUI then returns both builders and the boxes to
        /// the placeholders, so a provider switch always starts from local/user/pass.
        /// </summary>
        private void ddlDataSourceType_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            DatabaseConfig.ProviderType type = SelectedDataSourceType;

            if(type==default(DatabaseConfig.ProviderType))
                return;

            applySettings(type);
            ConnectionString = connectionStringsBuilders[type].ConnectionString;

            resetUI();
        }

        /// <summary>
        /// Always edits the SQL Server builder, since only SQL Server shows this list. An empty
        /// name removes the Database keyword instead of leaving an empty entry.
        /// </summary>
        private void ddlDatabaseName_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            string keyWord = SQL_DATABASE_KEYWORD;
            string value = ddlDatabaseName.Text;
            if(!string.IsNullOrEmpty(value))
                connectionStringsBuilders[DatabaseConfig.ProviderType.SQLServer][keyWord] = value;
            else
                connectionStringsBuilders[DatabaseConfig.ProviderType.SQLServer].Remove(keyWord);

            ConnectionString = connectionStringsBuilders[DatabaseConfig.ProviderType.SQLServer].ConnectionString;
        }

        /// <summary>
        /// Database names are fetched only on a mouse-down while the list is empty, and kept until
        /// resetUI clears it.
        /// </summary>
        private void ddlDatabaseName_MouseDown(object sender, MouseEventArgs e)
        {
            if (ddlDatabaseName.Items.Count == 0)
                fillSqlDatabaseNames();
        }

        /// <summary>
        /// The check on ddlDataSourceType skips this while the provider list is still unbound
        /// during init. The provider is set before ConnectionString because the setter writes to
        /// the selected builder. The provider is read from connectionStringDataSource at the same
        /// index; the placeholder keeps those indexes aligned.
        /// </summary>
        private void ddlConnectionList_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (ddlConnectionList.SelectedValue != null && ddlConnectionList.SelectedIndex != 0 && ddlDataSourceType.SelectedValue != null)
            {
                //Set connection String
                string value = ddlConnectionList.SelectedValue.ToString();
                
                DatabaseConfig.ProviderType provider = connectionStringDataSource[ddlConnectionList.SelectedIndex].DataSourceProvider;
                ddlDataSourceType.SelectedValue = provider;
                ConnectionString = value;
                applySettings(SelectedDataSourceType);
                
            }
            else if (ddlConnectionList.SelectedIndex == 0)
            {
                // Index 0 is the blank placeholder, so choosing it puts the form back to the
                // placeholder values.
                resetUI();
            }
        }

        /// <summary>
        /// Returns on any provider other than SQL Server or Oracle. A non-empty value sets the
        /// provider's server keyword, and an empty one removes it so no empty entry remains; the
        /// result is then echoed through ConnectionString.
        /// </summary>
        private void txtSeverName_TextChanged(object sender, System.EventArgs e)
        {
            string keyWord = string.Empty;
            string value = txtServerName.Text;
            DatabaseConfig.ProviderType provider = SelectedDataSourceType;
            switch (provider)
            {
                case DatabaseConfig.ProviderType.SQLServer:
                    keyWord = SQL_SERVER_NAME_KEYWORD;
                    break;
                case DatabaseConfig.ProviderType.Oracle:
                    keyWord = ORACLE_SERVER_NAME_KEYWORD;
                    break;
                default:
                    return;
            }

            if (!string.IsNullOrEmpty(value))
                connectionStringsBuilders[provider][keyWord] = value;
            else
                connectionStringsBuilders[provider].Remove(keyWord);

            ConnectionString = connectionStringsBuilders[provider].ConnectionString;
        }

        /// <summary>
        /// Same pattern as the server box; both providers use the User Id keyword.
        /// </summary>
        private void txtUsername_TextChanged(object sender, System.EventArgs e)
        {
            string keyWord = string.Empty;
            string value = txtUsername.Text;
            DatabaseConfig.ProviderType provider = SelectedDataSourceType;
            switch (provider)
            {
                case DatabaseConfig.ProviderType.SQLServer:
                    keyWord = USER_NAME_KEYWORD;
                    break;
                case DatabaseConfig.ProviderType.Oracle:
                    keyWord = USER_NAME_KEYWORD;
                    break;
                default:
                    return;
            }

            if (!string.IsNullOrEmpty(value))
                connectionStringsBuilders[provider][keyWord] = value;
            else
                connectionStringsBuilders[provider].Remove(keyWord);

            ConnectionString = connectionStringsBuilders[provider].ConnectionString;
        }

        /// <summary>
        /// Same pattern as the server box; both providers use the Password keyword.
        /// </summary>
        private void txtPassword_TextChanged(object sender, System.EventArgs e)
        {
            string keyWord = string.Empty;
            string value = txtPassword.Text;
            DatabaseConfig.ProviderType provider = SelectedDataSourceType;
            switch (provider)
            {
                case DatabaseConfig.ProviderType.SQLServer:
                    keyWord = PASSWORD_KEYWORD;
                    break;
                case DatabaseConfig.ProviderType.Oracle:
                    keyWord = PASSWORD_KEYWORD;
                    break;
                default:
                    return;
            }

            if (!string.IsNullOrEmpty(value))
                connectionStringsBuilders[provider][keyWord] = value;
            else
                connectionStringsBuilders[provider].Remove(keyWord);

            ConnectionString = connectionStringsBuilders[provider].ConnectionString;
        }

        private void TextBox_Leave(object sender, System.EventArgs e)
        {

        }
        #endregion
        #endregion
    }
}
