/*
 * Maps workflow documents between an Oracle schema and the program's Document objects by calling
 * stored procedures in several packages. Most methods build an ArrayList of parameters through
 * OracleDatabaseHelper and pass it to ExecuteQuery or ExecuteScaler. A query adds a ref-cursor
 * output as its last parameter when it wants rows back. The control-element methods and a few
 * others open their own OracleConnection from DatabaseConfig instead. Every method that returns a
 * Document or a document list turns its rows into Documents through MakeDocument, so the columns
 * MakeDocument reads bind all of those procedures. The write methods read the stored row back
 * through GetDocumentByID, and WebsiteConfig.HRIntegrated chooses between WORKFLOW_DOCUMENT_PKG
 * and its CORE package for several queries.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Data.OracleClient;
using MIBERA.Workflow.Configuration;
using System.ComponentModel;
using MIBERA.Workflow.DocumentBase;
using System.Linq.Expressions;


namespace MIBERA.Workflow.WorkflowDocument
{
    /// <summary>
    /// Has only static methods and no fields, so nothing is shared between calls except the
    /// database. Each method builds its own parameter list, and in some cases its own connection.
    /// </summary>
    public class OracleDocumentDataAccess
    {


        #region Direct Approval

        /// <summary>
        /// Finds the single workflow row of a document and turns it into a workflow item.
        /// MakeDocumentWorkflow then runs a second query to load the document itself.
        /// </summary>
        internal static OracleDocumentWorkflowItem GetWorkflowItem(int documentID)
        {
            string _ProcedureText = "WORKFLOW_DOCUMENT_PKG.USP_Select_Document_Workflow";

            ArrayList _Params = new ArrayList();
            _Params.Add(OracleDatabaseHelper.CreateIntParameter("P_document_id", documentID));
            // The ref-cursor output parameter is how the procedure hands back its result set. The
            // same pattern closes every query in this class that reads rows.
            _Params.Add(OracleDatabaseHelper.CreateRefCursorParameter("p_ref_cur"));
            DataTable _Workflows = OracleDatabaseHelper.ExecuteQuery(_ProcedureText, _Params);
            // Exactly one workflow row is expected for the document. Zero or several rows throw.
            if (_Workflows.Rows.Count != 1)
                throw new InvalidOperationException("Workflow entries, should =1");

            // Only reached when exactly one row came back, so Rows[0] always exists here.
            return MakeDocumentWorkflow(_Workflows.Rows[0]);
        }

        /// <summary>
        /// Builds a workflow item from a workflow row. The document details come from a fresh
        /// GetDocumentByID call keyed by the row's document_id, while Status and WorkflowID come
        /// from the workflow row itself. Each call therefore costs one extra query.
        /// </summary>
        public static OracleDocumentWorkflowItem MakeDocumentWorkflow(DataRow row)
        {
            Document _Document = new Document();
            // int.Parse works on the string form, so a NULL document_id, which becomes an empty
            // string, throws FormatException before any lookup.
            Document docDetail = GetDocumentByID(int.Parse(row["document_id"].ToString()));

            // If no document matches the id, GetDocumentByID returns null and the blank Document
            // is used, so the item still carries the workflow fields. Enum.Parse needs
            // document_status to be a Status member name. new Guid throws FormatException unless
            // document_workflow_id holds a guid string.
            return new OracleDocumentWorkflowItem(docDetail ?? _Document)
            {
                Status = (Status)Enum.Parse(typeof(Status), row["document_status"].ToString()),
                WorkflowID = new Guid(row["document_workflow_id"].ToString()),
            };
        }

        /// <summary>
        /// Returns the raw rows of the approval check for one document and user without mapping
        /// them. Callers read the columns themselves.
        /// </summary>
        public static System.Data.DataTable getDocumentApprovalByDocID(string sUsername, int nDocumentID)
        {
            ArrayList _Params = new ArrayList();
            _Params.Add(OracleDatabaseHelper.CreateIntParameter("P_DOC_ID", nDocumentID));
            _Params.Add(OracleDatabaseHelper.CreateStringParameter("P_USERNAME", sUsername));
            _Params.Add(OracleDatabaseHelper.CreateRefCursorParameter("P_REF_CUR"));


            // Oracle matches unquoted package and procedure names regardless of case, so "Pkg_DMS"
            // resolves like an upper-case name.
            return OracleDatabaseHelper.ExecuteQuery("Pkg_DMS.DBP_CHECK_DOCUMENT_APPROVAL", _Params);
        }

        /// <summary>
        /// Returns a user's group rows from the DMS package as an unmapped DataTable.
        /// </summary>
        public static System.Data.DataTable getUserGroup(string sUsername)
        {
            ArrayList _Params = new ArrayList();
            _Params.Add(OracleDatabaseHelper.CreateStringParameter("P_USERNAME", sUsername));
            _Params.Add(OracleDatabaseHelper.CreateRefCursorParameter("P_REF_CUR"));


            return OracleDatabaseHelper.ExecuteQuery("Pkg_DMS.DBP_getUserGroup", _Params);
        }
        #endregion


        #region Document

        /// <summary>
        /// Fetches one document by id and maps it. The write methods in this class also call it to
        /// read back what the database stored.
        /// </summary>
        public static Document GetDocumentByID(int id)
        {
            string _ProcedureText = "WORKFLOW_DOCUMENT_PKG.USP_Select_Document_By_ID";

            ArrayList _Params = new ArrayList();
            _Params.Add(OracleDatabaseHelper.CreateIntParameter("P_document_id", id));
            _Params.Add(OracleDatabaseHelper.CreateRefCursorParameter("p_ref_cur"));

            DataTable _Documents = OracleDatabaseHelper.ExecuteQuery(_ProcedureText, _Params);

            // null is returned when no row matches the id.
            if (_Documents.Rows.Count > 0)
            {
                // Only the first row is mapped. Any further rows for the same id are ignored.
                return MakeDocument(_Documents.Rows[0]);
            }
            else
            {
                return null;
            }
        }




        /// <summary>
        /// Converts one result row into a Document. Apart from Initiator, NeedsAction and
        /// Action_Title, every column it reads must be in the row, or the DataRow indexer throws
        /// ArgumentException. Those columns are TRANSACTION_ID, document_id, document_title, note,
        /// document_depositor, document_description, document_category, document_status,
        /// created_date, last_updated_date, document_workflow_id, READFLAG,
        /// ACTIVITY_QUALIFIED_NAME, WFL_DOC_ID, wfl_obj_id, wfl_obj_value, ALLOW_FORM_EDIT and
        /// user_name.
        /// </summary>
        public static Document MakeDocument(DataRow row)
        {
            // Each field is filled from the row in turn. A property whose column is optional and
            // absent, or NULL where NULL is checked, keeps the value the new Document starts with.
            Document _Document = new Document();
            // Initiator and NeedsAction are optional columns and are read only when the cursor
            // returns them. Every other column read here must be present.
            if (row.Table.Columns.Contains("Initiator"))
                _Document.Initiator = Convert.ToString(row["Initiator"]);
            // An empty TRANSACTION_ID leaves Transaction_ID at its default instead of failing to
            // parse.
            if (!String.IsNullOrEmpty(row["TRANSACTION_ID"].ToString()))
                _Document.Transaction_ID = int.Parse(row["TRANSACTION_ID"].ToString());
            // document_id must hold a number, because a NULL cell turns into an empty string and
            // int.Parse throws on it.
            _Document.ID = int.Parse(row["document_id"].ToString());
            // NULL text columns become empty strings here, since DBNull's ToString returns an
            // empty string. Title, note, depositor and description are therefore never null after
            // mapping.
            _Document.Title = row["document_title"].ToString();
            _Document.Note = row["note"].ToString();

            _Document.Depositor = row["document_depositor"].ToString();
            _Document.Description = row["document_description"].ToString();
            // Category and status text must match the enum member names exactly, or Enum.Parse
            // throws.
            _Document.Category = (Category)Enum.Parse(typeof(Category), row["document_category"].ToString());

            // The try mainly covers rows that have no Action_Title column: the indexer throws and
            // the catch falls back to the status for both fields. If document_status itself is not
            // a Status name, the catch repeats the same Enum.Parse and the exception leaves the
            // method.
            try
            {
                // When there is no action title, or it equals the status, the status also serves
                // as the action title. Otherwise the action title is shown. In both cases
                // "Archived" is displayed as "Finished".
                if (string.IsNullOrEmpty(row["Action_Title"].ToString()) || row["document_status"].ToString() == row["Action_Title"].ToString())
                {
                    // For example, document_status "Archived" with an empty Action_Title gives the
                    // title "Finished". Any other status text is copied unchanged as the title.
                    _Document.Status = (Status)Enum.Parse(typeof(Status), row["document_status"].ToString());
                    _Document.Document_Action_Title = row["document_status"].ToString() == "Archived" ? "Finished" : (row["document_status"].ToString());
                }
                else
                {
                    _Document.Status = (Status)Enum.Parse(typeof(Status), row["document_status"].ToString());
                    // In this branch Status still comes from document_status, but the title shows
                    // the Action_Title text. Only an Action_Title of exactly "Archived" is
                    // rewritten to "Finished".
                    _Document.Document_Action_Title = (row["Action_Title"].ToString() == "Archived") ? "Finished" : (row["Action_Title"].ToString());
                }
            }
            catch
            {
                _Document.Status = (Status)Enum.Parse(typeof(Status), row["document_status"].ToString());
                // The fallback copies the status text as it is, without the "Archived" to
                // "Finished" rewrite used in the try.
                _Document.Document_Action_Title = row["document_status"].ToString();
            }

            // Dates go through their string form, so they are parsed with the current culture.
            _Document.CreatedDate = DateTime.Parse(row["created_date"].ToString());
            _Document.LastUpdatedDate = DateTime.Parse(row["last_updated_date"].ToString());
            // Convert.ToString turns a NULL workflow id into an empty string rather than throwing,
            // unlike the Guid constructor in MakeDocumentWorkflow.
            _Document.WorkflowId = Convert.ToString(row["document_workflow_id"]);

            // A NULL READFLAG becomes -1 before the cast to ReadStatus.
            _Document.ReadStatus = (ReadStatus)(row["READFLAG"] == System.DBNull.Value ? -1 : Convert.ToInt32(row["READFLAG"]));
            // A NULL activity name becomes an empty string, so ActivityName is never null after
            // mapping.
            _Document.ActivityName = (row["ACTIVITY_QUALIFIED_NAME"] == System.DBNull.Value) ? string.Empty : row["ACTIVITY_QUALIFIED_NAME"].ToString();
            // WFL_DOC_ID stays null when the column is NULL, rather than becoming 0.
            _Document.WFL_DOC_ID = (row["WFL_DOC_ID"] != System.DBNull.Value) ? Convert.ToInt32(row["WFL_DOC_ID"]) : (int?)null;
            // NULL wfl_obj_id and wfl_obj_value leave WorkflowObjectId and WorkflowObjectValue as
            // the new Document has them.
            if (row["wfl_obj_id"] != DBNull.Value)
            {
                _Document.WorkflowObjectId = Convert.ToInt32(row["wfl_obj_id"]);
            }
            if (row["wfl_obj_value"] != DBNull.Value)
            {
                _Document.WorkflowObjectValue = Convert.ToString(row["wfl_obj_value"]);
            }
            if (row["ALLOW_FORM_EDIT"] != DBNull.Value)
            {
                // Only the number 1 means editable, which matches the 1 or 0 written by
                // InsertDocumentWorkflow. Any other number gives false.
                _Document.AllowFormEdit = (1 == Convert.ToInt32(row["ALLOW_FORM_EDIT"]));
            }
            // GetAllNeedToApproveDocuments adds this column itself. Rows from other queries may
            // lack it, and the Contains check keeps the indexer from throwing. The added column
            // has no type given, so it holds strings: true becomes "True", which Convert.ToBoolean
            // parses back to true.
            if (row.Table.Columns.Contains("NeedsAction") && row["NeedsAction"] != DBNull.Value)
            {
                _Document.NeedsAction = Convert.ToBoolean(row["NeedsAction"]);
            }
            _Document.user_name = Convert.ToString(row["user_name"]);

            return _Document;
        }

        /// <summary>
        /// Looks up a document by its workflow instance guid, bound through the helper's
        /// unique-identifier parameter.
        /// </summary>
        public static Document GetDocument(Guid workflowid)
        {
            string _ProcedureText = "WORKFLOW_DOCUMENT_PKG.USP_Select_Doc_Workflow_info";

            ArrayList _Params = new ArrayList();
            _Params.Add(OracleDatabaseHelper.CreateUniqueIdentifierParameter("P_document_workflow_id", workflowid));
            _Params.Add(OracleDatabaseHelper.CreateRefCursorParameter("p_ref_cur"));

            DataTable _Documents = OracleDatabaseHelper.ExecuteQuery(_ProcedureText, _Params);

            Document _Document = new Document();

            // When several rows come back, the last one wins. When none come back, a blank
            // Document is returned rather than null.
            foreach (DataRow documentRow in _Documents.Rows)
            {
                _Document = MakeDocument(documentRow);
            }

            return _Document;
        }

        /// <summary>
        /// Sends the workflow id as a plain string parameter instead of a unique-identifier
        /// parameter. It calls the same procedure as the Guid overload.
        /// </summary>
        public static Document GetDocument(string workflowid)
        {
            string _ProcedureText = "WORKFLOW_DOCUMENT_PKG.USP_Select_Doc_Workflow_info";

            ArrayList _Params = new ArrayList();
            _Params.Add(OracleDatabaseHelper.CreateStringParameter("P_document_workflow_id", workflowid));
            _Params.Add(OracleDatabaseHelper.CreateRefCursorParameter("p_ref_cur"));
            DataTable _Documents = OracleDatabaseHelper.ExecuteQuery(_ProcedureText, _Params);

            Document _Document = new Document();

            // This follows the same rule as the Guid overload: the last row wins, and an empty
            // result gives a blank Document.
            foreach (DataRow documentRow in _Documents.Rows)
            {
                _Document = MakeDocument(documentRow);
            }

            return _Document;
        }

        /// <summary>
        /// Writes only the status of a document, because the procedure receives just its id and
        /// status text. It then refreshes the caller's object from the stored row.
        /// </summary>
        public static void UpdateDocumentRecord(IDocument document)
        {
            string _ProcedureText = "WORKFLOW_DOCUMENT_PKG.USP_Update_Document";

            ArrayList _Params = new ArrayList();
            _Params.Add(OracleDatabaseHelper.CreateIntParameter("P_document_id", document.ID));
            // Status.ToString() sends the enum member name, the same text MakeDocument later turns
            // back into a Status with Enum.Parse.
            _Params.Add(OracleDatabaseHelper.CreateStringParameter("P_document_status", document.Status.ToString()));

            // The return value of ExecuteScaler is not used. The call is made only for the update
            // it performs.
            OracleDatabaseHelper.ExecuteScaler(_ProcedureText, _Params);

            // The row is read back so that dates and status set by the database are copied onto
            // the caller's object.
            Document _Updated = GetDocumentByID(document.ID);
            // If the row cannot be read back, GetDocumentByID returns null and these property
            // reads throw NullReferenceException.
            document.ID = _Updated.ID;
            document.CreatedDate = _Updated.CreatedDate;
            document.LastUpdatedDate = _Updated.LastUpdatedDate;
            document.Status = _Updated.Status;
        }

        #endregion


        #region DocumentWorkflow

        /// <summary>
        /// Adds a workflow entry that links a document to a workflow instance, an approval user and
        /// an activity qualified name, together with a read flag and the form-edit permission.
        /// </summary>
        public static void InsertDocumentWorkflow(IDocument document, Guid workflowInstanceId, string approvalUserName, string activityQualifiedName, int readFlag, bool allowFormEdit)
        {
            string _ProcedureText = "WORKFLOW_DOCUMENT_PKG.USP_Insert_Document_Workflow";

            ArrayList _Params = new ArrayList();
            _Params.Add(OracleDatabaseHelper.CreateIntParameter("P_document_id", document.ID));
            _Params.Add(OracleDatabaseHelper.CreateStringParameter("P_document_approval_user", approvalUserName));
            // The is-group flag is fixed at 0, so the entry is always recorded for a single user.
            _Params.Add(OracleDatabaseHelper.CreateIntParameter("P_document_is_group", 0));
            _Params.Add(OracleDatabaseHelper.CreateUniqueIdentifierParameter("P_document_workflow_id", workflowInstanceId));
            // The status comes from the document object at the moment of the call, so
            // document.Status must already hold the value to store.
            _Params.Add(OracleDatabaseHelper.CreateStringParameter("P_document_status", document.Status.ToString()));
            _Params.Add(OracleDatabaseHelper.CreateStringParameter("P_ACTIVITY_QUALIFIED_NAME", activityQualifiedName));
            _Params.Add(OracleDatabaseHelper.CreateIntParameter("P_READFLAG", readFlag));
            // The boolean is stored as 1 or 0, and MakeDocument reads it back with 1 meaning true.
            _Params.Add(OracleDatabaseHelper.CreateIntParameter("p_allow_form_edit", allowFormEdit ? 1 : 0));
            OracleDatabaseHelper.ExecuteScaler(_ProcedureText, _Params);
        }





        /// <summary>
        /// Matches the six-argument overload and adds a transaction id. When the id is 0 or less,
        /// both overloads send exactly the same parameters.
        /// </summary>
        public static void InsertDocumentWorkflow(IDocument document, Guid workflowInstanceId, string approvalUserName, string activityQualifiedName, int readFlag, bool allowFormEdit, int nTransactionID)
        {
            string _ProcedureText = "WORKFLOW_DOCUMENT_PKG.USP_Insert_Document_Workflow";

            ArrayList _Params = new ArrayList();
            _Params.Add(OracleDatabaseHelper.CreateIntParameter("P_document_id", document.ID));
            _Params.Add(OracleDatabaseHelper.CreateStringParameter("P_document_approval_user", approvalUserName));
            _Params.Add(OracleDatabaseHelper.CreateIntParameter("P_document_is_group", 0));
            _Params.Add(OracleDatabaseHelper.CreateUniqueIdentifierParameter("P_document_workflow_id", workflowInstanceId));
            _Params.Add(OracleDatabaseHelper.CreateStringParameter("P_document_status", document.Status.ToString()));
            _Params.Add(OracleDatabaseHelper.CreateStringParameter("P_ACTIVITY_QUALIFIED_NAME", activityQualifiedName));
            _Params.Add(OracleDatabaseHelper.CreateIntParameter("P_READFLAG", readFlag));
            _Params.Add(OracleDatabaseHelper.CreateIntParameter("p_allow_form_edit", allowFormEdit ? 1 : 0));

            // The group id is sent as an explicit NULL and the transaction id is added, but only
            // when the transaction id is positive. Otherwise the procedure gets the same
            // parameters as the overload above.
            if (nTransactionID > 0)
            {
                // A DBNull value carries no type of its own, so this parameter is created directly
                // with OracleType.Number rather than through the helper.
                OracleParameter _GroupIdParam = new OracleParameter("P_GROUP_ID", OracleType.Number);
                _GroupIdParam.Value = DBNull.Value;
                _Params.Add(_GroupIdParam);
                //INSERT THE TRANSACTTON ID
                _Params.Add(OracleDatabaseHelper.CreateIntParameter("P_USER_TRANSACTION_ID", nTransactionID));
            }


            OracleDatabaseHelper.ExecuteScaler(_ProcedureText, _Params);
        }

        /// <summary>
        /// Records a workflow entry with a group id: the same fields as the user inserts, plus
        /// P_GROUP_ID set to nGroupID.
        /// </summary>
        public static void InsertDocumentWorkflowGroup(IDocument document, Guid workflowInstanceId, string approvalUserName, string activityQualifiedName, int readFlag, bool allowFormEdit, int nGroupID)
        {
            string _ProcedureText = "WORKFLOW_DOCUMENT_PKG.USP_Insert_Document_Workflow";

            ArrayList _Params = new ArrayList();
            _Params.Add(OracleDatabaseHelper.CreateIntParameter("P_document_id", document.ID));
            _Params.Add(OracleDatabaseHelper.CreateStringParameter("P_document_approval_user", approvalUserName));
            _Params.Add(OracleDatabaseHelper.CreateIntParameter("P_document_is_group", 0));
            _Params.Add(OracleDatabaseHelper.CreateUniqueIdentifierParameter("P_document_workflow_id", workflowInstanceId));
            _Params.Add(OracleDatabaseHelper.CreateStringParameter("P_document_status", document.Status.ToString()));
            _Params.Add(OracleDatabaseHelper.CreateStringParameter("P_ACTIVITY_QUALIFIED_NAME", activityQualifiedName));
            _Params.Add(OracleDatabaseHelper.CreateIntParameter("P_READFLAG", readFlag));
            _Params.Add(OracleDatabaseHelper.CreateIntParameter("p_allow_form_edit", allowFormEdit ? 1 : 0));
            // This overload passes a group id but still sends P_document_is_group as 0, like the
            // others.
            _Params.Add(OracleDatabaseHelper.CreateIntParameter("P_GROUP_ID", nGroupID));

            OracleDatabaseHelper.ExecuteScaler(_ProcedureText, _Params);
        }
        #endregion


        /// <summary>
        /// Inserts a new document row from the caller's object. It then reads the row back by the
        /// generated id and copies ID, dates and status onto the object, so the object matches the
        /// database after the call.
        /// </summary>
        public static void CreateDocumentRecord(IDocument document)
        {
            string _ProcedureText = "WORKFLOW_DOCUMENT_PKG.USP_Insert_Document";

            ArrayList _Params = new ArrayList();
            _Params.Add(OracleDatabaseHelper.CreateStringParameter("P_document_title", document.Title));
            _Params.Add(OracleDatabaseHelper.CreateStringParameter("P_document_description", document.Description));
            _Params.Add(OracleDatabaseHelper.CreateStringParameter("P_document_depositor", document.Depositor));
            // The category is stored as its enum name, which lets MakeDocument's Enum.Parse read
            // it back.
            _Params.Add(OracleDatabaseHelper.CreateStringParameter("P_document_category", document.Category.ToString()));
            _Params.Add(OracleDatabaseHelper.CreateStringParameter("P_WFL_OBJ_VALUE", document.WorkflowObjectValue));
            _Params.Add(OracleDatabaseHelper.CreateStringParameter("P_note", document.Note));
            _Params.Add(OracleDatabaseHelper.CreateIntParameter("P_WFL_OBJ_ID", document.WorkflowObjectId));
            // The procedure returns the new document id through this out parameter, and that id is
            // used to read the stored row back.
            OracleParameter _DocumentIdParam = OracleDatabaseHelper.CreateIntOutParameter("P_document_id", 0);
            _Params.Add(_DocumentIdParam);
            // The out parameter holds the new id only after this call returns, so it is read
            // below, never before.
            OracleDatabaseHelper.ExecuteScaler(_ProcedureText, _Params);

            // If the insert returned no row, GetDocumentByID yields null and the next line throws.
            Document _Document = GetDocumentByID(Convert.ToInt32(_DocumentIdParam.Value));

            document.ID = _Document.ID;
            document.CreatedDate = _Document.CreatedDate;
            document.LastUpdatedDate = _Document.LastUpdatedDate;
            document.Status = _Document.Status;
        }



        /// <summary>
        /// Lists the documents waiting for one user. Filters go to the procedure as optional
        /// parameters. The fetched rows are then chosen and flagged in memory according to
        /// bUnreadTasks and sNeedsAction, and each kept row is mapped with MakeDocument.
        /// </summary>
        public static DocumentListBase GetAllNeedToApproveDocuments
            (DataTable menuForms, string userName, int wflObjectId, string wflObjectValue
            , DateTime? dtiFromDate, DateTime? dtiToDate, string initiatorName, int departmentID, bool bUnreadTasks, int taskID, string menuId, string sNeedsAction)
        {
            // Starts empty and is always replaced by one of the two package names below before the
            // query runs.
            String _ProcedureText = string.Empty;


            // HR-integrated installations read from WORKFLOW_DOCUMENT_PKG, and all others read
            // from the CORE package with the same procedure name.
            if (WebsiteConfig.HRIntegrated)
                _ProcedureText = "WORKFLOW_DOCUMENT_PKG.USP_GetInWorkflowDocForUser";
            else
                _ProcedureText = "WORKFLOW_DOCUMENT_PKG_CORE.USP_GetInWorkflowDocForUser";


            ArrayList _Params = new ArrayList();
            // The user name, object id and object value are always sent. The parameters after them
            // appear only when their filter is set.
            _Params.Add(OracleDatabaseHelper.CreateStringParameter("P_document_approval_user", userName));
            _Params.Add(OracleDatabaseHelper.CreateIntParameter("P_WFL_OBJ_ID", wflObjectId));
            _Params.Add(OracleDatabaseHelper.CreateStringParameter("P_WFL_OBJ_VALUE", wflObjectValue));
            // Optional filters are added only when set. Omitted parameters are left to the
            // procedure's own defaults.
            if (!string.IsNullOrEmpty(initiatorName))
            {
                _Params.Add(OracleDatabaseHelper.CreateStringParameter("P_Initiator", initiatorName));
            }
            // The department is always sent here, even -1. The all-users listing below leaves it
            // out when it is -1.
            _Params.Add(OracleDatabaseHelper.CreateIntParameter("P_DeptID", departmentID));
            // A taskID of 0 or less sends no task filter.
            if (taskID > 0)
            {
                _Params.Add(OracleDatabaseHelper.CreateIntParameter("P_taskID", taskID));
            }
            if (dtiFromDate.HasValue)
            {
                // 1 January 1900 means "no date given". In that case the parameter is left out, so
                // the procedure applies no lower bound.
                if (dtiFromDate.Value != new DateTime(1900, 1, 1))
                {
                    _Params.Add(OracleDatabaseHelper.CreateDateTimeParameter("P_DATE_FROM", dtiFromDate.Value));
                }
            }

            if (dtiToDate.HasValue)
            {
                // The same 1900-01-01 marker means no upper bound.
                if (dtiToDate.Value != new DateTime(1900, 1, 1))
                {
                    _Params.Add(OracleDatabaseHelper.CreateDateTimeParameter("P_DATE_TO", dtiToDate.Value));
                }
            }
            // Only null leaves the menu filter out. An empty string is still sent as a filter.
            if (menuId != null)
            {
                _Params.Add(OracleDatabaseHelper.CreateStringParameter("P_menuId", menuId));
            }

            // Only "1" is sent to the procedure as a filter. "0" and "2" are handled in this
            // method after the query.
            if (sNeedsAction == "1")
            {
                _Params.Add(OracleDatabaseHelper.CreateIntParameter("P_NEEDS_ACTION", 1));
            }
            // The configuration flag is sent as 1 or 0.
            _Params.Add(OracleDatabaseHelper.CreateIntParameter("P_PAUSE_BY_INTITIATOR", Convert.ToInt32(WebsiteConfig.PauseTaskForInitiatorOnly)));
            _Params.Add(OracleDatabaseHelper.CreateRefCursorParameter("p_ref_cur"));
            // All rows the procedure returns are loaded before any of the in-memory selection
            // below runs.
            DataTable _Documents = OracleDatabaseHelper.ExecuteQuery(_ProcedureText, _Params);
            // This column is added only so MakeDocument can read NeedsAction. A cell left as
            // DBNull is skipped there, so the document keeps its default.
            _Documents.Columns.Add("NeedsAction");
            // Documents is the list type handed back to callers as DocumentListBase.
            DocumentListBase _DocumentList = new Documents();

            // When unread tasks are asked for, only rows with READFLAG 0 are kept, whatever
            // sNeedsAction says.
            if (bUnreadTasks)
            {
                // DataTable.Select filters the rows already fetched, without another query. For
                // example, ten fetched rows of which three have READFLAG 0 yield three documents.
                DataRow[] rows = _Documents.Select("READFLAG = 0");
                foreach (DataRow docsRow in rows)
                {
                    // _drTemp is the same DataRow, not a copy, so setting NeedsAction here changes
                    // the row that MakeDocument reads next.
                    DataRow _drTemp = docsRow;
                    if (!string.IsNullOrEmpty(_drTemp["Needs_action"].ToString()))
                    {
                        // For example, "Flow.AssignDocument,Flow.AssignDocument" splits into two
                        // equal parts, and the lower-case text contains "assigndocument", so
                        // NeedsAction becomes true. "Flow.Listen,Flow.Other" has different parts
                        // and becomes false.
                        string[] _sArray = _drTemp["Needs_action"].ToString().Split(',');

                        // Needs_action holds two comma-separated activity names. The row counts as
                        // needing action only when both names are equal and the name contains
                        // "assigndocument" or "listen", compared in lower case. When the names are
                        // equal but neither word matches, NeedsAction is left unset.
                        if (_sArray[0] == _sArray[1])
                        {
                            if (!string.IsNullOrEmpty(_sArray[0]) && ((_sArray[0]).ToLower().Contains("assigndocument")))
                                _drTemp["NeedsAction"] = true;
                            else if (!string.IsNullOrEmpty(_sArray[0]) && ((_sArray[0]).ToLower().Contains("listen")))
                                _drTemp["NeedsAction"] = true;
                        }
                        else
                            _drTemp["NeedsAction"] = false;
                    }
                    else
                        _drTemp["NeedsAction"] = false;



                    // MakeDocument reads the flag from the added column. A row left as DBNull
                    // there, because the names matched but neither word did, keeps the document's
                    // default NeedsAction.
                    _DocumentList.Add(MakeDocument(_drTemp));
                }
            }
            else
            {

                // "2" also keeps only unread rows. Here an empty Needs_action leaves NeedsAction
                // unset instead of setting it to false.
                if (sNeedsAction == "2")
                {
                    // This is the same in-memory unread filter as in the bUnreadTasks branch,
                    // applied when that flag is off.
                    DataRow[] rows = _Documents.Select("READFLAG = 0");
                    foreach (DataRow docsRow in rows)
                    {
                        DataRow _drTemp = docsRow;
                        if (!string.IsNullOrEmpty(_drTemp["Needs_action"].ToString()))
                        {
                            string[] _sArray = _drTemp["Needs_action"].ToString().Split(',');

                            if (_sArray[0] == _sArray[1])
                            {
                                if (!string.IsNullOrEmpty(_sArray[0]) && ((_sArray[0]).ToLower().Contains("assigndocument")))
                                    _drTemp["NeedsAction"] = true;
                                else if (!string.IsNullOrEmpty(_sArray[0]) && ((_sArray[0]).ToLower().Contains("listen")))
                                    _drTemp["NeedsAction"] = true;
                            }
                            else
                                _drTemp["NeedsAction"] = false;
                        }
                        // Every unread row is added, whether or not it was flagged.
                        _DocumentList.Add(MakeDocument(_drTemp));
                    }
                }
                else
                {
                    // No READFLAG filter applies here, and every fetched row is examined.
                    foreach (DataRow docsRow in _Documents.Rows)
                    {
                        DataRow _drTemp = docsRow;
                        // "0" keeps every row and marks whether it needs action.
                        if (sNeedsAction == "0")
                        {
                            if (!string.IsNullOrEmpty(_drTemp["Needs_action"].ToString()))
                            {
                                string[] _sArray = _drTemp["Needs_action"].ToString().Split(',');

                                if (_sArray[0] == _sArray[1])
                                {
                                    if (!string.IsNullOrEmpty(_sArray[0]) && ((_sArray[0]).ToLower().Contains("assigndocument")))
                                        _drTemp["NeedsAction"] = true;
                                    else if (!string.IsNullOrEmpty(_sArray[0]) && ((_sArray[0]).ToLower().Contains("listen")))
                                        _drTemp["NeedsAction"] = true;
                                }
                                else
                                    _drTemp["NeedsAction"] = false;
                            }
                            else
                                _drTemp["NeedsAction"] = false;

                            // With "0", a row is kept even when it does not need action, and it
                            // then carries false.
                            _DocumentList.Add(MakeDocument(_drTemp));
                        }
                        else
                        {
                            // For any other value of sNeedsAction, a row is returned only when it
                            // needs action. Rows that don't are dropped, not marked false.
                            bool bIsListen = false, bIsAssign = false;
                            if (!string.IsNullOrEmpty(_drTemp["Needs_action"].ToString()))
                            {
                                string[] _sArray = _drTemp["Needs_action"].ToString().Split(',');

                                if (_sArray[0] == _sArray[1])
                                {
                                    if (!string.IsNullOrEmpty(_sArray[0]) && ((_sArray[0]).ToLower().Contains("assigndocument")))
                                        bIsAssign = true;
                                    else if (!string.IsNullOrEmpty(_sArray[0]) && ((_sArray[0]).ToLower().Contains("listen")))
                                        bIsListen = true;
                                }
                                else
                                    _drTemp["NeedsAction"] = false;
                            }
                            else
                                _drTemp["NeedsAction"] = false;

                            // A row is added only in this branch, so rows failing the
                            // listen/assign test never reach the list.
                            if (bIsListen || bIsAssign)
                            {
                                _drTemp["NeedsAction"] = true;
                                // NeedsAction is set to true just before mapping, so every
                                // document in this list comes back with NeedsAction true.
                                _DocumentList.Add(MakeDocument(_drTemp));
                            }
                        }
                    }
                }
            }
            // The list may be empty, but it is never null.
            return _DocumentList;
        }







        /// <summary>
        /// Counts a user's unread tasks by fetching the matching rows and counting them, so the
        /// full cursor is loaded to produce one number. The date markers and the menu filter follow
        /// the same rules as GetAllNeedToApproveDocuments.
        /// </summary>
        public static int Get_WF_UNread_Task_Count(DataTable menuForms, string userName, DateTime? dtiFromDate, DateTime? dtiToDate, string menuId)
        {
            String _ProcedureText = "WORKFLOW_DOCUMENT_PKG.Get_WF_UNread_Task_Count";


            ArrayList _Params = new ArrayList();
            _Params.Add(OracleDatabaseHelper.CreateStringParameter("P_document_approval_user", userName));
            if (dtiFromDate.HasValue)
            {
                if (dtiFromDate.Value != new DateTime(1900, 1, 1))
                {
                    _Params.Add(OracleDatabaseHelper.CreateDateTimeParameter("P_DATE_FROM", dtiFromDate.Value));
                }
            }

            if (dtiToDate.HasValue)
            {
                if (dtiToDate.Value != new DateTime(1900, 1, 1))
                {
                    _Params.Add(OracleDatabaseHelper.CreateDateTimeParameter("P_DATE_TO", dtiToDate.Value));
                }
            }
            if (menuId != null)
            {
                _Params.Add(OracleDatabaseHelper.CreateStringParameter("P_menuId", menuId));
            }

            // Sends the same pause setting as the task listing, so the count and the list are
            // filtered by the same rule.
            _Params.Add(OracleDatabaseHelper.CreateIntParameter("P_PAUSE_BY_INTITIATOR", Convert.ToInt32(WebsiteConfig.PauseTaskForInitiatorOnly)));
            _Params.Add(OracleDatabaseHelper.CreateRefCursorParameter("p_ref_cur"));
            DataTable _Documents = OracleDatabaseHelper.ExecuteQuery(_ProcedureText, _Params);
            // The unread count is the number of rows the cursor returns.
            return _Documents.Rows.Count;
        }


        /// <summary>
        /// Decides whether the workflow's current activity is an assign-document or listen step
        /// that directly follows the user's own activity. Three queries run in order: the current
        /// activity, the user's activity row for its EVENT_ORDER, and the next executing activity
        /// after that order. Each step needs a row from the one before it.
        /// </summary>
        public static void GetUserAction(out bool bIsListen, out bool bIsAssign, string currentWorkflowID, string currentActivityName)
        {

            // Out parameters must be assigned before the method returns, so both start false.
            // Every early exit below then leaves them false.
            bIsAssign = false;
            bIsListen = false;
            string sCurrentActivityQualifiedName = string.Empty;
            DataTable _dtGetCurrentActivity = dtGetCurrentActivity(currentWorkflowID);
            if (_dtGetCurrentActivity != null && _dtGetCurrentActivity.Rows.Count > 0)
            {
                // Only the first current-activity row is used. With no row the name stays empty,
                // and the IsNullOrEmpty guards below then keep both flags false.
                sCurrentActivityQualifiedName = _dtGetCurrentActivity.Rows[0]["QUALIFIED_NAME"].ToString();
            }
            DataTable _dtGetUserActivity = dtGetUserActivity(currentWorkflowID, currentActivityName);
            if (_dtGetUserActivity != null && _dtGetUserActivity.Rows.Count > 0)
            {
                // EVENT_ORDER of the user's own activity row marks the point after which the next
                // executing activity is looked up.
                int intEventOrder = Convert.ToInt32(_dtGetUserActivity.Rows[0]["EVENT_ORDER"].ToString());

                DataTable _dtGetNextExecutingActivity = dtGetNextExecutingActivity(currentWorkflowID, intEventOrder);
                if (_dtGetNextExecutingActivity != null && _dtGetNextExecutingActivity.Rows.Count > 0)
                {
                    string sNextActivityName = _dtGetNextExecutingActivity.Rows[0]["QUALIFIED_NAME"].ToString();

                    // The next activity must be the current one. A match on name alone with a
                    // different position is not counted.
                    if (sNextActivityName == sCurrentActivityQualifiedName)
                    {
                        // "assigndocument" is tested first, so a name containing both words sets
                        // only bIsAssign. At most one of the outs becomes true.
                        if (!string.IsNullOrEmpty(sCurrentActivityQualifiedName) && ((sCurrentActivityQualifiedName).ToLower().Contains("assigndocument")))
                            bIsAssign = true;
                        else if (!string.IsNullOrEmpty(sCurrentActivityQualifiedName) && ((sCurrentActivityQualifiedName).ToLower().Contains("listen")))
                            bIsListen = true;
                    }
                }
            }
        }


        /// <summary>
        /// Lists in-workflow documents across users. Unlike the single-user listing, every filter
        /// is left to the procedure and every returned row is mapped, with no in-memory selection
        /// or NeedsAction marking.
        /// </summary>
        public static DocumentListBase GetAllNeedToApproveDocumentsForAllUsers(DataTable menuForms
            , int wflObjectId, string wflObjectValue, DateTime? dtiFromDate, DateTime? dtiToDate, string initiatorName, int departmentID, bool bUnreadTasks, string formName, string sTaskIDs, string sender, string username, string sNeedsAction, string sNeedsActionFrom)
        {
            String _ProcedureText = string.Empty;

            if (WebsiteConfig.HRIntegrated)
                _ProcedureText = "WORKFLOW_DOCUMENT_PKG.USP_GetInWorkflowDocForUserAll";
            else
                _ProcedureText = "WORKFLOW_DOCUMENT_PKG_core.USP_GetInWorkflowDocForUserAll";


            ArrayList _Params = new ArrayList();
            _Params.Add(OracleDatabaseHelper.CreateIntParameter("P_WFL_OBJ_ID", wflObjectId));
            _Params.Add(OracleDatabaseHelper.CreateStringParameter("P_WFL_OBJ_VALUE", wflObjectValue));

            // A null or empty initiator sends no initiator filter.
            if (!string.IsNullOrEmpty(initiatorName))
                _Params.Add(OracleDatabaseHelper.CreateStringParameter("P_Initiator", initiatorName));
            // -1 means "all departments" and leaves the parameter out.
            if (departmentID != -1)
                _Params.Add(OracleDatabaseHelper.CreateIntParameter("P_DeptID", departmentID));
            if (!string.IsNullOrEmpty(formName))
                _Params.Add(OracleDatabaseHelper.CreateIntParameter("P_FORM_CODE", Convert.ToInt32(formName)));
            // An empty string is still sent. Only null leaves the task filter out.
            if (sTaskIDs != null)
            {
                _Params.Add(OracleDatabaseHelper.CreateStringParameter("P_taskID", sTaskIDs));
            }
            if (!string.IsNullOrEmpty(sender))
            {
                _Params.Add(OracleDatabaseHelper.CreateStringParameter("P_Sender", sender));
                // The user name is sent only together with a sender.
                if (!string.IsNullOrEmpty(username))
                {
                    _Params.Add(OracleDatabaseHelper.CreateStringParameter("P_username", username));
                }
            }
            // Only "1" is forwarded. Other sNeedsAction values add nothing here, and no row
            // filtering happens afterwards.
            if (sNeedsAction == "1")
            {
                _Params.Add(OracleDatabaseHelper.CreateIntParameter("P_NEEDS_ACTION", 1));
            }
            // P_NEEDSACTIONFROM is always sent, even when null.
            _Params.Add(OracleDatabaseHelper.CreateStringParameter("P_NEEDSACTIONFROM", sNeedsActionFrom));
            if (dtiFromDate.HasValue)
            {
                if (dtiFromDate.Value != new DateTime(1900, 1, 1))
                {
                    _Params.Add(OracleDatabaseHelper.CreateDateTimeParameter("P_DATE_FROM", dtiFromDate.Value));
                }
            }

            if (dtiToDate.HasValue)
            {
                if (dtiToDate.Value != new DateTime(1900, 1, 1))
                {
                    _Params.Add(OracleDatabaseHelper.CreateDateTimeParameter("P_DATE_TO", dtiToDate.Value));
                }
            }
            _Params.Add(OracleDatabaseHelper.CreateRefCursorParameter("p_ref_cur"));
            DataTable _Documents = OracleDatabaseHelper.ExecuteQuery(_ProcedureText, _Params);
            DocumentListBase _DocumentList = new Documents();
            // Each row becomes one Document in the order the procedure returns them.
            foreach (DataRow documentRow in _Documents.Rows)
            {
                _DocumentList.Add(MakeDocument(documentRow));
            }
            return _DocumentList;
        }


        static bool isFormUrlInMenu(DataTable menuForms, string url)
        {
            string sFormUrl = string.Empty;
            // Anything after '$' is dropped. The url is lowercased only in that case, while the
            // menu side is lowercased at the comparison.
            if (url.Contains("$"))
                url = url.Split('$')[0].ToLower();
            for (int j = 0; j < menuForms.Rows.Count; j++)
            {
                sFormUrl = menuForms.Rows[j]["FORM_URL"].ToString();
                // The menu url loses its query string before the prefix and host are removed.
                sFormUrl = sFormUrl.Split('?')[0];
                // These steps run again for every menu row. After the first pass the url is
                // already a path, so repeating them leaves it unchanged.
                url = url.Split('?')[0];
                url = url.Replace("http://", "");
                url = url.Remove(0, url.IndexOf('/'));
                sFormUrl = sFormUrl.Replace("http://", "");
                sFormUrl = sFormUrl.Remove(0, sFormUrl.IndexOf('/'));
                // Host names play no part in the match, because only the paths remain.
                if (sFormUrl.ToLower() == url)
                {
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Looks up the stored workflow process by its assembly location string and returns
        /// DLL_VERSION from the first row.
        /// </summary>
        public static int nGetProcessDLLVersion(string sFullAssemblyName)
        {
            String _ProcedureText = "DBPKG_WORKFLOWDESIGNER.TBL_WFLPROCESS_BY_ASSEMBLY";
            ArrayList _Params = new ArrayList();
            _Params.Add(OracleDatabaseHelper.CreateStringParameter("P_PROCESS_LOC", sFullAssemblyName));
            _Params.Add(OracleDatabaseHelper.CreateRefCursorParameter("P_REF_CURSOR"));
            DataTable _Documents = OracleDatabaseHelper.ExecuteQuery(_ProcedureText, _Params);
            // Only the first row is read, even if several processes share the name.
            if (_Documents != null && _Documents.Rows.Count > 0)
            {
                // -1 means no process row exists for the assembly name.
                return  Convert.ToInt32(_Documents.Rows[0]["DLL_VERSION"].ToString()) ;
            }
            else
                return -1;
        }

        /// <summary>
        /// Returns the PROCESSIMG number stored for the form's process image, read from the first
        /// row.
        /// </summary>
        public static int nGetProcessImageVersion(string sFormID)
        {
            String _ProcedureText = "DBPKG_WORKFLOWDESIGNER.TBL_GET_DOCUMENT_IMG_VERSION";
            ArrayList _Params = new ArrayList();
            _Params.Add(OracleDatabaseHelper.CreateStringParameter("P_FORM", sFormID));
            _Params.Add(OracleDatabaseHelper.CreateRefCursorParameter("P_REF_CURSOR"));
            DataTable _Documents = OracleDatabaseHelper.ExecuteQuery(_ProcedureText, _Params);
            if (_Documents != null && _Documents.Rows.Count > 0)
            {
                // 0 is returned when the form has no image version.
                return Convert.ToInt32(_Documents.Rows[0]["PROCESSIMG"].ToString());
            }
            else
                return 0;
        }


        /// <summary>
        /// Asks the designer package to update the process image number for one document. Nothing
        /// comes back.
        /// </summary>
        public static void Update_Task_Process_Img(int P_DocumentID)
        {
            String _ProcedureText = "DBPKG_WORKFLOWDESIGNER.UPDATE_PROCESSIMG_NUMBER";
            ArrayList _Params = new ArrayList();
            _Params.Add(OracleDatabaseHelper.CreateIntParameter("P_DOCUMENT_ID", P_DocumentID));
            OracleDatabaseHelper.ExecuteScaler(_ProcedureText, _Params);
        }

        /// <summary>
        /// Lists the documents a user has finished, with an optional date range and task filter,
        /// and maps each row through MakeDocument. The dates here are not nullable, so only the
        /// 1900-01-01 marker switches a bound off.
        /// </summary>
        public static DocumentListBase GetFinishedDocuments(String userName, DateTime dtFrom, DateTime dtTo, int nTaskID)
        {
            String _ProcedureText = "WORKFLOW_DOCUMENT_PKG.USP_GetFinnishedDocForUser";

            ArrayList _Params = new ArrayList();

            // The list is created before the query, so an empty result returns an empty list
            // rather than null.
            DocumentListBase _DocumentList = new Documents();
            DataTable _Documents = null;
            _Params.Add(OracleDatabaseHelper.CreateStringParameter("P_UserName", userName));
            // The 1900-01-01 marker means no start date, and the parameter is left out.
            if (dtFrom != new DateTime(1900, 1, 1)
            )
            {
                _Params.Add(OracleDatabaseHelper.CreateDateTimeParameter("P_FROMDATE", dtFrom));
            }
            // The same marker on the end date leaves out the upper bound.
            if (dtTo != new DateTime(1900, 1, 1)
               )
            {
                _Params.Add(OracleDatabaseHelper.CreateDateTimeParameter("P_TODATE", dtTo));
            }
            // Only a positive task id filters the results.
            if (nTaskID > 0)
            {
                _Params.Add(OracleDatabaseHelper.CreateIntParameter("P_TASKID", nTaskID));
            }

            _Params.Add(OracleDatabaseHelper.CreateRefCursorParameter("p_ref_cur"));
            _Documents = OracleDatabaseHelper.ExecuteQuery(_ProcedureText, _Params);

            foreach (DataRow documentRow in _Documents.Rows)
            {
                _DocumentList.Add(MakeDocument(documentRow));
            }
            return _DocumentList;
        }

        /// <summary>
        /// Returns a user's sent documents through the finished-documents procedure, with the same
        /// date and task filters as GetFinishedDocuments.
        /// </summary>
        public static DocumentListBase GetSentDocuments(String userName, DateTime dtFrom, DateTime dtTo, int nTaskID)
        {
            String _ProcedureText = "WORKFLOW_DOCUMENT_PKG.USP_GetFinnishedDocForUser";

            ArrayList _Params = new ArrayList();

            DocumentListBase _DocumentList = new Documents();
            DataTable _Documents = null;
            _Params.Add(OracleDatabaseHelper.CreateStringParameter("P_UserName", userName));
            // P_IsSent = 1 is the only difference from the finished-documents query, and the
            // procedure uses it to return sent tasks instead.
            _Params.Add(OracleDatabaseHelper.CreateIntParameter("P_IsSent", 1));
            if (dtFrom != new DateTime(1900, 1, 1)
            )
            {
                _Params.Add(OracleDatabaseHelper.CreateDateTimeParameter("P_FROMDATE", dtFrom));
            }
            if (dtTo != new DateTime(1900, 1, 1)
               )
            {
                _Params.Add(OracleDatabaseHelper.CreateDateTimeParameter("P_TODATE", dtTo));
            }
            if (nTaskID > 0)
            {
                _Params.Add(OracleDatabaseHelper.CreateIntParameter("P_TASKID", nTaskID));
            }
            _Params.Add(OracleDatabaseHelper.CreateRefCursorParameter("p_ref_cur"));
            _Documents = OracleDatabaseHelper.ExecuteQuery(_ProcedureText, _Params);

            foreach (DataRow documentRow in _Documents.Rows)
            {
                _DocumentList.Add(MakeDocument(documentRow));
            }
            return _DocumentList;
        }




        /// <summary>
        /// Sets the read flag of one user's workflow entry, found by document id, approval user,
        /// status and workflow id.
        /// </summary>
        public static void UpdateDocumentReadStatus(int DocumentID, String ApprovalUserName, String WorkflowInstanceId, string DocumentStatus, ReadStatus readFlag)
        {
            string _ProcedureText = "WORKFLOW_DOCUMENT_PKG.UPDATE_READ_STATUS";

            ArrayList _Params = new ArrayList();
            _Params.Add(OracleDatabaseHelper.CreateStringParameter("P_document_approval_user", ApprovalUserName));
            _Params.Add(OracleDatabaseHelper.CreateIntParameter("P_document_id", DocumentID));
            _Params.Add(OracleDatabaseHelper.CreateStringParameter("P_document_status", DocumentStatus));
            _Params.Add(OracleDatabaseHelper.CreateStringParameter("P_document_workflow_id", WorkflowInstanceId));
            // The ReadStatus enum is sent as its integer value, the same number MakeDocument casts
            // back from READFLAG.
            _Params.Add(OracleDatabaseHelper.CreateIntParameter("P_READFLAG", (int)readFlag));

            OracleDatabaseHelper.ExecuteScaler(_ProcedureText, _Params);
        }

        /// <summary>
        /// Fetches a document's archive id and reference number through two out parameters and
        /// writes them into the ref arguments.
        /// </summary>
        public static void GetRefNoArchiveID(int Document_Id, ref String Ref_No, ref int Archive_Id)
        {
            string _ProcedureText = "WORKFLOW_DOCUMENT_PKG.GET_ARCHIVE_ID_AND_REF_NO";

            ArrayList _Params = new ArrayList();
            _Params.Add(OracleDatabaseHelper.CreateIntParameter("P_DOCUMENT_ID", Document_Id));
            OracleParameter _RefNoParam = OracleDatabaseHelper.CreateStringOutParameter("P_REF_NO", string.Empty);
            // Reference numbers longer than 30 characters cannot be returned through this
            // parameter.
            _RefNoParam.Size = 30;
            _Params.Add(_RefNoParam);
            OracleParameter _ArchiveFKIdParam = OracleDatabaseHelper.CreateIntOutParameter("P_ARCHIVE_ID", 0);
            _ArchiveFKIdParam.Size = 15;
            _Params.Add(_ArchiveFKIdParam);

            // The out parameters hold their values only after this call.
            OracleDatabaseHelper.ExecuteScaler(_ProcedureText, _Params);

            // Both values are read from the out parameters once the call has completed.
            Archive_Id = Convert.ToInt32(_ArchiveFKIdParam.Value);
            // Convert.ToString turns a NULL reference number into an empty string.
            Ref_No = Convert.ToString(_RefNoParam.Value);
        }




        /// <summary>
        /// Reads the workflow document id of a document through an out parameter and writes it into
        /// the ref argument.
        /// </summary>
        public static void GER_Wfl_DOC_ID_BY_DOC_ID(int Document_Id, ref int WFL_DOC_ID)
        {
            string _ProcedureText = "WORKFLOW_DOCUMENT_PKG.GET_WFL_DOC_ID_BY_DOC_ID";

            ArrayList _Params = new ArrayList();
            _Params.Add(OracleDatabaseHelper.CreateIntParameter("P_DOCUMENT_ID", Document_Id));
            // The initial 0 is replaced by the value the procedure writes.
            OracleParameter _WFLDocIdParam = OracleDatabaseHelper.CreateIntOutParameter("P_WFL_DOC_ID", 0);
            _WFLDocIdParam.Size = 15;
            _Params.Add(_WFLDocIdParam);
            OracleDatabaseHelper.ExecuteScaler(_ProcedureText, _Params);

            // Convert.ToInt32 reads the value the procedure wrote into the out parameter.
            WFL_DOC_ID = Convert.ToInt32(_WFLDocIdParam.Value);
        }






        /// <summary>
        /// Passes the workflow id, two transaction ids and the current and approving activity names
        /// to the delete procedure. Which rows are removed is decided there.
        /// </summary>
        public static void DeleteDocumentRecords(String sWorkflowID, int TransactionID1, string sCurrentActivityQualifiedName, string sApproveActivityQualifiedName,int nActionTransactionID)
        {
            string _ProcedureText = "WORKFLOW_DOCUMENT_PKG.DBP_DELETE_TBL_DOCUMENTS";

            ArrayList _Params = new ArrayList();
            _Params.Add(OracleDatabaseHelper.CreateStringParameter("P_WORKFLOW_ID", sWorkflowID));
            _Params.Add(OracleDatabaseHelper.CreateIntParameter("P_TRANSACTION_ID1", TransactionID1));
            // The activity names are bound as NCLOBs rather than as plain strings.
            OracleParameter _CurrentActivityParam = new OracleParameter("P_CurrentActivityQualifiedName", OracleType.NClob);
            _CurrentActivityParam.Value = sCurrentActivityQualifiedName;
            _Params.Add(_CurrentActivityParam);
            OracleParameter _ApproveActivityParam = new OracleParameter("P_ApproveActivityQualifiedName", OracleType.NClob);
            _ApproveActivityParam.Value = sApproveActivityQualifiedName;
            _Params.Add(_ApproveActivityParam);
            _Params.Add(OracleDatabaseHelper.CreateIntParameter("P_ACTION_TRANSACTION_ID", nActionTransactionID));
            OracleDatabaseHelper.ExecuteScaler(_ProcedureText, _Params);
        }
        /// <summary>
        /// Runs the group update procedure for one workflow id.
        /// </summary>
        public static void UpdateGroupDocumentRecords(String sWorkflowID)
        {
            string _ProcedureText = "WORKFLOW_DOCUMENT_PKG.SP_UPDATE_TBL_DOCUMENTS";

            ArrayList _Params = new ArrayList();
            _Params.Add(OracleDatabaseHelper.CreateStringParameter("P_WORKFLOW_ID", sWorkflowID));
            // This is run as a query, but the result is not used.
            OracleDatabaseHelper.ExecuteQuery(_ProcedureText, _Params);
        }

        /// <summary>
        /// Returns the current activity rows of a workflow. GetUserAction reads QUALIFIED_NAME from
        /// the first of them. The procedure is called without a package prefix.
        /// </summary>
        public static System.Data.DataTable dtGetCurrentActivity(string sWorkflowGUID)
        {
            string _ProcedureText = "GET_CURRENT_ACTIVITY";

            ArrayList _Params = new ArrayList();
            _Params.Add(OracleDatabaseHelper.CreateStringParameter("P_DOCUMENT_WORKFLOW_ID", sWorkflowGUID));
            _Params.Add(OracleDatabaseHelper.CreateRefCursorParameter("P_REFCURSOR"));
            // The empty table is replaced by the query result when the call succeeds. When it
            // fails, the exception propagates.
            DataTable _Taskrecords = new DataTable();
            try
            {
                _Taskrecords = OracleDatabaseHelper.ExecuteQuery(_ProcedureText, _Params);
            }
            catch (Exception ex)
            {

                // The exception is thrown again, so callers never receive the null.
                _Taskrecords = null;
                throw ex;
            }


            return _Taskrecords;

        }

        /// <summary>
        /// Returns the user's activity status rows for a workflow and activity name. GetUserAction
        /// reads EVENT_ORDER from the first of them.
        /// </summary>
        public static System.Data.DataTable dtGetUserActivity(string sWorkflowGUID, string sActivityName)
        {
            string _ProcedureText = "GET_USER_ACTIVITY_STATUS";

            ArrayList _Params = new ArrayList();
            _Params.Add(OracleDatabaseHelper.CreateStringParameter("P_DOCUMENT_WORKFLOW_ID", sWorkflowGUID));
            _Params.Add(OracleDatabaseHelper.CreateStringParameter("P_QUALIFIED_NAME", sActivityName));
            _Params.Add(OracleDatabaseHelper.CreateRefCursorParameter("P_REFCURSOR"));
            DataTable _Taskrecords = new DataTable();
            try
            {
                _Taskrecords = OracleDatabaseHelper.ExecuteQuery(_ProcedureText, _Params);
            }
            catch (Exception ex)
            {

                _Taskrecords = null;
                throw ex;
            }


            return _Taskrecords;


        }

        /// <summary>
        /// Returns the activity that executes after the given event order. GetUserAction compares
        /// its QUALIFIED_NAME with the current activity.
        /// </summary>
        public static System.Data.DataTable dtGetNextExecutingActivity(string sWorkflowGUID, int nEventOrder)
        {
            string _ProcedureText = "GET_NEXT_EXECUTING_ACTIVITY";

            ArrayList _Params = new ArrayList();
            _Params.Add(OracleDatabaseHelper.CreateStringParameter("P_DOCUMENT_WORKFLOW_ID", sWorkflowGUID));
            _Params.Add(OracleDatabaseHelper.CreateIntParameter("P_EVENT_ORDER", nEventOrder));
            _Params.Add(OracleDatabaseHelper.CreateRefCursorParameter("P_REFCURSOR"));
            DataTable _Taskrecords = new DataTable();
            try
            {
                _Taskrecords = OracleDatabaseHelper.ExecuteQuery(_ProcedureText, _Params);
            }
            catch (Exception ex)
            {

                _Taskrecords = null;
                throw ex;
            }


            return _Taskrecords;


        }
        /// <summary>
        /// Asks whether the user may terminate the workflow. The answer comes back in an out
        /// parameter.
        /// </summary>
        public static bool bProcessIsTerminable(string sUserName, string sDOCUMENT_WORKFLOW_ID)
        {
            string _ProcedureText = "WORKFLOW_DOCUMENT_PKG.PROCESS_IS_TERMINABLE";

            ArrayList _Params = new ArrayList();
            _Params.Add(OracleDatabaseHelper.CreateStringParameter("P_DOCUMENT_APPROVAL_USER", sUserName));
            _Params.Add(OracleDatabaseHelper.CreateStringParameter("P_DOCUMENT_WORKFLOW_ID", sDOCUMENT_WORKFLOW_ID ));
            // The out parameter starts at 1, and the procedure's value is converted with 1 meaning
            // terminable.
            OracleParameter _IsTerminableParam = OracleDatabaseHelper.CreateIntOutParameter("P_IS_TERMINABLE", 1);
            _Params.Add(_IsTerminableParam);

            OracleDatabaseHelper.ExecuteScaler(_ProcedureText, _Params);

            // Convert.ToBoolean maps 0 to false and any other number to true.
            return Convert.ToBoolean(_IsTerminableParam.Value);
        }


        /// <summary>
        /// Returns a document's initiator name through a string out parameter.
        /// </summary>
        public static string GetDocumentInitiator(int documentID)
        {
            string _ProcedureText = "WORKFLOW_DOCUMENT_PKG.GET_INITIATOR";

            ArrayList _Params = new ArrayList();
            _Params.Add(OracleDatabaseHelper.CreateIntParameter("P_DOCUMENT_ID", documentID));
            OracleParameter _InitiatorParam = OracleDatabaseHelper.CreateStringOutParameter("P_INITIATOR", string.Empty);
            // Initiator names longer than 30 characters cannot be returned through this parameter.
            _InitiatorParam.Size = 30;
            _Params.Add(_InitiatorParam);

            // The initiator is read from the out parameter only after this call.
            OracleDatabaseHelper.ExecuteScaler(_ProcedureText, _Params);

            return _InitiatorParam.Value.ToString();
        }

        /// <summary>
        /// The whole set of controls is sent as one XML CLOB to the same procedure name that the
        /// per-control overload uses.
        /// </summary>
        public static void InsertDocumentControls(string sContent)
        {
            // Uses its own connection from DatabaseConfig instead of the helper. The using blocks
            // dispose the command and the connection even if ExecuteNonQuery throws, so the
            // explicit Close runs only on success.
            using (OracleConnection _Connection = new OracleConnection(DatabaseConfig.WorkflowDBConnectionString))
            {
                using (OracleCommand _Command = new OracleCommand("WORKFLOW_DOCUMENT_PKG.SP_INSERT_DOCUMENT_ELEMENTS", _Connection))
                {
                    _Command.CommandType = CommandType.StoredProcedure;

                    OracleParameter parameter = new OracleParameter();
                    parameter.ParameterName = "P_XML_CONTENT";
                    // A CLOB lets the XML run past the size limit of a VarChar parameter.
                    parameter.OracleType = OracleType.Clob;
                    parameter.Value = sContent;
                    _Command.Parameters.Add(parameter);

                    _Connection.Open();
                    _Command.ExecuteNonQuery();
                    _Connection.Close();
                }
            }
        }

        /// <summary>
        /// Inserts one form control value for a document. For a drop-down or checkbox-list value
        /// longer than 15000 characters, it writes the "extend" marker into the main row and then
        /// stores the text in extension rows. The main insert must come first, because the
        /// extension rows need the P_DOC_CTRL_ID it returns.
        /// </summary>
        public static void InsertDocumentControls(int nDocumentID, string sControlID, string sControlValue, int nControlType)
        {
            // Holds the new control row id as text between the main insert and the extension step.
            String sDocControlsID = "";
            using (OracleConnection _Connection = new OracleConnection(DatabaseConfig.WorkflowDBConnectionString))
            {
                using (OracleCommand _Command = new OracleCommand("WORKFLOW_DOCUMENT_PKG.SP_INSERT_DOCUMENT_ELEMENTS", _Connection))
                {
                    _Command.CommandType = CommandType.StoredProcedure;

                    OracleParameter parameter = new OracleParameter();
                    parameter.ParameterName = "P_DOCUMENT_ID";
                    parameter.OracleType = OracleType.Number;
                    parameter.Value = nDocumentID;
                    _Command.Parameters.Add(parameter);

                    OracleParameter parameter1 = new OracleParameter();
                    parameter1.ParameterName = "P_CONTROL_ID";
                    parameter1.OracleType = OracleType.VarChar;
                    parameter1.Value = sControlID;
                    _Command.Parameters.Add(parameter1);

                    // For example, a checkbox-list value of 20000 characters stores "extend" in
                    // the main row and two pieces afterwards, while a 20000-character value of any
                    // other control type is stored whole in the main row.
                    OracleParameter parameter2;
                    // Only drop-down and multi-value controls take the long-value split. Every
                    // other control type sends its whole value as one CLOB.
                    if (nControlType != (int)ControlType.DropDownList && nControlType != (int)ControlType.CheckBoxList)
                    {
                        parameter2 = new OracleParameter();
                        parameter2.ParameterName = "P_CONTROL_VALUE";
                        parameter2.OracleType = OracleType.Clob;
                        // An empty or null value is sent as a database NULL rather than an empty
                        // string.
                        parameter2.Value = (String.IsNullOrEmpty(sControlValue)) ? DBNull.Value : (object)sControlValue;

                        _Command.Parameters.Add(parameter2);
                    }
                    else
                    {
                        // Drop-down and multi-value values longer than 15000 characters are not
                        // stored in the main row. The literal "extend" is stored there as a
                        // marker, and the real text goes into extension rows afterwards.
                        if (sControlValue != null && sControlValue.Length > 15000)
                        {
                            parameter2 = new OracleParameter();
                            parameter2.ParameterName = "P_CONTROL_VALUE";
                            parameter2.OracleType = OracleType.Clob;
                            parameter2.Value = "extend";
                            _Command.Parameters.Add(parameter2);
                        }
                        else
                        {
                            parameter2 = new OracleParameter();
                            parameter2.ParameterName = "P_CONTROL_VALUE";
                            parameter2.OracleType = OracleType.Clob;
                            parameter2.Value = (String.IsNullOrEmpty(sControlValue)) ? DBNull.Value : (object)sControlValue;

                            _Command.Parameters.Add(parameter2);
                        }
                    }

                    // The control type is stored as its number, which GetDocumentControls later
                    // casts back to ControlType.
                    OracleParameter parameter3 = new OracleParameter();
                    parameter3.ParameterName = "P_CONTROL_TYPE";
                    parameter3.OracleType = OracleType.Number;
                    parameter3.Value = nControlType;
                    _Command.Parameters.Add(parameter3);

                    // This out parameter has no starting value. The procedure fills it with the id
                    // of the new control row.
                    OracleParameter outparameter = new OracleParameter();
                    outparameter.ParameterName = "P_DOC_CTRL_ID";
                    outparameter.Direction = ParameterDirection.Output;
                    outparameter.OracleType = OracleType.Number;
                    _Command.Parameters.Add(outparameter);

                    _Connection.Open();
                    _Command.ExecuteNonQuery();
                    // The new control row id is read back as text here and converted to an int
                    // only when extension rows are needed.
                    sDocControlsID = outparameter.Value.ToString();

                    _Connection.Close();
                }
            }
            // This step must run after the main insert, because the extension rows need the
            // P_DOC_CTRL_ID that the insert returns. The length test must match the one that chose
            // the "extend" marker above, or the marker would be stored with no pieces behind it.
            if ((nControlType == (int)ControlType.DropDownList || nControlType == (int)ControlType.CheckBoxList) && sControlValue != null && sControlValue.Length > 15000)
            {
                // Convert.ToInt32 turns the text id back into a number for the extension rows.
                InsertDocumentControlsExtender(nDocumentID, sControlID, sControlValue, nControlType, Convert.ToInt32(sDocControlsID));
            }
        }

        /// <summary>
        /// Splits a long value into pieces and writes each piece as an extension row tied to the
        /// parent control row. The caller must pass the id returned by the main insert.
        /// </summary>
        public static void InsertDocumentControlsExtender(int nDocumentID, string sControlID, string sControlValue, int nControlType, int nDocControlsID)
        {
            List<String> sArray = new List<String>();
            // The value is cut into 15000-character pieces, and the last piece takes whatever
            // remains. For example, 40000 characters gives 40000 / 15000 = 2 pieces: characters
            // 0–14999 and characters 15000–39999 (25000 characters). This method is only reached
            // for values longer than 15000, so there is always at least one piece.
            int _TimesToRepeat = sControlValue.Length / 15000;
            for (int i = 0; i < _TimesToRepeat; i++)
            {
                // Every piece except the last has a fixed length. The last piece uses the
                // one-argument Substring so the remainder is not dropped.
                if (i + 1 < _TimesToRepeat)
                {
                    sArray.Add(sControlValue.Substring(i * 15000, 15000));
                }
                else
                {
                    sArray.Add(sControlValue.Substring(i * 15000));
                }
            }

            // Each piece is written with its own connection and command. A failure partway leaves
            // the earlier pieces already stored.
            for (int ii = 0; ii < sArray.Count; ii++)
            {
                using (OracleConnection _Connection = new OracleConnection(DatabaseConfig.WorkflowDBConnectionString))
                {
                    using (OracleCommand _Command = new OracleCommand("WORKFLOW_DOCUMENT_PKG.SP_INSERT_DOCUMENT_ELE_EXTEND", _Connection))
                    {
                        _Command.CommandType = CommandType.StoredProcedure;

                        OracleParameter parameter = new OracleParameter();
                        parameter.ParameterName = "P_DOCUMENT_ID";
                        parameter.OracleType = OracleType.Number;
                        parameter.Value = nDocumentID;
                        _Command.Parameters.Add(parameter);

                        OracleParameter parameterDocControlsID = new OracleParameter();
                        parameterDocControlsID.ParameterName = "P_TBL_DOCUMENT_CONTROL_ID";
                        parameterDocControlsID.OracleType = OracleType.Number;
                        // Each piece is tied to the parent control row by the id that the first
                        // insert returned.
                        parameterDocControlsID.Value = nDocControlsID;
                        _Command.Parameters.Add(parameterDocControlsID);


                        OracleParameter parameter1 = new OracleParameter();
                        parameter1.ParameterName = "P_CONTROL_ID";
                        parameter1.OracleType = OracleType.VarChar;
                        parameter1.Value = sControlID;
                        _Command.Parameters.Add(parameter1);

                        OracleParameter parameter2 = new OracleParameter();
                        parameter2.ParameterName = "P_CONTROL_VALUE";
                        parameter2.OracleType = OracleType.Clob;
                        // No piece is ever empty here, because each one starts inside the string
                        // and the value is longer than 15000. The null check follows the main
                        // insert.
                        parameter2.Value = (String.IsNullOrEmpty(sArray[ii])) ? DBNull.Value : (object)sArray[ii];

                        _Command.Parameters.Add(parameter2);


                        OracleParameter parameter3 = new OracleParameter();
                        parameter3.ParameterName = "P_CONTROL_TYPE";
                        parameter3.OracleType = OracleType.Number;
                        parameter3.Value = nControlType;
                        _Command.Parameters.Add(parameter3);

                        _Connection.Open();
                        _Command.ExecuteNonQuery();
                        _Connection.Close();
                    }
                }
            }
        }


        /// <summary>
        /// Reads a document's stored control values with a data reader and turns each row into a
        /// DocumentParameters entry.
        /// </summary>
        public static List<DocumentParameters> GetDocumentControls(int nDocumentID)
        {
            List<DocumentParameters> lstDocumentParameters = new List<DocumentParameters>();
            using (OracleConnection _Connection = new OracleConnection(DatabaseConfig.WorkflowDBConnectionString))
            {
                using (OracleCommand _Command = new OracleCommand("WORKFLOW_DOCUMENT_PKG.SP_GFT_DOCUMNET_CONTROLS", _Connection))
                {
                    _Command.CommandType = CommandType.StoredProcedure;
                    OracleParameter parameter = new OracleParameter();
                    parameter.ParameterName = "P_DOCUMENT_ID";
                    parameter.OracleType = OracleType.Number;
                    parameter.Value = nDocumentID;
                    _Command.Parameters.Add(parameter);

                    OracleParameter parameter1 = new OracleParameter();
                    parameter1.ParameterName = "P_FORM_NAME";
                    parameter1.OracleType = OracleType.VarChar;
                    // A NULL form name with a real document id selects the controls stored for
                    // that document.
                    parameter1.Value = DBNull.Value;
                    _Command.Parameters.Add(parameter1);


                    OracleParameter outparameter = new OracleParameter();
                    outparameter.ParameterName = "P_REF_CUR";
                    outparameter.Direction = ParameterDirection.Output;
                    outparameter.OracleType = OracleType.Cursor;
                    _Command.Parameters.Add(outparameter);

                    _Connection.Open();
                    // Rows are read one at a time. A NULL CONTROL_VALUE becomes an empty string.
                    // CONTROL_TYPE is cast straight to ControlType, so a number that names no
                    // member is kept as it is.
                    using (var dr = _Command.ExecuteReader())
                    {
                        if (dr != null)
                        {
                            while (dr.Read())
                            {
                                lstDocumentParameters.Add(new DocumentParameters()
                                {
                                    Control_Id = Convert.ToString(dr["CONTROL_ID"]),
                                    Control_Value = dr["CONTROL_VALUE"] != DBNull.Value ? Convert.ToString(dr["CONTROL_VALUE"]) : string.Empty,
                                    Control_Type = (ControlType)Convert.ToInt32(dr["CONTROL_TYPE"])
                                });
                            }

                            dr.Close();
                            _Connection.Close();
                        }
                    }
                }
            }
            // With no rows, an empty list is returned, never null.
            return lstDocumentParameters;
        }

        /// <summary>
        /// Performs the same read as the document overload, but looks the controls up by form name.
        /// </summary>
        public static List<DocumentParameters> GetDocumentControls(String sFormName)
        {
            List<DocumentParameters> lstDocumentParameters = new List<DocumentParameters>();
            using (OracleConnection _Connection = new OracleConnection(DatabaseConfig.WorkflowDBConnectionString))
            {
                using (OracleCommand _Command = new OracleCommand("WORKFLOW_DOCUMENT_PKG.SP_GFT_DOCUMNET_CONTROLS", _Connection))
                {
                    _Command.CommandType = CommandType.StoredProcedure;
                    OracleParameter parameter = new OracleParameter();
                    parameter.ParameterName = "P_DOCUMENT_ID";
                    parameter.OracleType = OracleType.Number;
                    // -99 is passed as the document id together with a form name, so the lookup
                    // goes by form instead of by document.
                    parameter.Value = -99;
                    _Command.Parameters.Add(parameter);

                    OracleParameter parameter1 = new OracleParameter();
                    parameter1.ParameterName = "P_FORM_NAME";
                    parameter1.OracleType = OracleType.VarChar;
                    parameter1.Value = sFormName;
                    _Command.Parameters.Add(parameter1);


                    OracleParameter outparameter = new OracleParameter();
                    outparameter.ParameterName = "P_REF_CUR";
                    outparameter.Direction = ParameterDirection.Output;
                    outparameter.OracleType = OracleType.Cursor;
                    _Command.Parameters.Add(outparameter);

                    _Connection.Open();
                    using (var dr = _Command.ExecuteReader())
                    {
                        if (dr != null)
                        {
                            while (dr.Read())
                            {
                                lstDocumentParameters.Add(new DocumentParameters()
                                {
                                    Control_Id = Convert.ToString(dr["CONTROL_ID"]),
                                    Control_Value = dr["CONTROL_VALUE"] != DBNull.Value ? Convert.ToString(dr["CONTROL_VALUE"]) : string.Empty,
                                    Control_Type = (ControlType)Convert.ToInt32(dr["CONTROL_TYPE"])
                                });
                            }

                            dr.Close();
                            _Connection.Close();
                        }
                    }
                }
            }
            return lstDocumentParameters;
        }

        /// <summary>
        /// Searches a form's documents by content for one user and returns the raw rows. Here HR
        /// integration is sent as a flag instead of choosing the package.
        /// </summary>
        public static DataTable GetAllDocumentsByContent(String sFormName, string sUserName, string sSearchCriteria)
        {
            ArrayList _Params = new ArrayList();
            _Params.Add(OracleDatabaseHelper.CreateStringParameter("P_FORM", sFormName));
            _Params.Add(OracleDatabaseHelper.CreateStringParameter("P_USERNAME", sUserName));
            // The configuration flag is sent as 1 or 0.
            _Params.Add(OracleDatabaseHelper.CreateIntParameter("P_HR_INTEGRATED", Convert.ToInt32(WebsiteConfig.HRIntegrated)));
            // Search criteria go as a CLOB, so their length is not limited to a VARCHAR.
            OracleParameter _SearchCriteriaParam = new OracleParameter("P_SEARCH_CRITERIA", OracleType.Clob);
            _SearchCriteriaParam.Value = sSearchCriteria;
            _SearchCriteriaParam.OracleType = OracleType.Clob;
            _Params.Add(_SearchCriteriaParam);
            _Params.Add(OracleDatabaseHelper.CreateRefCursorParameter("P_REF_CUR"));
            return OracleDatabaseHelper.ExecuteQuery("WORKFLOW_DOCUMENT_PKG.SP_GFT_DOCUMENTS_BY_CONTENT", _Params);
        }

        /// <summary>
        /// Searches by keywords within a form and its sub-menu forms and returns the raw rows. The
        /// parameters are built directly with OracleParameter. The keywords go as a VarChar, unlike
        /// the CLOB criteria of the content search.
        /// </summary>
        public static DataTable GetAllDocumentsByKeywords(string sUserName, String sFormName, string sKeywords, string sSubMenuForms)
        {
            ArrayList _Params = new ArrayList();
            OracleParameter _FormNameParam = new OracleParameter("P_FORM_NAME", OracleType.VarChar);
            _FormNameParam.Value = sFormName;
            _Params.Add(_FormNameParam);
            OracleParameter _UserNameParam = new OracleParameter("P_USERNAME", OracleType.VarChar);
            _UserNameParam.Value = sUserName;
            _Params.Add(_UserNameParam);
            OracleParameter parameter1 = new OracleParameter();
            parameter1.ParameterName = "P_SEARCH_CRITERIA";
            parameter1.Value = sKeywords;
            parameter1.OracleType = OracleType.VarChar;
            _Params.Add(parameter1);
            OracleParameter parameter2 = new OracleParameter();
            parameter2.ParameterName = "P_HR_INTEGRATED";
            parameter2.Value = Convert.ToInt32(WebsiteConfig.HRIntegrated);
            parameter2.OracleType = OracleType.Number;
            _Params.Add(parameter2);
            OracleParameter _SubMenuFormsParam = new OracleParameter("P_SUB_MENU_FORMS", OracleType.VarChar);
            _SubMenuFormsParam.Value = sSubMenuForms;
            _Params.Add(_SubMenuFormsParam);
            _Params.Add(OracleDatabaseHelper.CreateRefCursorParameter("P_REF_CUR"));
            return OracleDatabaseHelper.ExecuteQuery("WORKFLOW_DOCUMENT_PKG.SP_Get_Documents_By_Keywords", _Params);
        }

        /// <summary>
        /// Finds the form whose HTML matches and returns its name from the first row. The package
        /// depends on HR integration.
        /// </summary>
        public static string sGetFormByHTML(string sFormHTML)
        {
            String _ProcedureText = String.Empty;
            if (WebsiteConfig.HRIntegrated)
                _ProcedureText = "WORKFLOW_DOCUMENT_PKG.GetFormByHTML";
            else
                _ProcedureText = "WORKFLOW_DOCUMENT_PKG_core.GetFormByHTML";

            ArrayList _Params = new ArrayList();

            _Params.Add(OracleDatabaseHelper.CreateStringParameter("P_FORMHTML", sFormHTML));
            _Params.Add(OracleDatabaseHelper.CreateRefCursorParameter("P_REF_CUR"));
            try
            {
                DataTable _dt = OracleDatabaseHelper.ExecuteQuery(_ProcedureText, _Params);
                // Any failure, as well as an empty result, returns an empty string.
                return _dt.Rows.Count > 0 ? _dt.Rows[0]["name"].ToString() : string.Empty;
            }
            catch (Exception ex)
            {
                return string.Empty;
            }
        }


        /// <summary>
        /// Performs the same lookup as sGetFormByHTML but returns the form's Code as an int.
        /// </summary>
        public static int nGetFormIDByHTML(string sFormHTML)
        {
            String _ProcedureText = String.Empty;
            if (WebsiteConfig.HRIntegrated)
                _ProcedureText = "WORKFLOW_DOCUMENT_PKG.GetFormByHTML";
            else
                _ProcedureText = "WORKFLOW_DOCUMENT_PKG_core.GetFormByHTML";

            ArrayList _Params = new ArrayList();

            _Params.Add(OracleDatabaseHelper.CreateStringParameter("P_FORMHTML", sFormHTML));
            _Params.Add(OracleDatabaseHelper.CreateRefCursorParameter("P_REF_CUR"));
            try
            {
                // A Code that cannot be converted to an int also throws inside the try, so it also
                // yields -1.
                DataTable _dt = OracleDatabaseHelper.ExecuteQuery(_ProcedureText, _Params);
                // -1 stands for both "no matching form" and "lookup failed".
                return _dt.Rows.Count > 0 ? Convert.ToInt32(_dt.Rows[0]["Code"].ToString()) : -1;
            }
            catch (Exception ex)
            {
                return -1;
            }


        }

        /// <summary>
        /// Deletes a document by workflow id and document id through the package procedure. Nothing
        /// comes back.
        /// </summary>
        public static void vDeleteDocument(string sWorkflowID, int nDocumentID)
        {
            string _ProcedureText = "WORKFLOW_DOCUMENT_PKG.DBP_DELETE_DOCUMENT";

            ArrayList _Params = new ArrayList();
            _Params.Add(OracleDatabaseHelper.CreateStringParameter("P_WORKFLOW_ID", sWorkflowID));
            _Params.Add(OracleDatabaseHelper.CreateIntParameter("P_DOCUMENT_ID", nDocumentID));

            OracleDatabaseHelper.ExecuteScaler(_ProcedureText, _Params);

        }
        /// <summary>
        /// Sets the read flag of the workflow entry with the given transaction id. Unlike
        /// UpdateDocumentReadStatus, it takes the flag as a raw int.
        /// </summary>
        public static void UpdateTaskFlag(int transaction_id, int readflag)
        {
            string _ProcedureText = "WORKFLOW_DOCUMENT_PKG.UPDATE_READFLAG";
            ArrayList _Params = new ArrayList();
            _Params.Add(OracleDatabaseHelper.CreateIntParameter("P_TRANSACTION_ID", transaction_id));
            _Params.Add(OracleDatabaseHelper.CreateIntParameter("P_READFLAG", readflag));
            OracleDatabaseHelper.ExecuteScaler(_ProcedureText, _Params);
        }
        /// <summary>
        /// Returns raw document information rows for one action transaction id.
        /// </summary>
        public static DataTable GET_ACTION_DOCUMENT_INFO(int nTransID)
        {
            ArrayList _Params = new ArrayList();
            OracleParameter _TransIdParam = new OracleParameter("P_TRANS_ID", OracleType.Number);
            _TransIdParam.Value = nTransID;
            _Params.Add(_TransIdParam);
            _Params.Add(OracleDatabaseHelper.CreateRefCursorParameter("P_REF_CUR"));
            return OracleDatabaseHelper.ExecuteQuery("WORKFLOW_DOCUMENT_PKG.GET_ACTION_DOCUMENT_INFO", _Params);
        }
        /// <summary>
        /// Runs the initiator query for a document and returns how many rows it gave.
        /// </summary>
        public static int nGetWorkflowInitiator(int nDocID)
        {
            String _ProcedureText = "WORKFLOW_DOCUMENT_PKG.GET_WORKFLOW_INITIATOR";


            ArrayList _Params = new ArrayList();
            _Params.Add(OracleDatabaseHelper.CreateIntParameter("P_DocID", nDocID));
            _Params.Add(OracleDatabaseHelper.CreateRefCursorParameter("P_REF_CUR"));
            DataTable _Documents = OracleDatabaseHelper.ExecuteQuery(_ProcedureText, _Params);
            // This returns the number of initiator rows for the document, not an id.
            return _Documents.Rows.Count;
        }


        /// <summary>
        /// Returns per-form counts from the user-side package for one approval user and date range.
        /// </summary>
        public static DataTable GetMenuFormsCount(string sDocumentApproval, DateTime sFromDate, DateTime sToDate)
        {
            ArrayList _Params = new ArrayList();
            OracleParameter _DocumentApprovalParam = new OracleParameter("P_DOCUMENT_APPROVAL", OracleType.VarChar);
            _DocumentApprovalParam.Value = sDocumentApproval;
            _Params.Add(_DocumentApprovalParam);

            // Both dates are always sent here. The 1900-01-01 marker has no special meaning in
            // this method.
            _Params.Add(OracleDatabaseHelper.CreateDateTimeParameter("P_FROM_DATE", sFromDate));
            _Params.Add(OracleDatabaseHelper.CreateDateTimeParameter("P_TO_DATE", sToDate));


            _Params.Add(OracleDatabaseHelper.CreateRefCursorParameter("P_REF_CUR"));
            return OracleDatabaseHelper.ExecuteQuery("DBPKG_USERSIDE.DBP_GET_FORMS_MENU_COUNT", _Params);
        }

        /// <summary>
        /// Asks whether a document has a transaction for the given user name, answered through a
        /// numeric out parameter. It builds its own connection and command instead of using the
        /// helper.
        /// </summary>
        public static int Get_TaskHasTransaction(int nDocumentID,string sRepUserName)
        {
            string strConString = DatabaseConfig.WorkflowDBConnectionString;
            OracleConnection _Connection = new OracleConnection();
            OracleCommand _Command = new OracleCommand();
            _Connection.ConnectionString = strConString;
            _Command.Connection = _Connection;
            _Command.CommandType = CommandType.StoredProcedure;
            // The package is chosen by HR integration, as in the listing queries.
            if (WebsiteConfig.HRIntegrated)
                _Command.CommandText = "WORKFLOW_DOCUMENT_PKG.Get_TaskHasTransaction";
            else
                _Command.CommandText = "WORKFLOW_DOCUMENT_PKG_CORE.Get_TaskHasTransaction";

            OracleParameter param = new OracleParameter("P_DOCUMENT_ID", OracleType.Number);
            param.Direction = ParameterDirection.Input;
            param.Value = nDocumentID;
            _Command.Parameters.Add(param);

            param = new OracleParameter("P_REPUSERNAME", OracleType.VarChar);
            param.Direction = ParameterDirection.Input;
            param.Value = sRepUserName;
            _Command.Parameters.Add(param);


            // The value is read back after the call through its string form. A NULL from the
            // procedure becomes an empty string, and Convert.ToInt32 then throws FormatException.
            param = new OracleParameter("P_HASTRANSACTION", OracleType.Number);
            param.Direction = ParameterDirection.Output;
            param.Value = null;
            _Command.Parameters.Add(param);

            try
            {
                _Connection.Open();
                _Command.ExecuteNonQuery();
            }
            finally
            {
                _Connection.Close();
            }
            // The output value stays readable on the command after the connection is closed.
            return Convert.ToInt32(_Command.Parameters["P_HASTRANSACTION"].Value.ToString());

        }
        /// <summary>
        /// Deletes a user's task log entries for a document, using its own connection and command.
        /// </summary>
        public static void vDeleteTasksLog(int nDocumentID, string sUserName)
        {
            string strConString = DatabaseConfig.WorkflowDBConnectionString;
            OracleConnection _Connection = new OracleConnection();
            OracleCommand _Command = new OracleCommand();
            _Connection.ConnectionString = strConString;
            _Command.Connection = _Connection;
            _Command.CommandType = CommandType.StoredProcedure;
            _Command.CommandText = "WORKFLOW_DOCUMENT_PKG.Delete_Tasks_Log";

            OracleParameter param = new OracleParameter("P_DOCUMENT_ID", OracleType.Number);
            param.Direction = ParameterDirection.Input;
            param.Value = nDocumentID;
            _Command.Parameters.Add(param);

            param = new OracleParameter("P_USERNAME", OracleType.VarChar);
            param.Direction = ParameterDirection.Input;
            param.Value = sUserName;
            _Command.Parameters.Add(param);

            // The connection is opened only for this call and closed after it, also when it fails.
            try
            {
                _Connection.Open();
                _Command.ExecuteNonQuery();
            }
            finally
            {
                _Connection.Close();
            }

        }

        /// <summary>
        /// Returns every user assigned to an activity of a document as raw rows from the DMS
        /// package.
        /// </summary>
        public static DataTable GET_ALL_ASSIGNED_USERS(string sActivityName, int nDocumentID)
        {
            ArrayList _Params = new ArrayList();
            _Params.Add(OracleDatabaseHelper.CreateIntParameter("P_DOC_ID", nDocumentID));
            _Params.Add(OracleDatabaseHelper.CreateStringParameter("P_ACTIVITY_QUALIFIED_NAME", sActivityName));
            _Params.Add(OracleDatabaseHelper.CreateRefCursorParameter("P_REF_CUR"));
            return OracleDatabaseHelper.ExecuteQuery("Pkg_DMS.DBP_GET_ALL_ASSIGNED_USERS", _Params);
        }
    }
}
