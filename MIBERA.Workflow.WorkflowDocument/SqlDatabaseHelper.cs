/*
 * Runs stored procedures against the workflow database and builds typed SqlParameter objects for
 * them. Callers fill an ArrayList with the Create* helpers. They then pass it to ExecuteQuery to
 * get a result table, or to ExecuteScaler to get a single value.
 */
using System;

using System.Data;
using System.Data.SqlClient;
using System.Collections;
using System.Configuration;

namespace MIBERA.Workflow.WorkflowDocument
{
    public static class SqlDatabaseHelper
    {
        #region Properties
        /// <summary>
        /// Read on every call, so each ExecuteQuery or ExecuteScaler builds a new SqlConnection
        /// from the current configured value.
        /// </summary>
        public static string ConnectionString
        {
            get
            {
                return MIBERA.Workflow.Configuration.DatabaseConfig.WorkflowDBConnectionString;
            }
        }
        #endregion
        /// <summary>
        /// Every ArrayList item must be a SqlParameter, or the foreach cast throws
        /// InvalidCastException. A SqlParameter can belong to only one command, so reusing one
        /// instance in a second call throws ArgumentException. Fill opens and closes a closed
        /// connection itself. A procedure that returns no rows yields a table with zero rows, not
        /// null.
        /// </summary>
        public static DataTable ExecuteQuery(string storedProcedureName, ArrayList parameters)
        {
            SqlConnection conn = new SqlConnection(ConnectionString);
            SqlDataAdapter da = new SqlDataAdapter();
            da.SelectCommand = new SqlCommand(storedProcedureName, conn);
            foreach (SqlParameter param in parameters)
            {
                da.SelectCommand.Parameters.Add(param);
            }
            da.SelectCommand.CommandType = CommandType.StoredProcedure;

            DataSet ds = new DataSet();
            da.Fill(ds, "tableData");

            return ds.Tables["tableData"];
        }
        /// <summary>
        /// Returns the first column of the first row. It gives null when there are no rows and
        /// DBNull.Value when that cell is NULL. Callers that call ToString on the result depend on
        /// the procedure selecting a value.
        /// </summary>
        public static object ExecuteScaler(string storedProcedureName, ArrayList parameters)
        {
            SqlConnection conn = new SqlConnection(ConnectionString);
            SqlCommand sqlCommand = new SqlCommand(storedProcedureName, conn);
            sqlCommand.CommandType = CommandType.StoredProcedure;
            foreach (SqlParameter param in parameters)
            {
                sqlCommand.Parameters.Add(param);
            }
            object obj = null;

            // The finally block closes and disposes the connection and command on both success and
            // failure. The catch rethrows the same exception with its stack trace intact.
            try
            {
                if (conn.State != ConnectionState.Open)
                {

                    conn.Open();
                }
                obj = sqlCommand.ExecuteScalar();
            }
            catch (Exception e)
            {

                throw;
            }
            finally
            {
                conn.Close();
                conn.Dispose();
                sqlCommand.Dispose();
            }


            return obj;
        }
        /// <summary>
        /// A null value passed to CreateStringParameter leaves Value null. ADO.NET does not send
        /// that as DBNull, so SQL Server treats the parameter as not supplied.
        /// </summary>
        public static SqlParameter CreateIntParameter(string name, int value)
        {
            SqlParameter parameter = new SqlParameter(name, SqlDbType.Int);
            parameter.Value = value;
            return parameter;
        }
        public static SqlParameter CreateStringParameter(string name, string value)
        {
            SqlParameter parameter = new SqlParameter(name, SqlDbType.NVarChar);
            parameter.Value = value;
            return parameter;
        }
        public static SqlParameter CreateDateTimeParameter(string name, DateTime value)
        {
            SqlParameter parameter = new SqlParameter(name, SqlDbType.DateTime);
            parameter.Value = value;
            return parameter;
        }
        public static SqlParameter CreateUniqueIdentifierParameter(string name, Guid value)
        {
            SqlParameter parameter = new SqlParameter(name, SqlDbType.UniqueIdentifier);
            parameter.Value = value;
            return parameter;
        }
    }
}
