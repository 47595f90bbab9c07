/*
 * Moves documents and their workflow rows between stored procedures and Document or
 * SqlDocumentWorkflowItem objects. Reads go through SqlDatabaseHelper.ExecuteQuery, and
 * MakeDocument turns each row into a Document. The create and update methods call ExecuteScaler
 * and then re-read the record by id, copying the database's id, dates and status back into the
 * caller's object. GetAllNeedToApproveDocuments loads a user's pending documents and then narrows
 * them in memory by created date and by an allowed-form table. SqlDocumentWorkflowItem calls
 * GetWorkflowItem when its Status or WorkflowID is first read.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Collections;

namespace MIBERA.Workflow.WorkflowDocument
{
    public class SqlDocumentDataAccess
    {
        /// <summary>
        /// The procedure must return exactly one row for the document. Zero rows or several rows
        /// throw InvalidOperationException rather than picking one.
        /// </summary>
        internal static SqlDocumentWorkflowItem  GetWorkflowItem(int documentID)
        {
            string spName = "USP_Select_Document_Workflow";
            ArrayList spParams = new ArrayList();
            spParams.Add(SqlDatabaseHelper.CreateIntParameter("@document_id", documentID));
            DataTable dt = SqlDatabaseHelper.ExecuteQuery(spName, spParams);
            if (dt.Rows.Count != 1)
            {
                throw new InvalidOperationException("Workflow entries, should =1");
            }
            return  MakeDocumentWorkflow(dt.Rows[0]);
        }
        /// <summary>
        /// Runs a second query per row to fetch the document's details. If that finds nothing, the
        /// item wraps a default Document with ID -1. Status and WorkflowID are set through their
        /// setters, so a later first read still queries again but keeps these two values.
        /// </summary>
        public static SqlDocumentWorkflowItem MakeDocumentWorkflow(DataRow row)
        {
            Document doc = new Document();
            Document docDetail= GetDocumentByID(int.Parse(row["document_id"].ToString()));

            SqlDocumentWorkflowItem workflow = new SqlDocumentWorkflowItem(docDetail ?? doc);
            // Enum.Parse accepts a member name (case-sensitive) or a numeric string. Any other
            // text throws ArgumentException.
            workflow.Status = (DocumentBase.Status)Enum.Parse(typeof(DocumentBase.Status), row["document_status"].ToString());
            // The column text must be in a Guid format, or the Guid constructor throws
            // FormatException.
            workflow.WorkflowID = new Guid(row["document_workflow_id"].ToString());
            return workflow;
        }
        /// <summary>
        /// Returns null whenever the procedure gives anything other than exactly one row.
        /// </summary>
        public static Document GetDocumentByID(int id)
        {
            string spName = "USP_Select_Document_By_ID";
            ArrayList spParams = new ArrayList();
            spParams.Add(SqlDatabaseHelper.CreateIntParameter("@document_id", id));
            DataTable dt = SqlDatabaseHelper.ExecuteQuery(spName, spParams);
            if (dt.Rows.Count == 1)
            {
                return MakeDocument(dt.Rows[0]);
            }
            return null;
        }

        /// <summary>
        /// Fills only the columns listed below. ReadStatus, NeedsAction, ActivityName and the other
        /// fields keep their constructor defaults. Dates are turned into text and parsed back under
        /// the current culture. WorkflowId uses Convert.ToString, so a DBNull column gives an empty
        /// string instead of throwing.
        /// </summary>
        public static Document MakeDocument(DataRow row)
        {
            Document doc = new Document();
            doc.ID = int.Parse(row["document_id"].ToString());
            doc.Title = row["document_title"].ToString();            
            doc.Note = row["note"].ToString();
            doc.Depositor = row["document_depositor"].ToString();
            doc.Description = row["document_description"].ToString();
            doc.Category =(DocumentBase.Category)Enum.Parse(typeof(DocumentBase.Category),row["document_category"].ToString());
            doc.Status = (DocumentBase.Status)Enum.Parse(typeof(DocumentBase.Status), row["document_status"].ToString());
            doc.CreatedDate = DateTime.Parse(row["created_date"].ToString());
            doc.LastUpdatedDate = DateTime.Parse(row["last_updated_date"].ToString());
            doc.WorkflowId =Convert.ToString(row["document_workflow_id"]);
            return doc;
        }
        /// <summary>
        /// Unlike GetDocumentByID, this never returns null. With no rows it returns a default
        /// Document (ID -1), and with several rows the last row wins. The parameter is built from
        /// the Guid value, so ADO.NET infers UniqueIdentifier.
        /// </summary>
        public static Document GetDocument(Guid workflowid)
        {
            string spName = "USP_Select_Doc_Workflow_info";
            ArrayList spParams = new ArrayList();
            spParams.Add(new SqlParameter("@document_workflow_id", workflowid));
            DataTable dt = SqlDatabaseHelper.ExecuteQuery(spName, spParams);
            Document doc = new Document();
            foreach (DataRow row in dt.Rows)
            {
                doc = MakeDocument(row);
            }
            return doc;
        }
        /// <summary>
        /// Only the id and status are sent, so edits to title, description or other fields are not
        /// written here. The record is then re-read so the caller's object picks up the stored
        /// LastUpdatedDate and status.
        /// </summary>
        public static void UpdateDocumentRecord(DocumentBase.IDocument document)
        {
            string spName = "USP_Update_Document";
            ArrayList spParams = new ArrayList();
            spParams.Add(SqlDatabaseHelper.CreateIntParameter("@document_id", document.ID));            
            spParams.Add(SqlDatabaseHelper.CreateStringParameter("@document_status", document.Status.ToString()));
            SqlDatabaseHelper.ExecuteScaler(spName, spParams);
            Document doc = GetDocumentByID(document.ID);
            document.ID = doc.ID;
            document.CreatedDate = doc.CreatedDate;
            document.LastUpdatedDate = doc.LastUpdatedDate;
            document.Status = doc.Status;

        }

        /// <summary>
        /// Links the document id to a workflow instance and approver. The group flag is always sent
        /// as 0, and the procedure's scalar result is discarded.
        /// </summary>
        public static void InsertDocumentWorkflow(DocumentBase.IDocument Document, Guid WorkflowInstanceId, string ApprovalUserName)
        {
            string spName = "USP_Insert_Document_Workflow";
            ArrayList spParams = new ArrayList();
            spParams.Add(SqlDatabaseHelper.CreateIntParameter("@document_id", Document.ID));
            spParams.Add(SqlDatabaseHelper.CreateStringParameter("@document_approval_user", ApprovalUserName));
            spParams.Add(SqlDatabaseHelper.CreateIntParameter("@document_is_group", 0));
            spParams.Add(SqlDatabaseHelper.CreateUniqueIdentifierParameter("@document_workflow_id", WorkflowInstanceId));
            spParams.Add(SqlDatabaseHelper.CreateStringParameter("@document_status", Document.Status.ToString()));
            SqlDatabaseHelper.ExecuteScaler(spName, spParams);
        }

        /// <summary>
        /// The procedure's scalar result is parsed as the new document id. Status is not sent, so
        /// the Open default is replaced by whatever the re-read returns.
        /// </summary>
        public static void CreateDocumentRecord(DocumentBase.IDocument document)
        {
            string spName = "USP_Insert_Document";
            ArrayList spParams = new ArrayList();
            spParams.Add(SqlDatabaseHelper.CreateStringParameter("@document_title", document.Title));
            spParams.Add(SqlDatabaseHelper.CreateStringParameter("@document_description", document.Description));
            spParams.Add(SqlDatabaseHelper.CreateStringParameter("@document_depositor", document.Depositor));
            spParams.Add(SqlDatabaseHelper.CreateStringParameter("@document_category", document.Category.ToString()));
            object val = SqlDatabaseHelper.ExecuteScaler(spName, spParams);            
            Document doc = GetDocumentByID(int.Parse(val.ToString()));
            document.ID = doc.ID;
            document.CreatedDate = doc.CreatedDate;
            document.LastUpdatedDate = doc.LastUpdatedDate;
            document.Status = doc.Status;
        }

        /// <summary>
        /// The date bounds are not sent to the procedure; they are applied in memory afterwards.
        /// The date filter runs only when both bounds have values, so a single bound is ignored.
        /// </summary>
        public static DocumentBase.DocumentListBase GetAllNeedToApproveDocuments(DataTable menuForms, string userName, int wflObjectId, string wflObjectValue
            ,DateTime? dtiFromDate,DateTime? dtiToDate)
        {
            
            string spName = "USP_GetInWorkflowDocForUser";
            ArrayList spParams = new ArrayList();
            spParams.Add(SqlDatabaseHelper.CreateStringParameter("@document_approval_user", userName));
            spParams.Add(SqlDatabaseHelper.CreateIntParameter("@WFL_OBJ_ID", wflObjectId));
            spParams.Add(SqlDatabaseHelper.CreateStringParameter("@WFL_OBJ_VALUE", wflObjectValue));
            DataTable dt = SqlDatabaseHelper.ExecuteQuery(spName, spParams);
           
            DocumentBase.DocumentListBase docList = new Documents();
            foreach (DataRow row in dt.Rows)
            {
                docList.Add(MakeDocument(row));
            }
            //---------- to_date filter ---------
            if (dtiFromDate.HasValue && dtiToDate.HasValue)
            {
                List<DocumentBase.IDocument> filteredDoc = docList.FindAll(doc =>
                {
                    DateTime createdDate = doc.CreatedDate;
                                        
                    // Formats as dd-MM-yyyy and parses it back, which drops the time of day. For
                    // example, 14:30 on some day becomes 00:00 of that day, so it passes a to-date
                    // set to that day's midnight.
                    createdDate = DateTime.ParseExact(createdDate.ToString(String.Format("dd{0}MM{0}yyyy", "-")), String.Format("dd{0}MM{0}yyyy", "-"), null);

                    return ((createdDate >= dtiFromDate) && (createdDate <= dtiToDate));
                });
                // Clearing and refilling keeps the same list object that is returned to the
                // caller.
                docList.Clear();
                docList.AddRange(filteredDoc);
            }
            //-------- url check filter -----
            if (menuForms != null)
            {
                // A null table skips this filter, but a table with no rows removes every document.
                List<DocumentBase.IDocument> filteredDoc = docList.FindAll(doc =>
                    {
                        return isFormUrlInMenu(menuForms, doc.Description);
                    });
                    docList.Clear();
                    docList.AddRange(filteredDoc);
            }

           return docList;
        }
        /// <summary>
        /// Only the part before the first '$' counts, and case is ignored on both sides. For
        /// example, "Form.aspx$x" is compared as "form.aspx". Any query string left before the '$'
        /// must match FORM_URL exactly. A null url throws at Contains.
        /// </summary>
        private static bool isFormUrlInMenu(DataTable menuForms, string url)
        {
            //xpmdmfrmwspend.aspx?op=View&CREQ_ID=1
            string menuFormUrl = string.Empty;
            if (url.Contains("$"))
                url = url.Split('$')[0].ToLower();
            for (int i = 0; i < menuForms.Rows.Count; i++)
            {
                // Every row needs a FORM_URL column, or the indexer throws ArgumentException.
                menuFormUrl = menuForms.Rows[i]["FORM_URL"].ToString();

                if (menuFormUrl.ToLower() == url.ToLower())
                {
                    return true;
                }
            }
            return false;
        }
    }
}
