/*
 * Keeps a size-limited XML error log on disk, and writes and reads workflow errors through two
 * Oracle stored procedures. nInsertToLog is the main path. It creates the log with a Count element
 * when the file is missing, and archives and empties it through vClearLog once it reaches the size
 * limit. It then loads the log into a DataSet, appends one Error row, updates ErrCount and
 * rewrites the whole file. dsGetErrorLogData reads the file back, and the database methods build a
 * new connection on each call.
 */
namespace MIBERA.Workflow.Configuration
{
    using System;
    using System.Data;
    using System.Data.OracleClient;
    using System.IO;
    using System.Xml;

    #region ErrorLogHandler
    public class ErrorLogHandler
    {
        #region ClearLog
        /// <summary>
        /// Does nothing unless the path ends in .xml (in any letter case) and the file exists. With
        /// bCopyLog, the current content is first saved to an Error Archive folder beside the log.
        /// Then the Error rows are removed and ErrCount is reset to 0 in the same file.
        /// </summary>
        public void vClearLog(string sXMLPath, bool bCopyLog)
        {
            // Backslashes become the platform separator, so Windows-style paths also resolve where
            // the separator is '/'. On Windows this changes nothing.
            sXMLPath = sXMLPath.Replace('\\', Path.DirectorySeparatorChar);
            if (Path.GetExtension(sXMLPath).ToLower() == ".xml" && File.Exists(sXMLPath))
            {
                DataSet dsError = new DataSet("dsError");
                dsError.ReadXml(sXMLPath);

                if (bCopyLog)
                {
                    string sNewXMLLogPath = Path.Combine(Path.GetDirectoryName(sXMLPath), "Error Archive");

                    if (!Directory.Exists(sNewXMLLogPath))
                    {
                        Directory.CreateDirectory(sNewXMLLogPath);
                    }

                    // The archive name is the log's base name plus an underscore and the local
                    // time as day-month-year-hour-minute-second, using a 12-hour clock and an
                    // AM/PM marker. Two archives made within the same second get the same name,
                    // and the later one replaces the earlier.
                    sNewXMLLogPath = Path.Combine(sNewXMLLogPath, Path.GetFileNameWithoutExtension(sXMLPath) + "_" + DateTime.Now.ToString("dd-M-yyyy-hh-mm-sstt") + ".xml");

                    dsError.WriteXml(sNewXMLLogPath);
                }

                if (dsError.Tables["Error"] != null && dsError.Tables["Error"].Rows.Count > 0)
                {
                    dsError.Tables["Error"].Rows.Clear();
                }

                if (dsError.Tables["Count"] != null && dsError.Tables["Count"].Rows.Count > 0)
                {
                    dsError.Tables["Count"].Rows[0]["ErrCount"] = "0";
                }

                dsError.WriteXml(sXMLPath);
            }
        }
        #endregion

        #region dsCreateErrorSchema
        /// <summary>
        /// Needed because a log with no Error elements gives ReadXml nothing to infer the table
        /// from, whether it is a fresh file from vCreateLog or one just cleared. Columns.Add(name)
        /// makes string columns, and these names must match the ones nInsertToLog fills.
        /// </summary>
        private DataSet dsCreateErrorSchema(DataSet dsError)
        {
            dsError.Tables.Add("Error");
            dsError.Tables["Error"].Columns.Add("ErrID");
            dsError.Tables["Error"].Columns.Add("ErrDate");
            dsError.Tables["Error"].Columns.Add("Client");
            dsError.Tables["Error"].Columns.Add("ErrPage");
            dsError.Tables["Error"].Columns.Add("Msg");
            dsError.Tables["Error"].Columns.Add("Trace");
            
            return dsError;
        }
        #endregion

        #region Method : Error Log
        private void vCreateLog(string sXMLPath)
        {
            // Writes only when the file is absent, so an existing log is never overwritten here.
            if (Path.GetExtension(sXMLPath).ToLower() == ".xml" && !File.Exists(sXMLPath))
            {
                string sDir = Path.GetDirectoryName(sXMLPath);

                if (!Directory.Exists(sDir))
                {
                    Directory.CreateDirectory(sDir);
                }

                XmlTextWriter objWriter = new XmlTextWriter(sXMLPath, System.Text.Encoding.UTF8);
                objWriter.WriteStartDocument();
                objWriter.WriteStartElement("Error_Logging");
                objWriter.WriteStartElement("Counts");
                objWriter.WriteStartElement("Count");
                objWriter.WriteAttributeString("ErrCount", "0");
                objWriter.WriteEndElement();
                objWriter.WriteEndElement();
                // WriteEndDocument also closes the still-open Error_Logging root. The result is
                // Error_Logging/Counts/Count with ErrCount set to 0.
                objWriter.WriteEndDocument();
                objWriter.Close();
            }
        }
        
        /// <summary>
        /// Returns the whole log as read by ReadXml, or null when the file does not exist, so
        /// callers must check for null. Unlike the other file methods, it does not check for the
        /// .xml extension.
        /// </summary>
        public DataSet dsGetErrorLogData (string sErroLogFilePath)
        {
            sErroLogFilePath = sErroLogFilePath.Replace('\\', Path.DirectorySeparatorChar);

            if (File.Exists(sErroLogFilePath))
            {
                DataSet dsErrorLog = new DataSet();

                dsErrorLog.ReadXml(sErroLogFilePath);
               
                return dsErrorLog;
            }
            else
            {
                
                return null;
            }
        }

