/*
 * Queues workflow e-mail notifications in an in-memory DataSet table, stores them through Oracle
 * stored procedures, and sends each one over SMTP with optional approve, reject and assign
 * buttons. A caller enqueues rows and enumerates them as Notification objects. It passes each one
 * to the static Send, records the sent ones with Dequeue, and then calls AcceptChanges, which
 * flags those rows and hands the whole table to a WriteDB extension. WriteDB writes one row per
 * stored-procedure call: the row's XML without its Body element goes in one CLOB and the body text
 * in another. Before building buttons, Send asks a web page what the recipient may do, and the
 * other static methods post actions to a page in the same query-string style.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Net.Mail;
using System.IO;
using MIBERA.Workflow.Configuration;
using Component.DAl;
using System.Net;
using System.Web;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using System.Collections;

namespace MIBERA.Workflow.Activities.Workflow.Utility
{
    /// <summary>
    /// Carrier for one queued message; GetEnumerator fills it from a table row, and Send reads it,
    /// using Body as a format string whose {0} receives the button block.
    /// </summary>
    public class Notification
    {
        public string ID { get; set; }
        public string From { get; set; }
        public string To { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public string ImagePath { get; set; }
        public string WorkflowID { get; set; }
        public string ActivityName { get; set; }
        public int DocumentID { get; set; }
        public string UserName { get; set; }
        public NotificationBodyTemplate BodyTemplate { get; set; }
    }

    public class NotificationQueue : IEnumerable<Notification>
    {
        /// <summary>
        /// Holds the single table named Notification, created in the constructor; every queue
        /// operation works on Tables[0] of this set.
        /// </summary>
        DataSet dsNotification = null;
        /// <summary>
        /// Collects quoted, comma-terminated IDs from Dequeue until AcceptChanges turns them into a
        /// filter and empties it.
        /// </summary>
        StringBuilder sbDeleted;
               
        public NotificationQueue()
        {
            CreateDataSet();
            sbDeleted = new StringBuilder();
        }

        /// <summary>
        /// Adds a row with a fresh GUID as its ID and IS_SEND 0; nothing reaches the database until
        /// AcceptChanges. BodyTemplate is stored as its integer value, which GetEnumerator casts
        /// back.
        /// </summary>
        public void Enqueue(string From, string To, string Subject,
            string Body, string ImagePath, string WorkflowID, string ActivityName, int DocumentID,
            string UserName, NotificationBodyTemplate BodyTemplate)
        {
            DataRow dr = dsNotification.Tables[0].NewRow();

            dr["ID"] = Guid.NewGuid();
            dr["From"] = From;
            dr["To"] = To;
            dr["Subject"] = Subject;
            dr["Body"] = Body;
            dr["ImagePath"] = ImagePath;
            dr["WorkflowID"] = WorkflowID;
            dr["ActivityName"] = ActivityName;
            dr["DocumentID"] = DocumentID;
            dr["UserName"] = UserName;
            dr["BodyTemplate"] = (int)BodyTemplate;
            dr["IS_SEND"] = 0;

            dsNotification.Tables[0].Rows.Add(dr);
        }

        /// <summary>
        /// Only records the ID; the row stays in the table and is still yielded by the enumerator.
        /// Example: Dequeue("a") then Dequeue("b") leaves 'a','b', in the buffer. Listing one ID
        /// twice is harmless, since the IN filter matches each row once.
        /// </summary>
        public void Dequeue(string ID)
        {
            sbDeleted.Append("'");
            sbDeleted.Append(ID);
            sbDeleted.Append("'");
            sbDeleted.Append(",");
        }

        /// <summary>
        /// Flags every dequeued row as sent, then writes the whole table, sent and unsent rows
        /// alike, through WriteDB and clears the ID buffer.
        /// </summary>
        public void AcceptChanges()
        {
            if (sbDeleted.Length > 0)
            {
                // Trimming the last comma turns the buffer into a valid IN list: 'a','b', becomes
                // the filter ID in ('a','b').
                DataRow[] drs = dsNotification.Tables[0].Select("ID in (" + sbDeleted.ToString().TrimEnd(new char[] { ',' }) + ")");
                foreach (DataRow dr in drs)
                {
                    dr["IS_SEND"] = 1;
                    // Commits the in-memory edit; it runs once per matched row, so several matches
                    // just repeat the commit.
                    dsNotification.AcceptChanges();
                }
            }

            dsNotification.WriteDB();

            // The buffer is cleared only after WriteDB returns; if the write throws, the IDs stay
            // listed for the next call.
            sbDeleted.Length = 0;
        }

        /// <summary>
        /// Same as the parameterless overload except that the table goes to the WriteDB overload
        /// taking a flag, which calls a different stored procedure.
        /// </summary>
        public void AcceptChanges(bool isWating)
        {
            if (sbDeleted.Length > 0)
            {
                DataRow[] drs = dsNotification.Tables[0].Select("ID in (" + sbDeleted.ToString().TrimEnd(new char[] { ',' }) + ")");
                foreach (DataRow dr in drs)
                {
                    dr["IS_SEND"] = 1;
                    dsNotification.AcceptChanges();
                }
            }

            dsNotification.WriteDB(isWating);

            sbDeleted.Length = 0;
        }

        /// <summary>
        /// Lazily yields a new Notification per row of the first table, re-reading the row count on
        /// each step, and yields nothing when the set has no tables. IS_SEND is not read, so rows
        /// already flagged sent are still yielded. DBNull string cells become empty strings, while
        /// DocumentID and BodyTemplate go through Convert.ToInt32, which throws on DBNull.
        /// </summary>
        public IEnumerator<Notification> GetEnumerator()
        {
            for (int i = 0; i < (dsNotification.Tables.Count <= 0 ? 0 : dsNotification.Tables[0].Rows.Count); i++)
            {
                Notification n = new Notification();

                n.ID = dsNotification.Tables[0].Rows[i]["ID"].ToString();
                n.To = dsNotification.Tables[0].Rows[i]["To"].ToString();
                n.From = dsNotification.Tables[0].Rows[i]["From"].ToString();
                n.ImagePath = dsNotification.Tables[0].Rows[i]["ImagePath"].ToString();
                n.WorkflowID = dsNotification.Tables[0].Rows[i]["WorkflowID"].ToString();
                n.ActivityName = dsNotification.Tables[0].Rows[i]["ActivityName"].ToString();
                n.Subject = dsNotification.Tables[0].Rows[i]["Subject"].ToString();
                n.Body = dsNotification.Tables[0].Rows[i]["Body"].ToString();
                n.DocumentID = Convert.ToInt32(dsNotification.Tables[0].Rows[i]["DocumentID"]);
                n.UserName = Convert.ToString(dsNotification.Tables[0].Rows[i]["UserName"]);
                n.BodyTemplate = (NotificationBodyTemplate)Convert.ToInt32(dsNotification.Tables[0].Rows[i]["BodyTemplate"]);
                yield return n;
            }
        }

        /// <summary>
        /// Non-generic form required by IEnumerable; it returns the same lazy iterator.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Builds and sends one HTML message synchronously. Only when ImagePath names an existing
        /// file does the body get the image and button table; otherwise {0} in Body is replaced
        /// with nothing. Exceptions from address parsing, the user-action request or the SMTP call
        /// reach the caller.
        /// </summary>
        public static void Send(Notification oNotification)
        {
            // Disposing the message also disposes its attachments, which releases the image file
            // before the delete below.
            using (MailMessage oMailMessage = new MailMessage())
            {
                // MailAddress throws FormatException for a malformed sender; To.Add accepts a
                // comma-separated list of recipients.
                oMailMessage.From = new MailAddress(oNotification.From);
                oMailMessage.To.Add(oNotification.To);
                oMailMessage.Subject = oNotification.Subject;
                oMailMessage.BodyEncoding = System.Text.Encoding.UTF8;
                oMailMessage.IsBodyHtml = true;
                oMailMessage.Priority = MailPriority.Normal;

                // Host and port come from the mail settings class; delivery goes straight to that
                // server over the network.
                SmtpClient smtp = new SmtpClient(MiberaMailMsg.SmtpHost);
                smtp.Port = MiberaMailMsg.SmtpPort;
                smtp.DeliveryMethod = SmtpDeliveryMethod.Network;
                // Authenticates to the SMTP host as the account the process runs under.
                smtp.Credentials = CredentialCache.DefaultNetworkCredentials;

                if (File.Exists(oNotification.ImagePath))
                {
                    string strBody = "<table border=\"0\" cellspacing=\"0\" cellpadding=\"0\" style=\"border: 1px solid #000000\"><tbody><tr><td>";
                    // The image is embedded inline under content ID 1 and shown through the cid:1
                    // reference in the body; IDs 2 to 4 belong to the buttons below, so each must
                    // stay distinct.
                    Attachment inline = new Attachment(oNotification.ImagePath);
                    inline.ContentDisposition.Inline = true;
                    inline.ContentId = "1";
                    oMailMessage.Attachments.Add(inline);
                    strBody += "<img src='cid:" + inline.ContentId + "'/>";
                    strBody += "<br/>";
                    strBody += "</td></tr><tr><td style='background-color:Silver'><table><tr>";

                    #region New Button
                    bool bIsListen = false;
                    bool bIsAssign = false;
                    string sActionTitle = string.Empty;

                    // Queries the same page as the button links, with Process.aspx replaced by
                    // Process2.aspx; the page address must keep a {0} placeholder for the query
                    // string. The three ref values decide which buttons get built.
                    GetUserAction(MiberaMailMsg.DummyPageVPath.Replace("Process.aspx", "Process2.aspx"), ref bIsListen, ref bIsAssign, ref sActionTitle, oNotification.WorkflowID, oNotification.ActivityName, oNotification.UserName);

                    if (bIsListen)
                    {
                        // Approve and reject images are attached only when the recipient may act,
                        // so a message without these buttons carries no extra attachments.
                        Attachment inline2 = new Attachment(MiberaMailMsg.ApprovePath);
                        inline2.ContentDisposition.Inline = true;
                        inline2.ContentId = "2";
                        oMailMessage.Attachments.Add(inline2);

                        Attachment inline3 = new Attachment(MiberaMailMsg.RejectPath);
                        inline3.ContentDisposition.Inline = true;
                        inline3.ContentId = "3";
                        oMailMessage.Attachments.Add(inline3);

                        strBody += "<td><table><tbody><tr><td>";

                        if (!string.IsNullOrEmpty(sActionTitle))
                        {
                            // The title holds the approve and reject labels separated by '#';
                            // without a '#' there is no temp[1], and reading it throws
                            // IndexOutOfRangeException.
                            string[] temp = sActionTitle.Split('#');

                            // The page address is formatted with the action, workflow and
                            // activity, and DOCID is appended after the formatted result, so that
                            // result must end in its query string for DOCID to become a parameter.
                            strBody += "<a href='" + string.Format(MiberaMailMsg.DummyPageVPath, "action=approve&WFID=" + oNotification.WorkflowID + "&ACTIVITY=" + oNotification.ActivityName) + "&DOCID=" + oNotification.DocumentID + "'><img src='cid:" + inline2.ContentId + "' width='30px' height='30px' /></a>";
                            strBody += "</td></tr><tr><td><b><span id=\"lblApprove\" style=\"font-size:12px\">" + temp[0] + "</span></b></td></tr></tbody></table></td>";
                            strBody += " <td width=\"5\"></td><td><table><tbody><tr><td>";
                            strBody += "<a href='" + string.Format(MiberaMailMsg.DummyPageVPath, "action=Reject&WFID=" + oNotification.WorkflowID + "&ACTIVITY=" + oNotification.ActivityName) + "&DOCID=" + oNotification.DocumentID + "'><img src='cid:" + inline3.ContentId + "' width='30px' height='30px' /></a>";
                            strBody += "</td></tr><tr><td><b><span id=\"lblReject\" style=\"font-size:12px\">" + temp[1] + "</span></b></td></tr></tbody></table></td>";
                        }
                        else
                        {
                            // Same links as above with fixed English labels, used when the page
                            // returned an empty title.
                            strBody += "<a href='" + string.Format(MiberaMailMsg.DummyPageVPath, "action=approve&WFID=" + oNotification.WorkflowID + "&ACTIVITY=" + oNotification.ActivityName) + "&DOCID=" + oNotification.DocumentID + "'><img src='cid:" + inline2.ContentId + "' width='30px' height='30px' /></a>";
                            strBody += "</td></tr><tr><td><b><span id=\"lblApprove\" style=\"font-size:12px\">Approve</span></b></td></tr></tbody></table></td>";
                            strBody += " <td width=\"5\"></td><td><table><tbody><tr><td>";
                            strBody += "<a href='" + string.Format(MiberaMailMsg.DummyPageVPath, "action=Reject&WFID=" + oNotification.WorkflowID + "&ACTIVITY=" + oNotification.ActivityName) + "&DOCID=" + oNotification.DocumentID + "'><img src='cid:" + inline3.ContentId + "' width='30px' height='30px' /></a>";
                            strBody += "</td></tr><tr><td><b><span id=\"lblReject\" style=\"font-size:12px\">Reject</span></b></td></tr></tbody></table></td>";
                        }
                    }
                    if (bIsAssign)
                    {
                        Attachment inline4 = new Attachment(MiberaMailMsg.AssignPath);
                        inline4.ContentDisposition.Inline = true;
                        inline4.ContentId = "4";
                        oMailMessage.Attachments.Add(inline4);

                        strBody += " <td width=\"5\"></td><td><table><tbody><tr><td>";

                        // The assign link carries only the workflow ID and document ID, with no
                        // activity.
                        strBody += "<a href='" + string.Format(MiberaMailMsg.DummyPageVPath, "action=assign&WFID=" + oNotification.WorkflowID) + "&DOCID=" + oNotification.DocumentID + "'><img src='cid:" + inline4.ContentId + "' width='30px' height='30px' /></a>";
                        strBody += "</td></tr><tr><td><b><span id=\"lblAssign\" style=\"font-size:12px\">Assign</span></b></td></tr></tbody></table></td>";
                    }
                    #endregion

                    // Closes the button row and the outer bordered table opened at the start of
                    // the block.
                    strBody += "</tr></table></td></tr></tbody></table>";

                    // Body must contain {0} where the block goes, and any other literal brace in
                    // it must be doubled, or string.Format throws FormatException.
                    oMailMessage.Body = string.Format(oNotification.Body, strBody);
                }
                else
                {
                    oMailMessage.Body = string.Format(oNotification.Body, string.Empty);
                }

                smtp.Send(oMailMessage);
            }
            // The image is deleted only after a successful send; if sending throws, the file is
            // left on disk and a retry still finds it. A notification without one has none to delete.
            if (File.Exists(oNotification.ImagePath))
                File.Delete(oNotification.ImagePath);
        }

        private void CreateDataSet()
        {
            // Names the set Notifications, matching the name WriteDB gives its per-row XML copy.
            dsNotification = new DataSet("Notifications");

            AddInitialTable();
        }

        private void AddInitialTable()
        {
            // These column names are read by name in Enqueue, GetEnumerator and WriteDB; Load
            // renames the database columns EMAIL_From and EMAIL_To to From and To so that loaded
            // sets match this shape.
            DataTable dtNotification = new DataTable("Notification");
            dtNotification.Columns.Add("ID", typeof(string));
            dtNotification.Columns.Add("From", typeof(string));
            dtNotification.Columns.Add("To", typeof(string));
            dtNotification.Columns.Add("Body", typeof(string));
            dtNotification.Columns.Add("Subject", typeof(string));
            dtNotification.Columns.Add("ImagePath", typeof(string));
            dtNotification.Columns.Add("WorkflowID", typeof(string));
            dtNotification.Columns.Add("ActivityName", typeof(string));
            dtNotification.Columns.Add("DocumentID", typeof(int));
            dtNotification.Columns.Add("UserName", typeof(string));
            dtNotification.Columns.Add("BodyTemplate", typeof(int));
            dtNotification.Columns.Add("IS_SEND", typeof(int));

            dsNotification.Tables.Add(dtNotification);
        }

        /// <summary>
        /// Posts an empty request to the page with a query built from the workflow, activity and
        /// user, and parses the reply as three comma-separated fields. Example: the reply
        /// True,False,Yes#No sets bIsListen true, bIsAssign false and sActionTitle to Yes#No.
        /// Convert.ToBoolean throws unless the first two fields read True or False in any letter
        /// case, fewer than three fields throws IndexOutOfRangeException, and a title containing a
        /// comma is cut at it.
        /// </summary>
        public static void GetUserAction(string PageURL, ref bool bIsListen, ref bool bIsAssign, ref string sActionTitle, string WorkflowID, string ActivityName, string UserName)
        {
            // ActivityName and UserName are URL-encoded; WorkflowID goes in as given.
            HttpWebRequest httpReqest = (HttpWebRequest)WebRequest.Create(string.Format(PageURL, "action=GetuUserAction&WorkflowID=" + WorkflowID + "&ActivityName=" + HttpUtility.UrlEncode(ActivityName) + "&UserName=" + HttpUtility.UrlEncode(UserName)));
            httpReqest.Method = "POST";
            httpReqest.ContentType = "text/xml; encoding='utf-8';";

            // A zero-length body with Content-Length 0 makes this a POST whose whole request
            // travels in the URL.
            Byte[] bytes = new byte[0];

            httpReqest.ContentLength = bytes.Length;
            // Sends the Windows credentials of the running process to the page.
            httpReqest.Credentials = CredentialCache.DefaultCredentials;
            Stream requestStream = httpReqest.GetRequestStream();
            requestStream.Write(bytes, 0, bytes.Length);
            requestStream.Close();
            HttpWebResponse httpResponse = (HttpWebResponse)httpReqest.GetResponse();

            if (httpResponse != null)
            {
                StreamReader sr = new StreamReader(httpResponse.GetResponseStream());
                string result = sr.ReadToEnd();
                httpResponse.Close();
                bIsListen = Convert.ToBoolean(result.Split(',')[0]);
                bIsAssign = Convert.ToBoolean(result.Split(',')[1]);
                sActionTitle = result.Split(',')[2];
            }
            else
                bIsListen = bIsAssign = false;
        }

        /// <summary>
        /// Posts the autoApproval action for the given workflow, activity, user and document. Any
        /// failure, including a network error or an error status raised by GetResponse, is caught
        /// and discarded, so the caller gets no sign of it.
        /// </summary>
        public static void autoApproval(string PageURL, string WorkflowID, string ActivityName, string UserName, string DocumentID)
        {
            try
            {
                HttpWebRequest httpReqest = (HttpWebRequest)WebRequest.Create(string.Format(PageURL, "action=autoApproval&WorkflowID=" + WorkflowID + "&ActivityName=" + HttpUtility.UrlEncode(ActivityName) + "&UserName=" + HttpUtility.UrlEncode(UserName) + "&DocumentID=" + DocumentID));
                httpReqest.Method = "POST";
                httpReqest.ContentType = "text/xml; encoding='utf-8';";

                Byte[] bytes = new byte[0];

                httpReqest.ContentLength = bytes.Length;
                httpReqest.Credentials = CredentialCache.DefaultCredentials;
                Stream requestStream = httpReqest.GetRequestStream();
                requestStream.Write(bytes, 0, bytes.Length);
                requestStream.Close();
                HttpWebResponse httpResponse = (HttpWebResponse)httpReqest.GetResponse();
                if (httpResponse != null)
                {
                    // The reply body is not read before the response is closed.
                    StreamReader sr = new StreamReader(httpResponse.GetResponseStream());
                    httpResponse.Close();
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Posts the DelayApprove action with the same parameters as autoApproval, but a failure is
        /// rethrown as a new Exception whose message is just the workflow ID, with the original
        /// error not attached as the inner exception.
        /// </summary>
        public static void DelayApprove(string PageURL, string WorkflowID, string ActivityName, string UserName, string DocumentID)
        {
            try
            {
                HttpWebRequest httpReqest = (HttpWebRequest)WebRequest.Create(string.Format(PageURL, "action=DelayApprove&WorkflowID=" + WorkflowID + "&ActivityName=" + HttpUtility.UrlEncode(ActivityName) + "&UserName=" + HttpUtility.UrlEncode(UserName) + "&DocumentID=" + DocumentID));
                httpReqest.Method = "POST";
                httpReqest.ContentType = "text/xml; encoding='utf-8';";

                Byte[] bytes = new byte[0];

                httpReqest.ContentLength = bytes.Length;
                httpReqest.Credentials = CredentialCache.DefaultCredentials;
                Stream requestStream = httpReqest.GetRequestStream();
                requestStream.Write(bytes, 0, bytes.Length);
                requestStream.Close();
                HttpWebResponse httpResponse = (HttpWebResponse)httpReqest.GetResponse();
                if (httpResponse != null)
                {
                    StreamReader sr = new StreamReader(httpResponse.GetResponseStream());
                    httpResponse.Close();
                }
            }
            catch (Exception)
            {
                throw new Exception(WorkflowID);
            }


        }

        /// <summary>
        /// Posts whatever action name the caller passes in documentAction; on failure the new
        /// exception's message is the original message, five spaces and the workflow ID.
        /// </summary>
        public static void PersistanceresolveApproval(string PageURL, string WorkflowID, string ActivityName, string UserName, string DocumentID, string documentAction)
        {
            try
            {
                HttpWebRequest httpReqest = (HttpWebRequest)WebRequest.Create(string.Format(PageURL, "action=" + documentAction + "&WorkflowID=" + WorkflowID + "&ActivityName=" + HttpUtility.UrlEncode(ActivityName) + "&UserName=" + HttpUtility.UrlEncode(UserName) + "&DocumentID=" + DocumentID));
                httpReqest.Method = "POST";
                httpReqest.ContentType = "text/xml; encoding='utf-8';";

                Byte[] bytes = new byte[0];

                httpReqest.ContentLength = bytes.Length;
                httpReqest.Credentials = CredentialCache.DefaultCredentials;
                Stream requestStream = httpReqest.GetRequestStream();
                requestStream.Write(bytes, 0, bytes.Length);
                requestStream.Close();
                HttpWebResponse httpResponse = (HttpWebResponse)httpReqest.GetResponse();
                if (httpResponse != null)
                {
                    StreamReader sr = new StreamReader(httpResponse.GetResponseStream());
                    httpResponse.Close();
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message + "     " + WorkflowID);
            }


        }
    }

    /// <summary>
    /// Extension methods that move a notification DataSet to and from the workflow database through
    /// stored procedures.
    /// </summary>
    public static class DataSetExtensionMethod
    {
        /// <summary>
        /// Calls the write procedure once per row of the Notification table over one connection
        /// that opens on the first row, so an empty table never opens it. Each call gets that row
        /// as XML with its Body element removed, plus the body text in a separate CLOB.
        /// </summary>
        public static void WriteDB(this DataSet ds)
        {
            using (Oracle.DataAccess.Client.OracleConnection oConn = new Oracle.DataAccess.Client.OracleConnection(DatabaseConfig.WorkflowDBConnectionString))
            {

                using (Oracle.DataAccess.Client.OracleCommand oCmd = new Oracle.DataAccess.Client.OracleCommand("DBPKG_USERSIDE.DBP_WRITE_NOTIFICATION", oConn))
                {

                    oCmd.CommandType = CommandType.StoredProcedure;
                    Oracle.DataAccess.Client.OracleParameter pCLOB = new Oracle.DataAccess.Client.OracleParameter();
                    pCLOB.ParameterName = "P_XML_CONTENT";
                    pCLOB.OracleDbType = Oracle.DataAccess.Client.OracleDbType.Clob;
                    oCmd.Parameters.Add(pCLOB);
                    Oracle.DataAccess.Client.OracleParameter pBody = new Oracle.DataAccess.Client.OracleParameter();
                    pBody.ParameterName = "P_BODY";
                    pBody.OracleDbType = Oracle.DataAccess.Client.OracleDbType.Clob; ;
                    oCmd.Parameters.Add(pBody);

                    DataSet dsTemp = new DataSet("Notifications");
                    // Clone copies only the schema, so dtData starts empty; it sits in a set named
                    // Notifications so that GetXml yields a Notifications root around one
                    // Notification element.
                    DataTable dtData = ds.Tables["Notification"].Clone();
                    dsTemp.Tables.Add(dtData);

                    for (int i = 0; i < ds.Tables["Notification"].Rows.Count; i++)
                    {
                        dtData.ImportRow(ds.Tables["Notification"].Rows[i]);
                        // Singleline mode lets the lazy match span lines, and it ends at the first
                        // self-closing end or closing Body tag, so both the self-closing form
                        // written for an empty body and a full element are removed.
                        Regex r = new Regex("(?s)<\\s?Body.*?(/\\s?>|<\\s?/\\s?Body\\s?>)", RegexOptions.IgnorePatternWhitespace);
                        string xmlRemoveBody = r.Replace(dsTemp.GetXml(), string.Empty);
                        pCLOB.Value = xmlRemoveBody; 
                        // The body is sent unchanged in its own parameter, read from the source
                        // row rather than from the XML.
                        pBody.Value = Convert.ToString(ds.Tables["Notification"].Rows[i]["Body"]);

                        // The connection opens once, before the first call, and stays open for
                        // later rows; the using block closes it.
                        if (oConn.State == ConnectionState.Closed)
                        {
                            oConn.Open();
                        }
                        oCmd.ExecuteNonQuery();
                        // Emptying the copy keeps the next row's XML to that row alone.
                        dtData.Rows.Clear();
                    }
                }

            }

        }

        /// <summary>
        /// Fills the set from a ref cursor returned by the read procedure, then renames the first
        /// table and its e-mail columns to the names the queue uses. If the cursor lacks EMAIL_From
        /// or EMAIL_To, the column lookup returns null and the rename throws
        /// NullReferenceException.
        /// </summary>
        public static void Load(this DataSet ds)
        {
            using (Oracle.DataAccess.Client.OracleConnection oConn = new Oracle.DataAccess.Client.OracleConnection(DatabaseConfig.WorkflowDBConnectionString))
            {
                using (Oracle.DataAccess.Client.OracleCommand oCmd = new Oracle.DataAccess.Client.OracleCommand("DBPKG_USERSIDE.DBP_GET_NOTIFICATIONS", oConn))
                {
                    oCmd.CommandType = CommandType.StoredProcedure;
                    oCmd.Parameters.Add("P_REF_CUR", Oracle.DataAccess.Client.OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                    using (Oracle.DataAccess.Client.OracleDataAdapter oAdp = new Oracle.DataAccess.Client.OracleDataAdapter(oCmd))
                    {
                        oAdp.Fill(ds);
                    }
                }
            }
            // Renaming happens after the connection is closed and only when Fill produced a table.
            if (ds.Tables.Count > 0)
            {
                ds.Tables[0].Columns["EMAIL_From"].ColumnName = "From";
                ds.Tables[0].Columns["EMAIL_To"].ColumnName = "To";
                ds.Tables[0].TableName = "Notification";
            }
        }


        /// <summary>
        /// Performs the same per-row write as the other overload, against the waiting procedure
        /// instead.
        /// </summary>
        public static void WriteDB(this DataSet ds, bool is_waiting)
        {
            // is_waiting value is not using

            using (Oracle.DataAccess.Client.OracleConnection oConn = new Oracle.DataAccess.Client.OracleConnection(DatabaseConfig.WorkflowDBConnectionString))
            {

                using (Oracle.DataAccess.Client.OracleCommand oCmd = new Oracle.DataAccess.Client.OracleCommand("DBPKG_USERSIDE.DBP_WRITE_NOTIFICATION_WAITING", oConn))
                {

                    oCmd.CommandType = CommandType.StoredProcedure;
                    Oracle.DataAccess.Client.OracleParameter pCLOB = new Oracle.DataAccess.Client.OracleParameter();
                    pCLOB.ParameterName = "P_XML_CONTENT";
                    pCLOB.OracleDbType = Oracle.DataAccess.Client.OracleDbType.Clob;
                    oCmd.Parameters.Add(pCLOB);
                    Oracle.DataAccess.Client.OracleParameter pBody = new Oracle.DataAccess.Client.OracleParameter();
                    pBody.ParameterName = "P_BODY";
                    pBody.OracleDbType = Oracle.DataAccess.Client.OracleDbType.Clob; ;
                    oCmd.Parameters.Add(pBody);

                    DataSet dsTemp = new DataSet("Notifications");
                    DataTable dtData = ds.Tables["Notification"].Clone();
                    dsTemp.Tables.Add(dtData);

                    for (int i = 0; i < ds.Tables["Notification"].Rows.Count; i++)
                    {
                        dtData.ImportRow(ds.Tables["Notification"].Rows[i]);
                        Regex r = new Regex("(?s)<\\s?Body.*?(/\\s?>|<\\s?/\\s?Body\\s?>)", RegexOptions.IgnorePatternWhitespace); 
                        string xmlRemoveBody = r.Replace(dsTemp.GetXml(), string.Empty);
                        pCLOB.Value = xmlRemoveBody; 
                        pBody.Value = Convert.ToString(ds.Tables["Notification"].Rows[i]["Body"]);

                        if (oConn.State == ConnectionState.Closed)
                        {
                            oConn.Open();
                        }
                        oCmd.ExecuteNonQuery();
                        dtData.Rows.Clear();
                    }
                }

            }

        }
    }
}
