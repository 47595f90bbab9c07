/*
 * Runs the PKG_Employees.Select_Department stored procedure against the workflow database and
 * hands back the rows of its output ref cursor as an open data reader. The connection is opened
 * here but closed only when the caller closes the reader, because the reader is opened with
 * CommandBehavior.CloseConnection.
 */
using Oracle.DataAccess.Client;
using System.Data;
using MIBERA.Workflow.Configuration;
namespace Component.DAl
{
    public class Department_DAL
    {

        OracleConnection _conConnection;
        OracleCommand _cmdCommand;
        OracleDataReader _dtrDataReader;
        OracleParameter _RefCursor;
        OracleParameter _ErrMsg;
        OracleParameter _Department;
        OracleParameter _ID;

        string _ConnectionString = DatabaseConfig.WorkflowDBConnectionString;

        public OracleDataReader Department()
        {
            _conConnection = new OracleConnection();
            _cmdCommand = new OracleCommand();

            _conConnection.ConnectionString = _ConnectionString;
            _cmdCommand.Connection = _conConnection;
            _cmdCommand.CommandType = CommandType.StoredProcedure;
            _cmdCommand.CommandText = "PKG_Employees.Select_Department";

            // The procedure fills this one output ref cursor parameter, and ExecuteReader reads
            // its rows.
            _RefCursor = _cmdCommand.Parameters.Add("RefSelect", OracleDbType.RefCursor);
            _RefCursor.Direction = ParameterDirection.Output;
            _RefCursor.Value = null;

            _conConnection.Open();
            _dtrDataReader = _cmdCommand.ExecuteReader(CommandBehavior.CloseConnection);

            return _dtrDataReader;
        }
    }
}