        /// <summary>
        /// Appends one error and returns its zero-based ErrID, or -65000 when the path does not end
        /// in .xml. For example, with 3 Error rows the new row gets index 3 and ErrID "3", ErrCount
        /// becomes "4", and 3 is returned. After a clear, IDs start again at 0.
        /// </summary>
        public int nInsertToLog(string sXMLPath, string sErrPageName, string sErrMessage, string sErrTrace, string sUserId)
        {
            sXMLPath = sXMLPath.Replace('\\', Path.DirectorySeparatorChar);
            if (Path.GetExtension(sXMLPath).ToLower() == ".xml")
            {
                if (!File.Exists(sXMLPath))
                {
                    vCreateLog(sXMLPath);
                }
                else
                {
                    FileInfo fi = new FileInfo(sXMLPath);

                    // Integer division by 1048576 (one MiB) means the log is archived only once
                    // the quotient exceeds 1, that is, at 2,097,152 bytes or more. A 1.9 MiB file
                    // gives 1 and keeps growing.
                    if ((fi.Length / 1048576) > 1)
                    {
                        vClearLog(sXMLPath, true);
                    }
                }

                DataSet dsError = new DataSet("dsError");
                dsError.ReadXml(sXMLPath);

                if (dsError.Tables["Error"] == null)
                {
                    dsError = dsCreateErrorSchema(dsError);
                }

                int nErrCount = dsError.Tables["Error"].Rows.Count;
                          
                DataRow drError = dsError.Tables["Error"].NewRow();
                // Rows.Add appends at the end, so Rows[nErrCount] is the row just added.
                dsError.Tables["Error"].Rows.Add(drError);                
                dsError.Tables["Error"].Rows[nErrCount]["ErrID"] = nErrCount.ToString();
                dsError.Tables["Error"].Rows[nErrCount]["ErrDate"] = Convert.ToString(DateTime.Now);
                dsError.Tables["Error"].Rows[nErrCount]["Client"] = sUserId;
                dsError.Tables["Error"].Rows[nErrCount]["ErrPage"] = sErrPageName;
                dsError.Tables["Error"].Rows[nErrCount]["Msg"] = sErrMessage;
                dsError.Tables["Error"].Rows[nErrCount]["Trace"] = sErrTrace;
                
                nErrCount = dsError.Tables["Error"].Rows.Count;                
                // Assumes a Count table with at least one row, as vCreateLog creates. A file
                // without it makes this line throw before anything is written.
                dsError.Tables["Count"].Rows[0]["ErrCount"] = nErrCount.ToString();
                
                dsError.WriteXml(sXMLPath);

                return (nErrCount - 1);
            }
            else
            {
                return -65000;
            }
        }
        #endregion Method : Error Log Over

        // insert/get errs to/from db
        #region insert/get errs to/from db
        
        public void nInsertErrorToDB(string sErrMessage, string sSource, string sDocumentID)
        {
            // The connection opens only around the call and is closed also when Open or
            // ExecuteNonQuery throws.
            string sConnection =  DatabaseConfig.WorkflowDBConnectionString;

            OracleConnection conUError = new OracleConnection();
            OracleCommand cmdUError = new OracleCommand();         

            conUError.ConnectionString = sConnection;

            cmdUError.Connection = conUError;
            cmdUError.CommandType = CommandType.StoredProcedure; 
            
            cmdUError.CommandText = "DBPKG_USERSIDE.DBP_INSERT_PROCESS_ERROR";

            OracleParameter param0 = new OracleParameter("P_DOCUMENT_WORKFLOW_ID", OracleType.VarChar);
            param0.Direction = ParameterDirection.Input;
            param0.Value = sDocumentID;
            cmdUError.Parameters.Add(param0);   
         
            OracleParameter param = new OracleParameter("P_ERR_MESSAGE", OracleType.VarChar);
            param.Direction = ParameterDirection.Input;
            param.Value = sErrMessage;
            cmdUError.Parameters.Add(param);

            OracleParameter param1 = new OracleParameter("P_SOURCE", OracleType.VarChar);
            param1.Direction = ParameterDirection.Input;
            param1.Value = sSource;
            cmdUError.Parameters.Add(param1);
       
            try
            {
                conUError.Open();

                cmdUError.ExecuteNonQuery();
            }
            finally
            {
                conUError.Close();
            }
        }

        
        public DataTable GetWorkflowErrors(string sDocumentID)
        {            
            string sConnection = DatabaseConfig.WorkflowDBConnectionString;

            OracleConnection conUError = new OracleConnection();
            OracleCommand cmdUError = new OracleCommand();

            OracleDataAdapter adpErrors = new OracleDataAdapter();
            DataTable dtErrors          = new DataTable();

            conUError.ConnectionString = sConnection;

            cmdUError.Connection = conUError;
            cmdUError.CommandType = CommandType.StoredProcedure;

            cmdUError.CommandText = "DBPKG_USERSIDE.DBP_GET_WORKFLOW_ERRORS";

            OracleParameter param0 = new OracleParameter("P_DOCUMENT_WORKFLOW_ID", OracleType.VarChar);
            param0.Direction = ParameterDirection.Input;
            param0.Value = sDocumentID;
            cmdUError.Parameters.Add(param0);

            OracleParameter param1 = new OracleParameter("P_REF_CUR", OracleType.Cursor);
            param1.Direction = ParameterDirection.Output;
            param1.Value = null;
            cmdUError.Parameters.Add(param1);

            adpErrors.SelectCommand = cmdUError;
            // Fill opens the closed connection itself, loads the rows returned through P_REF_CUR
            // into dtErrors, and closes the connection again. With no rows, the table comes back
            // empty.
            adpErrors.Fill(dtErrors);

            return dtErrors;
        }
        #endregion    
   }
    #endregion
}
