/*
 * Pairs a data source name with a provider type and is marked Serializable, with plain get/set
 * properties and no validation. The default provider is SQLServer, whereas ConnectionString
 * defaults to Oracle.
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
    public class DataSource
    {
        string name = string.Empty;
        DatabaseConfig.ProviderType type = DatabaseConfig.ProviderType.SQLServer;

        public DataSource()
        { }

        public DataSource(string name, DatabaseConfig.ProviderType type)
        {
            // Neither argument is checked, so a null name is stored as given.
            setValues(name, type);
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public DatabaseConfig.ProviderType DataSourceType
        {
            get { return type; }
            set { type = value; }
        }

        private void setValues(string name, DatabaseConfig.ProviderType type)
        {
            this.name = name;
            this.type = type;
        }
    }
}
