namespace MIBERA.Workflow.Activities
{
    partial class ConnectionStringDialog
    {        
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.ComboBox ddlDataSourceType;
        private System.Windows.Forms.Label lblDataSource;
        private System.Windows.Forms.Label lblServerName;
        private System.Windows.Forms.TextBox txtServerName;
        private System.Windows.Forms.GroupBox gbSqlServerSettings;
        private System.Windows.Forms.TextBox txtUsername;
        private System.Windows.Forms.Label lblUserName;
        private System.Windows.Forms.TextBox txtPassword;
        private System.Windows.Forms.Label lblPassword;
        private System.Windows.Forms.GroupBox gbConnectToDatabase;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox ddlDatabaseName;
        private System.Windows.Forms.Button btnTestConnection;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox ddlConnectionList;
        private System.Windows.Forms.TextBox txtConnectionString;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.ddlDataSourceType = new System.Windows.Forms.ComboBox();
            this.lblDataSource = new System.Windows.Forms.Label();
            this.lblServerName = new System.Windows.Forms.Label();
            this.txtServerName = new System.Windows.Forms.TextBox();
            this.gbSqlServerSettings = new System.Windows.Forms.GroupBox();
            this.txtPassword = new System.Windows.Forms.TextBox();
            this.lblPassword = new System.Windows.Forms.Label();
            this.txtUsername = new System.Windows.Forms.TextBox();
            this.lblUserName = new System.Windows.Forms.Label();
            this.gbConnectToDatabase = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.ddlDatabaseName = new System.Windows.Forms.ComboBox();
            this.btnTestConnection = new System.Windows.Forms.Button();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.ddlConnectionList = new System.Windows.Forms.ComboBox();
            this.txtConnectionString = new System.Windows.Forms.TextBox();
            this.gbSqlServerSettings.SuspendLayout();
            this.gbConnectToDatabase.SuspendLayout();
            this.SuspendLayout();
            // 
            // ddlDataSourceType
            // 
            this.ddlDataSourceType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlDataSourceType.FormattingEnabled = true;
            this.ddlDataSourceType.Items.AddRange(new object[] {
            "Microsoft SQL Server (SqlClient)",
            "Oracle Database (OracleClient)"});
            this.ddlDataSourceType.Location = new System.Drawing.Point(12, 78);
            this.ddlDataSourceType.Name = "ddlDataSourceType";
            this.ddlDataSourceType.Size = new System.Drawing.Size(280, 21);
            this.ddlDataSourceType.TabIndex = 0;
            this.ddlDataSourceType.SelectedIndexChanged += new System.EventHandler(this.ddlDataSourceType_SelectedIndexChanged);
            // 
            // lblDataSource
            // 
            this.lblDataSource.AutoSize = true;
            this.lblDataSource.Location = new System.Drawing.Point(12, 60);
            this.lblDataSource.Name = "lblDataSource";
            this.lblDataSource.Size = new System.Drawing.Size(70, 13);
            this.lblDataSource.TabIndex = 1;
            this.lblDataSource.Text = "Data Source:";
            // 
            // lblServerName
            // 
            this.lblServerName.AutoSize = true;
            this.lblServerName.Location = new System.Drawing.Point(12, 102);
            this.lblServerName.Name = "lblServerName";
            this.lblServerName.Size = new System.Drawing.Size(73, 13);
            this.lblServerName.TabIndex = 2;
            this.lblServerName.Text = "Server Name:";
            // 
            // txtServerName
            // 
            this.txtServerName.Location = new System.Drawing.Point(12, 120);
            this.txtServerName.Name = "txtServerName";
            this.txtServerName.Size = new System.Drawing.Size(280, 20);
            this.txtServerName.TabIndex = 3;
            this.txtServerName.TextChanged += new System.EventHandler(this.txtSeverName_TextChanged);
            this.txtServerName.Leave += new System.EventHandler(this.TextBox_Leave);
            // 
            // gbSqlServerSettings
            // 
            this.gbSqlServerSettings.Controls.Add(this.txtPassword);
            this.gbSqlServerSettings.Controls.Add(this.lblPassword);
            this.gbSqlServerSettings.Controls.Add(this.txtUsername);
            this.gbSqlServerSettings.Controls.Add(this.lblUserName);
            this.gbSqlServerSettings.Location = new System.Drawing.Point(12, 146);
            this.gbSqlServerSettings.Name = "gbSqlServerSettings";
            this.gbSqlServerSettings.Size = new System.Drawing.Size(280, 114);
            this.gbSqlServerSettings.TabIndex = 4;
            this.gbSqlServerSettings.TabStop = false;
            this.gbSqlServerSettings.Text = "Log on to the Server";
            // 
            // txtPassword
            // 
            this.txtPassword.Location = new System.Drawing.Point(6, 83);
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.PasswordChar = '●';
            this.txtPassword.Size = new System.Drawing.Size(268, 20);
            this.txtPassword.TabIndex = 3;
            this.txtPassword.TextChanged += new System.EventHandler(this.txtPassword_TextChanged);
            this.txtPassword.Leave += new System.EventHandler(this.TextBox_Leave);
            // 
            // lblPassword
            // 
            this.lblPassword.AutoSize = true;
            this.lblPassword.Location = new System.Drawing.Point(7, 67);
            this.lblPassword.Name = "lblPassword";
            this.lblPassword.Size = new System.Drawing.Size(57, 13);
            this.lblPassword.TabIndex = 2;
            this.lblPassword.Text = "Password:";
            // 
            // txtUsername
            // 
            this.txtUsername.Location = new System.Drawing.Point(6, 40);
            this.txtUsername.Name = "txtUsername";
            this.txtUsername.Size = new System.Drawing.Size(268, 20);
            this.txtUsername.TabIndex = 1;
            this.txtUsername.TextChanged += new System.EventHandler(this.txtUsername_TextChanged);
            this.txtUsername.Leave += new System.EventHandler(this.TextBox_Leave);
            // 
            // lblUserName
            // 
            this.lblUserName.AutoSize = true;
            this.lblUserName.Location = new System.Drawing.Point(6, 24);
            this.lblUserName.Name = "lblUserName";
            this.lblUserName.Size = new System.Drawing.Size(59, 13);
            this.lblUserName.TabIndex = 0;
            this.lblUserName.Text = "Username:";
            // 
            // gbConnectToDatabase
            // 
            this.gbConnectToDatabase.Controls.Add(this.label1);
            this.gbConnectToDatabase.Controls.Add(this.ddlDatabaseName);
            this.gbConnectToDatabase.Location = new System.Drawing.Point(12, 266);
            this.gbConnectToDatabase.Name = "gbConnectToDatabase";
            this.gbConnectToDatabase.Size = new System.Drawing.Size(280, 72);
            this.gbConnectToDatabase.TabIndex = 5;
            this.gbConnectToDatabase.TabStop = false;
            this.gbConnectToDatabase.Text = "Connect to a Database";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(7, 26);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(87, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Database Name:";
            // 
            // ddlDatabaseName
            // 
            this.ddlDatabaseName.DropDownHeight = 90;
            this.ddlDatabaseName.FormattingEnabled = true;
            this.ddlDatabaseName.IntegralHeight = false;
            this.ddlDatabaseName.Location = new System.Drawing.Point(6, 44);
            this.ddlDatabaseName.Name = "ddlDatabaseName";
            this.ddlDatabaseName.Size = new System.Drawing.Size(268, 21);
            this.ddlDatabaseName.TabIndex = 0;
            this.ddlDatabaseName.SelectedIndexChanged += new System.EventHandler(this.ddlDatabaseName_SelectedIndexChanged);
            this.ddlDatabaseName.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ddlDatabaseName_MouseDown);
            // 
            // btnTestConnection
            // 
            this.btnTestConnection.Location = new System.Drawing.Point(12, 370);
            this.btnTestConnection.Name = "btnTestConnection";
            this.btnTestConnection.Size = new System.Drawing.Size(94, 23);
            this.btnTestConnection.TabIndex = 6;
            this.btnTestConnection.Text = "Test Connection";
            this.btnTestConnection.UseVisualStyleBackColor = true;
            this.btnTestConnection.Click += new System.EventHandler(this.btnTestConnection_Click);
            // 
            // btnOk
            // 
            this.btnOk.Location = new System.Drawing.Point(136, 370);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 7;
            this.btnOk.Text = "Ok";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(217, 370);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 8;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 9);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(110, 13);
            this.label2.TabIndex = 9;
            this.label2.Text = "Existing Connections:";
            // 
            // ddlConnectionList
            // 
            this.ddlConnectionList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlConnectionList.FormattingEnabled = true;
            this.ddlConnectionList.Location = new System.Drawing.Point(12, 25);
            this.ddlConnectionList.Name = "ddlConnectionList";
            this.ddlConnectionList.Size = new System.Drawing.Size(280, 21);
            this.ddlConnectionList.TabIndex = 10;
            this.ddlConnectionList.SelectedIndexChanged += new System.EventHandler(this.ddlConnectionList_SelectedIndexChanged);
            // 
            // txtConnectionString
            // 
            this.txtConnectionString.Location = new System.Drawing.Point(12, 344);
            this.txtConnectionString.Name = "txtConnectionString";
            this.txtConnectionString.ReadOnly = true;
            this.txtConnectionString.Size = new System.Drawing.Size(280, 20);
            this.txtConnectionString.TabIndex = 11;
            // 
            // ConnectionStringDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(309, 401);
            this.Controls.Add(this.txtConnectionString);
            this.Controls.Add(this.ddlConnectionList);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnTestConnection);
            this.Controls.Add(this.gbConnectToDatabase);
            this.Controls.Add(this.gbSqlServerSettings);
            this.Controls.Add(this.txtServerName);
            this.Controls.Add(this.lblServerName);
            this.Controls.Add(this.lblDataSource);
            this.Controls.Add(this.ddlDataSourceType);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "ConnectionStringDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Connection String Editor";
            this.Load += new System.EventHandler(this.ConnectionStringDialog_Load);
            this.gbSqlServerSettings.ResumeLayout(false);
            this.gbSqlServerSettings.PerformLayout();
            this.gbConnectToDatabase.ResumeLayout(false);
            this.gbConnectToDatabase.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
