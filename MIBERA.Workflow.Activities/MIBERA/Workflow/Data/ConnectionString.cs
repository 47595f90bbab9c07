/*
 * Holds a named connection string together with its database provider, and is marked Serializable.
 * The provider is stored as an int in nDataSource, which DataSourceProvider casts back to the
 * enum, so setting DatasourceType also changes the provider. The constructors route through
 * setValues, and Oracle is the default when no provider is given.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using MIBERA.Workflow.Configuration;

namespace MIBERA.Workflow.Data
{
    [Serializable]
    public class ConnectionString
    {
        string name = string.Empty;
        string connectionString = string.Empty;
        /// <summary>
        /// Defaults to Oracle, which the parameterless constructor keeps. The dataSource field
        /// default does not affect DataSourceProvider.
        /// </summary>
        int nDataSource = (int)DatabaseConfig.ProviderType.Oracle;

        DatabaseConfig.ProviderType dataSource = DatabaseConfig.ProviderType.Oracle;

        public ConnectionString()
        { }

        /// <summary>
        /// With no provider argument, the provider is Oracle.
        /// </summary>
        public ConnectionString(string name, string connectionString)
        {
            setValues(name, connectionString, DatabaseConfig.ProviderType.Oracle);
        }

        public ConnectionString(string name, string connectionString, DatabaseConfig.ProviderType dataSourceProvider)
        {
            setValues(name, connectionString, dataSourceProvider);
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public string ConnectionStringText
        {
            get { return connectionString; }
            set { connectionString = value; }
        }

        /// <summary>
        /// Any int is accepted. DataSourceProvider casts it without checking, so an undefined
        /// number yields an enum value that has no name.
        /// </summary>
        public int DatasourceType
        {
            get { return nDataSource; }
            set { nDataSource = value; }
        }

        public DatabaseConfig.ProviderType DataSourceProvider
        {
            get { return (DatabaseConfig.ProviderType)nDataSource; }
        }

        /// <summary>
        /// Sets the enum field and its int copy together, so DatasourceType and DataSourceProvider
        /// agree after construction.
        /// </summary>
        private void setValues(string name, string connectionString, DatabaseConfig.ProviderType dataSourceProvider)
        {
            this.name = name;
            this.connectionString = connectionString;
            dataSource = dataSourceProvider;
            nDataSource = Convert.ToInt32(dataSourceProvider);

        }
        /// <summary>
        /// Returns the connection text, not the name, so formatting the object shows the raw
        /// connection string.
        /// </summary>
        public override string ToString()
        {
            return ConnectionStringText;
        }

        /// <summary>
        /// Only null or empty text counts as invalid; whitespace-only text is treated as valid.
        /// </summary>
        public bool IsValid
        {
            get { return !(string.IsNullOrEmpty(connectionString)); }
        }
    }
}
