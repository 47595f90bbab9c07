/*
 * Opens database connections for SQL Server or Oracle, either to check a connection string or to
 * list the databases on a SQL Server. Both public methods create the connection through
 * GetConnection. They close and dispose it in finally, whatever the outcome.
 */
using System;
using System.Data;

using MIBERA.Workflow.Configuration;

using Oracle.DataAccess.Client;
using Oracle.DataAccess.Types;

using SQLServerConnection = System.Data.SqlClient.SqlConnection;

namespace MIBERA.Workflow.Activities
{
    public static class ConnectionUtility
    {
        /// <summary>
        /// Returns true once Open succeeds; on any failure the exception goes on to the caller, so
        /// false is never returned. An empty string or another provider yields a null connection,
        /// and calling Open on it also throws.
        /// </summary>
        public static bool TestConnection(DatabaseConfig.ProviderType dataProviderType, string connection)
        {
            IDbConnection cxn = null;
            bool status = false;
            try
            {
                cxn = GetConnection(dataProviderType, connection);
                cxn.Open();
                status = true;
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (cxn != null)
                {
                    cxn.Close();
                    cxn.Dispose();
                }
            }

            return status;
        }

        /// <summary>
        /// On any failure it swallows the error and returns false, and table may be untouched or a
        /// new empty table. Read table only after true, when it holds the Databases schema rows.
        /// </summary>
        public static bool GetSqlServerUserDatabases(ref DataTable table, string connection)
        {
            IDbConnection cxn = null;
            bool status = false;

            try
            {
                cxn = GetConnection(DatabaseConfig.ProviderType.SQLServer, connection);
                cxn.Open();

                table = new DataTable();
                table = (cxn as SQLServerConnection).GetSchema("Databases");
                
                status = true;
            }
            catch
            {
            }
            finally
            {
                if (cxn != null)
                {
                    cxn.Close();
                    cxn.Dispose();
                }
            }

            return status;
        }

        /// <summary>
        /// Returns null for an empty string, or for a provider other than SQL Server and Oracle.
        /// </summary>
        private static IDbConnection GetConnection(DatabaseConfig.ProviderType dataProviderType, string connectionString)
        {
            IDbConnection cxn = null;
            
            if (!string.IsNullOrEmpty(connectionString))
            {
                switch (dataProviderType)
                {
                    case DatabaseConfig.ProviderType.SQLServer:
                        cxn = new SQLServerConnection(connectionString);
                        break;
                    case DatabaseConfig.ProviderType.Oracle:
                        cxn = new OracleConnection(connectionString);
                        break;
                    default:
                        cxn = null;
                        break;
                }
            }
            return cxn;
        }
    }
}
