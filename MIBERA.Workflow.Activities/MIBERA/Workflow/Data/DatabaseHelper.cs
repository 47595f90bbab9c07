/*
 * Sends parameter, procedure, table and type lookups to the Oracle or SQL Server helper according
 * to the provider. Commands are downcast with as, so a command of the wrong kind reaches the
 * helper as null. For any other provider the void methods do nothing and the others return null.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;

using MIBERA.Workflow.Configuration;

using MIBERA.Workflow.Utility;

using SQLServerParameter = System.Data.SqlClient.SqlParameter;

namespace MIBERA.Workflow.Data
{
    public static class DatabaseHelper
    {
        internal static void GetTextParameters(DbCommand command, DatabaseConfig.ProviderType dataSourceProvider)
        {
            switch (dataSourceProvider)
            {
                case DatabaseConfig.ProviderType.Oracle:
                    OracleDatabaseHelper.GetTextParameters(command as Oracle.DataAccess.Client.OracleCommand);
                    break;
                case DatabaseConfig.ProviderType.SQLServer:
                    SqlDatabaseHelper.GetTextParameters(command as System.Data.SqlClient.SqlCommand);
                    break;
            }
        }

        internal static void GetSprocParameters(DbCommand command, ConnectionString connectionString)
        {
            switch (connectionString.DataSourceProvider)
            {
                case DatabaseConfig.ProviderType.Oracle:
                    OracleDatabaseHelper.GetSprocParameters(command as Oracle.DataAccess.Client.OracleCommand, connectionString.ConnectionStringText);
                    break;
                case DatabaseConfig.ProviderType.SQLServer:
                    SqlDatabaseHelper.GetSprocParameters(command as System.Data.SqlClient.SqlCommand, connectionString.ConnectionStringText);
                    break;
            }
        }

        /// <summary>
        /// This is the only public member; it returns null for other providers, so callers must
        /// check the result.
        /// </summary>
        public static List<string> GetSprocs(ConnectionString connectionString)
        {
            switch (connectionString.DataSourceProvider)
            {
                case DatabaseConfig.ProviderType.Oracle:
                    return OracleDatabaseHelper.GetSprocs(connectionString.ConnectionStringText);

                case DatabaseConfig.ProviderType.SQLServer:
                    return SqlDatabaseHelper.GetSprocs(connectionString.ConnectionStringText);
                default:
                    return null;
            }
        }

        internal static List<string> GetTables(ConnectionString connectionString)
        {
            switch (connectionString.DataSourceProvider)
            {
                case DatabaseConfig.ProviderType.Oracle:
                    return OracleDatabaseHelper.GetTables(connectionString.ConnectionStringText);

                case DatabaseConfig.ProviderType.SQLServer:
                    return SqlDatabaseHelper.GetTables(connectionString.ConnectionStringText);
                default:
                    return null;
            }
        }

        /// <summary>
        /// For Oracle, the DbType is set on a throwaway OracleParameter and OracleDbType is read
        /// back, so ODP.NET does the DbType-to-OracleDbType mapping before the Oracle helper runs.
        /// The SQL Server helper takes the DbType directly.
        /// </summary>
        internal static Type GetType(System.Data.DbType dbType, DatabaseConfig.ProviderType providerType)
        {
            switch (providerType)
            {
                case DatabaseConfig.ProviderType.Oracle:
                    return OracleDatabaseHelper.GetType(new Oracle.DataAccess.Client.OracleParameter { DbType = dbType }.OracleDbType);
                case DatabaseConfig.ProviderType.SQLServer:
                    return SqlDatabaseHelper.GetType(dbType);
                default:
                    return null;
            }
        }
    }
}
