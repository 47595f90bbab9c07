/*
 * Gives plain-text access to the workflow Oracle database. GetTables lists every column that the
 * ALL_TAB_COLUMNS dictionary view shows for three owners, and Update executes whatever SQL text is
 * passed in. Both methods store a fresh connection and command in the same instance fields on
 * every call.
 */
using System.Collections.Generic;
using Oracle.DataAccess.Client;
using System.Data;
using MIBERA.Workflow.Configuration;
namespace MIBERA.Workflow.Activities
{
    public class DBTables
    {

        OracleConnection _conConnection;
        OracleCommand _cmdCommand;
        OracleDataReader _dtrDataReader;

        string _ConnectionString = DatabaseConfig.WorkflowDBConnectionString;

        /// <summary>
        /// Returns one entry per column row, so a table name repeats once for each of its columns.
        /// For owner WFL, table T and column C, the entry is "WFL.T.C".
        /// </summary>
        public List<string> GetTables()
        {
            List<string> sTables = new List<string>();


            _conConnection = new OracleConnection();
            _cmdCommand = new OracleCommand();

            _conConnection.ConnectionString = _ConnectionString;
            _cmdCommand.Connection = _conConnection;
            _cmdCommand.CommandType = CommandType.Text;

            _cmdCommand.CommandText = "select * from ALL_TAB_COLUMNS where owner in('ERP','WFL','ICORE3')";

            try
            {
                _conConnection.Open();
                _dtrDataReader = _cmdCommand.ExecuteReader(CommandBehavior.CloseConnection);

                while (_dtrDataReader.Read())
                {
                    sTables.Add(_dtrDataReader["OWNER"].ToString() + "." + _dtrDataReader["TABLE_NAME"].ToString() + "." + _dtrDataReader["COLUMN_NAME"].ToString());
                }
            }
            finally
            {
                // Also when reading throws.
                _conConnection.Close();
            }

            return sTables;

        }
        /// <summary>
        /// CommandText runs as given, with no parameters, and the affected row count from
        /// ExecuteNonQuery is discarded.
        /// </summary>
        public void Update(string CommandText)
        {
            _conConnection = new OracleConnection();
            _cmdCommand = new OracleCommand();



            _conConnection.ConnectionString = _ConnectionString;
            _cmdCommand.Connection = _conConnection;
            _cmdCommand.CommandType = CommandType.Text;
            _cmdCommand.CommandText = CommandText;


            try
            {
                _conConnection.Open();
                _cmdCommand.ExecuteNonQuery();
            }
            finally
            {
                // Also when the statement fails.
                _conConnection.Close();
                _cmdCommand.Dispose();
            }



        }



    }
}
