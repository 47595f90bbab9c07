/*
 * Builds parameter lists for Oracle commands, lists stored procedure and table names, and maps
 * Oracle parameter types to .NET types. Text commands get their parameters from '@' and ':' words
 * in their SQL with no database call, while stored procedure commands get theirs from the
 * database. The listing methods share one reader routine that runs a fixed query and collects the
 * first column. Each method that touches the database opens and disposes its own connection, and
 * no state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using Oracle.DataAccess.Client;

namespace MIBERA.Workflow.Data
{
    internal static class OracleDatabaseHelper
    {
        /// <summary>
        /// A row with PROCEDURE_NAME set is named OBJECT_NAME.PROCEDURE_NAME, so PKG and RUN give
        /// "PKG.RUN"; a row without it passes the WHERE only as a PROCEDURE and is named by
        /// OBJECT_NAME alone.
        /// </summary>
        private const string SprocListCommandText = @"SELECT CASE WHEN PROCEDURE_NAME IS NULL THEN OBJECT_NAME ELSE OBJECT_NAME || '.'|| PROCEDURE_NAME END name  FROM USER_PROCEDURES  WHERE  PROCEDURE_NAME IS NOT NULL OR OBJECT_TYPE='PROCEDURE' ORDER BY   OBJECT_NAME";
        /// <summary>
        /// ALL_TAB_COLUMNS has one row per column, and DISTINCT reduces these to one row per table
        /// name, so a name shared by two owners appears once.
        /// </summary>
        private const string TableListCommandText = @"select distinct TABLE_NAME name from ALL_TAB_COLUMNS where owner in('igeneral','ERP','WFL','ICORE3','sales')ORDER BY TABLE_NAME";
        /// <summary>
        /// Commands that are not CommandType.Text, or whose text is null or empty, keep their
        /// parameters untouched.
        /// </summary>
        internal static void GetTextParameters(OracleCommand command)
        {
            if (command.CommandText != null && command.CommandText.Length > 0 && command.CommandType == CommandType.Text)
            {
                // Every character other than word characters, the fullwidth low line, '@', '#', '$'
                // and ':' becomes a space, so "WHERE id=@Id" yields the word "@Id" and Oracle's
                // "WHERE id=:Id" the word ":Id".
                string commandText = System.Text.RegularExpressions.Regex.Replace(command.CommandText, @"[^\w\uff3f_@#\$:]", " ");
                string[] words = commandText.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length > 0)
                {
                    // Existing parameters are cleared only when the text has words; each '@' or ':'
                    // word is added with a null value, and duplicates are added again.
                    command.Parameters.Clear();
                    // The ':=' of PL/SQL leaves a lone ':' word once '=' becomes a space, and the
                    // length check skips it, but a lone '@' word is still added.
                    foreach (string word in words)
                        if (word.StartsWith("@", StringComparison.Ordinal) || (word.StartsWith(":", StringComparison.Ordinal) && word.Length > 1))
                            command.Parameters.Add(word, DBNull.Value);
                }
            }
        }
        /// <summary>
        /// DeriveParameters needs an open connection and fills command.Parameters for the procedure
        /// named in CommandText. Any exception is caught and dropped, so the caller cannot tell a
        /// failure from a procedure with no parameters.
        /// </summary>
        internal static void GetSprocParameters(OracleCommand command, string connectionString)
        {
            OracleConnection conn = null;
            if (command.CommandType == CommandType.StoredProcedure)
            {
                try
                {
                    conn = new OracleConnection(connectionString);
                    // The command keeps this connection after the finally block disposes it, so a
                    // caller that runs the command must assign a new connection first.
                    command.Connection = conn;
                    conn.Open();
                    OracleCommandBuilder.DeriveParameters(command);
                }
                catch
                {
                }
                finally
                {
                    if (conn != null) conn.Dispose();
                }
            }
        }
      
        internal static List<string> GetSprocs(string connectionString)
        {
            return GetSqlObjectNames(connectionString, SprocListCommandText);
        }

        internal static List<string> GetTables(string connectionString)
        {
            return GetSqlObjectNames(connectionString, TableListCommandText);
        }
        private static List<string> GetSqlObjectNames(string connectionString, string commandText)
        {
            OracleConnection conn = null;
            OracleDataReader dr = null;
            List<string> sqlObjectNames = null;
            try
            {
                conn = new OracleConnection(connectionString);
                OracleCommand command = conn.CreateCommand();
                command.CommandText = commandText;
                conn.Open();
                dr = command.ExecuteReader();
                // No rows return null rather than an empty list, as does any error.
                if (dr.HasRows)
                {
                    sqlObjectNames = new List<string>();
                    while (dr.Read())
                    {
                        // A NULL in the first column makes GetString throw, and the catch then
                        // returns null for the whole list.
                        sqlObjectNames.Add(dr.GetString(0));
                    }
                }
                return sqlObjectNames;
            }
            catch
            {
                return null;
            }
            finally
            {
                // The reader is disposed before the connection it reads from.
                if (dr != null) dr.Dispose();
                if (conn != null) conn.Dispose();
            }
        }

        internal static Type GetType(OracleDbType oracleType)
        {
            switch (oracleType)
            {
                case OracleDbType.Int32:
                    // Int32 maps to Int64 here; types not listed fall through to Object.
                    return typeof(Int64);

                case OracleDbType.BFile:
                case OracleDbType.Blob:
                    return typeof(byte[]);

                case OracleDbType.Single:
                    return typeof(Single);

                case OracleDbType.Clob:
                case OracleDbType.Char:
                case OracleDbType.Long:
                case OracleDbType.NChar:
                case OracleDbType.NVarchar2:
                case OracleDbType.Varchar2:
                    return typeof(string);

                case OracleDbType.Date:
                case OracleDbType.TimeStampLTZ:
                case OracleDbType.TimeStampTZ:
                    return typeof(DateTime);

                case OracleDbType.Decimal:
                    return typeof(Decimal);

                case OracleDbType.BinaryFloat:
                    return typeof(Double);

                // These listed types return Object just like unlisted ones, so OracleDbType.Double
                // gives typeof(Object) while BinaryFloat gives typeof(Double).
                case OracleDbType.Byte:
                case OracleDbType.Double:
                case OracleDbType.LongRaw:
                case OracleDbType.Int16:
                case OracleDbType.Int64:
                case OracleDbType.IntervalDS:
                case OracleDbType.IntervalYM:
                case OracleDbType.NClob:
                case OracleDbType.Raw:
                case OracleDbType.RefCursor:
                case OracleDbType.TimeStamp:
                    break;
                default:
                    break;
            }
            return typeof(Object);
        }
    }
}
