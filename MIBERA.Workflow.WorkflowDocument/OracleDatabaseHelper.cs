/*
 * Runs Oracle stored procedures through System.Data.OracleClient against the workflow database
 * connection string from DatabaseConfig. A caller builds an ArrayList of OracleParameter objects
 * with the Create helpers, then passes it and a procedure name to ExecuteQuery for a result table
 * or ExecuteScaler for a single value. The same parameter objects are added to the command, so
 * output values can be read from them after the call. Each call opens its own connection.
 */
using System;
using System.Data;
using System.Data.OracleClient;
using MIBERA.Workflow.Configuration;
using System.Collections;

namespace MIBERA.Workflow.WorkflowDocument
{
    public static class OracleDatabaseHelper
    {
        public static string ConnectionString
        {
            get
            {
                return DatabaseConfig.WorkflowDBConnectionString;
            }
        }

        /// <summary>
        /// Every element of parameters must be an OracleParameter, or the foreach cast throws
        /// InvalidCastException.
        /// </summary>
        public static DataTable ExecuteQuery(string storedProcedureName, ArrayList parameters)
        {
            OracleConnection con = new OracleConnection(ConnectionString);
            OracleDataAdapter adapter = new OracleDataAdapter();
            adapter.SelectCommand = new OracleCommand(storedProcedureName, con);

            foreach (OracleParameter o in parameters)
            {
                adapter.SelectCommand.Parameters.Add(o);
            }

            // The name is run as a stored procedure, not as SQL text.
            adapter.SelectCommand.CommandType = CommandType.StoredProcedure;
            DataSet ds = new DataSet();
            // Fill opens the closed connection itself and closes it again afterwards, so the
            // connection is not opened here.
            adapter.Fill(ds, "tableData");

            if (con.State != ConnectionState.Closed)
            {
                con.Close();
            }

            return ds.Tables["tableData"];
        }

        /// <summary>
        /// Returns the first column of the first row, or null when the procedure returns no rows.
        /// </summary>
        public static Object ExecuteScaler(string storedProcedureName, ArrayList parameters)
        {
            OracleConnection con = new OracleConnection(ConnectionString);
            OracleCommand cmd = new OracleCommand(storedProcedureName, con);
            cmd.CommandType = CommandType.StoredProcedure;
            foreach (OracleParameter o in parameters)
            {
                cmd.Parameters.Add(o);
            }

            Object result = null;
            try
            {
                // The connection is new and closed, so this always opens it.
                if (con.State != ConnectionState.Open)
                {
                    con.Open();
                }

                result = cmd.ExecuteScalar();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // The finally block releases the connection and command whether the call succeeds
                // or throws.
                con.Close();
                con.Dispose();
                cmd.Dispose();
            }

            return result;
        }

        #region Parameter Helpers

        public static OracleParameter CreateIntParameter(string name, int value)
        {
            OracleParameter p = new OracleParameter(name, OracleType.Number);
            p.Value = value;
            return p;
        }

        /// <summary>
        /// Output direction means the procedure writes the number back into this parameter.
        /// </summary>
        public static OracleParameter CreateIntOutParameter(string name, int value)
        {
            OracleParameter p = new OracleParameter(name, OracleType.Number);
            p.Value = value;
            p.Direction = ParameterDirection.Output;

            return p;
        }

        /// <summary>
        /// Cursor output parameter that carries a result set back from the procedure, such as the
        /// rows ExecuteQuery fills its table from.
        /// </summary>
        public static OracleParameter CreateRefCursorParameter(string name)
        {
            OracleParameter p = new OracleParameter(name, OracleType.Cursor);
            p.Direction = ParameterDirection.Output;
            return p;
        }

        public static OracleParameter CreateStringParameter(string name, string value)
        {
            // Input strings are sent as NVarChar, while CreateStringOutParameter uses VarChar.
            OracleParameter p = new OracleParameter(name, OracleType.NVarChar);
            p.Value = value;
            return p;
        }

        public static OracleParameter CreateStringOutParameter(string name, string value)
        {
            OracleParameter p = new OracleParameter(name, OracleType.VarChar);
            p.Value = value;
            p.Direction = ParameterDirection.Output;
            return p;
        }

        public static OracleParameter CreateDateTimeParameter(string name, DateTime value)
        {
            OracleParameter p = new OracleParameter(name, OracleType.DateTime);
            p.Value = value;
            return p;
        }

        public static OracleParameter CreateUniqueIdentifierParameter(string name, Guid value)
        {
            OracleParameter p = new OracleParameter(name, OracleType.NVarChar);
            // A Guid is sent as its hyphenated 36-character text form, so the procedure must take
            // it as a string.
            p.Value = value.ToString();
            return p;
        }

        #endregion
    }
}
