using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text.RegularExpressions;

namespace MIBERA.Workflow.Data
{
    /// <summary>
    /// <para>Database Helpers</para>
    /// </summary>
    internal static class SqlDatabaseHelper
    {
        #region internal methods

        /// <summary>
        /// <para>Get the parameters of variables for this command text</para>
        /// </summary>
        /// <param name="command"><para><see cref="SqlCommand"/> used as the command in a query parameter.</para></param>
        /// <remarks>
        /// <para>This method is case sensitive and will only match parameters that begin with @.</para>
        /// <para>This method will clear all parameters and add all matched parameters.</para>          
        /// </remarks>
        internal static void GetTextParameters(SqlCommand command)
        {
            // Only run if there is a command text
            if (!string.IsNullOrEmpty(command.CommandText)
                && command.CommandType == CommandType.Text)
            {
                // Search for alphanumeric, underscore, @, # and $ characters
                string cleansedCommand = Regex.Replace(
                    command.CommandText,
                    @"[^\w\uff3f_@#\$]",
                    " ");

                // Split the command text
                string[] textSections = cleansedCommand.Split(new string[] { " " },
                    StringSplitOptions.RemoveEmptyEntries);

                // If we have matches
                if (textSections.Length > 0)
                {
                    // Clear the parameters collection
                    command.Parameters.Clear();

                    // Go through our matches and add them if they begin with an @
                    foreach (string text in textSections)
                    {
                        // The match is ordinal and needs a leading @, so names starting with # or
                        // $ are kept in the split text but never become parameters. Each name is
                        // added once per occurrence, so a name used twice is added twice.
                        if (text.StartsWith("@", StringComparison.Ordinal))
                            command.Parameters.AddWithValue(text, DBNull.Value);
                    }
                }
            }
        }

        /// <summary>
        /// <para>Polulates a stored procedure <see cref="SqlCommand"/>'s <see cref="SqlCommand.Parameters"/>. </para>
        /// </summary>
        /// <param name="command"><para><see cref="SqlCommand"/> used as the command in a query parameter.</para></param>
        /// <param name="connectionString"><para>Connection string to the source database.</para></param>
        internal static void GetSprocParameters(SqlCommand command, string connectionString)
        {
            // Declared outside the try so the finally block can dispose it even when opening
            // fails.
            SqlConnection conn = null;

            // See if we are using a sproc
            if (command.CommandType == CommandType.StoredProcedure)
            {
                // Any failure to connect or derive leaves the command's parameters as they were,
                // and the exception is swallowed; callers see no error.
                try
                {
                    // Create a connection with the connection string
                    conn = new SqlConnection(connectionString);

                    // Use the derive parameters command
                    command.Connection = conn;
                    // DeriveParameters needs an open connection, so Open must come first.
                    conn.Open();
                    SqlCommandBuilder.DeriveParameters(command);
                }
                catch
                {
                }
                finally
                {
                    // Clean up
                    if (conn != null)
                        conn.Dispose();
                }
            }
        }

        /// <summary>
        /// <para>
        /// Get the stored procedure names for a given sql data provider.
        /// </para>
        /// </summary>
        /// <param name="connectionString"><para>Connection string of the server to get all the stored procedures from.</para></param>
        /// <returns>A list with all the stored procedure names</returns>            
        internal static List<string> GetSprocs(string connectionString)
        {
            return GetSqlObjectNames(connectionString,
                DatabaseObjectType.StoredProcedure);
        }

        /// <summary>
        /// <para>
        /// Get the table names for a given sql data provider.
        /// </para>
        /// </summary>
        /// <param name="connectionString"><para>Connection string of the server to get all the tables from.</para></param>
        /// <returns>A list with all the table names</returns>            
        internal static List<string> GetTables(string connectionString)
        {
            return GetSqlObjectNames(connectionString,
                DatabaseObjectType.Table);
        }

        /// <summary>
        /// <para>Convert Db Type to Runtime Type.</para>
        /// </summary>
        /// <param name="dbType"><para>The database type.</para></param>        
        internal static Type GetType(DbType dbType)
        {
            // Maps a DbType to the runtime type of its values; Guid and Xml become string, and
            // every date or time kind, including DateTimeOffset and Time, becomes DateTime.
            switch (dbType)
            {
                case DbType.AnsiString:
                case DbType.Guid:
                case DbType.String:
                case DbType.AnsiStringFixedLength:
                case DbType.StringFixedLength:
                case DbType.Xml:
                    return typeof(string);

                case DbType.Binary:
                    return typeof(byte[]);

                case DbType.Boolean:
                    return typeof(bool);

                case DbType.Byte:
                    return typeof(byte);

                case DbType.Currency:
                case DbType.Decimal:
                case DbType.VarNumeric:
                    return typeof(decimal);

                case DbType.Date:
                case DbType.DateTime:
                case DbType.DateTime2:
                case DbType.DateTimeOffset:
                case DbType.Time:
                    return typeof(DateTime);

                case DbType.Double:
                    return typeof(double);

                case DbType.Int16:
                    return typeof(short);

                case DbType.Int32:
                    return typeof(int);

                case DbType.Int64:
                    return typeof(long);

                // Any DbType not listed falls into the same branch as Object and maps to object.
                default:
                case DbType.Object:
                    return typeof(object);

                case DbType.SByte:
                    return typeof(sbyte);

                case DbType.Single:
                    return typeof(float);

                case DbType.UInt16:
                    return typeof(ushort);

                case DbType.UInt32:
                    return typeof(uint);

                case DbType.UInt64:
                    return typeof(ulong);
            }
        }

        #endregion

        #region private methods

        /// <summary>
        /// <para>
        /// Get the sql database object names for a given sql data provider.
        /// </para>
        /// </summary>
        /// <param name="connectionString"><para>Connection string of the server to get all the database objects from.</para></param>
        /// <param name="objectType"><para><see cref="SqlDatabaseHelper.DatabaseObjectType"/></para></param>
        /// <returns>A list with all the database object names</returns>            
        private static List<string> GetSqlObjectNames(string connectionString, DatabaseObjectType objectType)
        {
            SqlConnection connection = null;
            // Stays null when the schema query returns no rows, so callers get null both for an
            // empty result and for a failure, never an empty list.
            List<string> items = null;

            // Tables are listed by TABLE_NAME in the "Tables" schema, stored procedures by
            // ROUTINE_NAME in the "Procedures" schema.
            string nameColumn = objectType == DatabaseObjectType.Table ?
                "TABLE_NAME" : "ROUTINE_NAME";

            string connectionSchema = objectType == DatabaseObjectType.Table ?
                "Tables" : "Procedures";

            try
            {
                SqlConnectionStringBuilder builder =
                      new SqlConnectionStringBuilder(connectionString);

                // The first restriction is the catalog; an empty Initial Catalog becomes null so
                // objects are not filtered by database. The other three restrictions are left
                // open.
                string[] restrictions = new string[4] {
                    string.IsNullOrEmpty(builder["Initial Catalog"].ToString())? null : builder["Initial Catalog"].ToString(),
                    null,
                    null,
                    null
                };

                connection = new SqlConnection(connectionString);
                connection.Open();
                DataTable data = connection.GetSchema(connectionSchema, restrictions);
                if (data != null && data.Rows.Count > 0)
                {
                    items = new List<string>();
                    for (int i = 0; i < data.Rows.Count; i++)
                    {
                        items.Add(data.Rows[i][nameColumn].ToString());
                    }
                }
                return items;
            }
            catch
            {
                // Any error, including a bad connection string or a failed open, returns null
                // instead of throwing.
                return null;
            }
            finally
            {
                if (connection != null)
                {
                    connection.Close();
                    connection.Dispose();
                }
            }
        }
        #endregion

        #region Enums

        /// <summary>
        /// <para>
        /// Specifies a database object type
        /// </para>
        /// </summary>
        private enum DatabaseObjectType
        {
            /// <summary>
            /// <para>
            /// Type of Table
            /// </para>
            /// </summary>
            Table = 1,
            /// <summary>
            /// <para>
            /// Type of Stored Procedure
            /// </para>
            /// </summary>
            StoredProcedure = 2,
        }

        #endregion
    }
}
