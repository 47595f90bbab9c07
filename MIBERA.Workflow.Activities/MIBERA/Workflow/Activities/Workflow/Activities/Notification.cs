/*
 * Builds HTML notification e-mails for a workflow document and queues them instead of sending them
 * directly. Each Send overload packs the document's fields into a '$'-separated parameter string
 * and formats it into the target page URL. It then picks a body layout by template kind, can
 * append process stages fetched over HTTP, and hands subject, body and routing data to a
 * NotificationQueue before committing it. An empty recipient or any exception is written to an XML
 * error log rather than thrown. The HTTP helpers all call the page path from DummyPageVPath, with
 * "Process.aspx" swapped for "Process2.aspx".
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using MIBERA.Workflow.Configuration;
using MIBERA.Workflow.Activities.Workflow.Utility;
using System.Net;
using System.IO;
using System.Text.RegularExpressions;

namespace MIBERA.Workflow.Activities.Workflow.Activities
{
    public class Notification
    {
        /// <summary>
        /// In this overload the company name and "Sent at" footer follow SplitMailBody for every
        /// template kind, and the queue is committed with the parameterless AcceptChanges. A
        /// template value that matches none of the five branches leaves Body empty, but the message
        /// is still queued.
        /// </summary>
        public static void Send(string toAddress, string Name, MIBERA.Workflow.DocumentBase.IDocument Document, string UserName, NotificationBodyTemplate oBodyTemplate)
        {
            try
            {
                // A null or empty recipient is logged with the user name and document ID, and the
                // method returns before anything is queued.
                if (string.IsNullOrEmpty(toAddress))
                {
                    var er = new ErrorLogHandler();
                    er.nInsertToLog(WebsiteConfig.ErrorLogPath + @"Activites Log\ErrorLog.xml", string.Empty, UserName + " does not have email(toAddress is empty)Document ID = " + Document.ID, string.Empty, Document.ID.ToString());
                    return;
                }

                string SmtpServer = MiberaMailMsg.SmtpHost;
                string Subject = string.Format(MiberaMailMsg.SubjectTemplate, Document.Title, Document.ID);
                // The eight fields are separated by '$'. The first six are UTF-8 Base64, and the
                // Base64 alphabet has no '$', so free text such as the description cannot shift
                // the split. The ID is inserted raw and the created date is URL-encoded; for
                // example, AllowFormEdit true becomes "1" and then "MQ==".
                string Params = "{0}${1}${2}${3}${4}${5}${6}${7}"; 
                string ParamsVal = string.Format(Params,
                    base64Encode(Document.Description),
                    base64Encode(Document.WorkflowId),
                    base64Encode(Document.Status.ToString()),
                    base64Encode((Document.AllowFormEdit == true ? "1" : "0")),
                    base64Encode((Convert.ToInt32(Document.ReadStatus)).ToString()),
                    base64Encode(Document.ActivityName),
                    Document.ID.ToString(), 
                    HttpUtility.UrlEncode(Document.CreatedDate.ToString())); 
                // TargetPageURL is a format string whose {0} receives the whole packed parameter
                // string.
                string p = string.Format(MiberaMailMsg.TargetPageURL, ParamsVal);

                string Body = string.Empty;
                // ActionOrNotifiedTemplate uses no format template: the name, link and optional
                // stages are joined with '^' separators.
                if (oBodyTemplate == NotificationBodyTemplate.ActionOrNotifiedTemplate)
                {
                    // When SplitMailBody is false, the footer adds the company name and a red
                    // timestamp in day-first order on a 12-hour clock with an AM/PM designator.
                    Body = Name + "^" + p + "^" + ((MiberaMailMsg.ShowProcessStages) == true ? "<br/><br/>" + GetProcessStages(MiberaMailMsg.DummyPageVPath.Replace("Process.aspx", "Process2.aspx"), UserName, Document.WorkflowId) : string.Empty) + ((MiberaMailMsg.SplitMailBody) == true ? string.Empty : MiberaMailMsg.CompanyName + "<br/><br/><br/><SPAN style=\"COLOR: red; FONT-WEIGHT: bold\">Sent at : " + DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss tt") + "</p>");
                }
                else if (oBodyTemplate == NotificationBodyTemplate.InitiatorTemplate)
                {
                    // The stages are passed as format argument {3}, so InitiatorBodyTemplate
                    // decides where they appear. The literal "{0}" passed as argument {2} leaves a
                    // "{0}" placeholder in the body text for a later string.Format.
                    Body = string.Format(MiberaMailMsg.InitiatorBodyTemplate, Name, p, "{0}", MiberaMailMsg.ShowProcessStages ? GetProcessStages(MiberaMailMsg.DummyPageVPath.Replace("Process.aspx", "Process2.aspx"), UserName, Document.WorkflowId) : string.Empty) +
                    ((MiberaMailMsg.SplitMailBody) == true ? string.Empty : MiberaMailMsg.CompanyName + "<br/><br/><br/><SPAN style=\"COLOR: red; FONT-WEIGHT: bold\">Sent at : " + DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss tt") + "</p>");
                }
                else if (oBodyTemplate == NotificationBodyTemplate.SubmitBodyTemplate)
                {
                    // Here the stages are appended after the formatted template, behind a
                    // "<br/><br/>" break, instead of being placed by the template.
                    Body = string.Format(MiberaMailMsg.SubmitBodyTemplate, Name, p, "{0}") + ((MiberaMailMsg.ShowProcessStages) == true ? "<br/><br/>" + GetProcessStages(MiberaMailMsg.DummyPageVPath.Replace("Process.aspx", "Process2.aspx"), UserName, Document.WorkflowId) : string.Empty) +
                    ((MiberaMailMsg.SplitMailBody) == true ? string.Empty : MiberaMailMsg.CompanyName + "<br/><br/><br/><SPAN style=\"COLOR: red; FONT-WEIGHT: bold\">Sent at : " + DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss tt") + "</p>");
                }
                else if (oBodyTemplate == NotificationBodyTemplate.ErrorINProcessTemplate)
                {
                    Body = string.Format(MiberaMailMsg.ErrorBodyTemplate, Name, p, "{0}") + ((MiberaMailMsg.ShowProcessStages) == true ? "<br/><br/>" + GetProcessStages(MiberaMailMsg.DummyPageVPath.Replace("Process.aspx", "Process2.aspx"), UserName, Document.WorkflowId) : string.Empty) +
                    ((MiberaMailMsg.SplitMailBody) == true ? string.Empty : MiberaMailMsg.CompanyName + "<br/><br/><br/><SPAN style=\"COLOR: red; FONT-WEIGHT: bold\">Sent at : " + DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss tt") + "</p>");
                }
                else if (oBodyTemplate == NotificationBodyTemplate.SendBack)
                {
                    // SendBack reuses ActionBodyTemplate with one fixed sentence replaced. If the
                    // configured template does not contain that exact sentence, Replace changes
                    // nothing and the ordinary action wording is sent.
                    Body = string.Format(MiberaMailMsg.ActionBodyTemplate.Replace("A new request is waiting your action", "This request has been Sent back to you and waiting your action"), Name, p, "{0}") + ((MiberaMailMsg.ShowProcessStages) == true ? "<br/><br/>" + GetProcessStages(MiberaMailMsg.DummyPageVPath.Replace("Process.aspx", "Process2.aspx"), UserName, Document.WorkflowId) : string.Empty) +
                    ((MiberaMailMsg.SplitMailBody) == true ? string.Empty : MiberaMailMsg.CompanyName + "<br/><br/><br/><SPAN style=\"COLOR: red; FONT-WEIGHT: bold\">Sent at : " + DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss tt") + "</p>");
                }


                NotificationQueue oNotificationQueue = new NotificationQueue();
                // The label is the part of Description after the first '$', cut at its first '.',
                // then '#' and the user name; "a$Form1.xml" gives "Form1#user". A Description
                // without '$' throws IndexOutOfRangeException, which is caught below, so nothing
                // is queued.
                oNotificationQueue.Enqueue(MiberaMailMsg.SystemSenderEmailAdderss, toAddress, Subject, Body, Document.Description.Split('$')[1].Split('.')[0] + "#" + UserName, Document.WorkflowId, Document.ActivityName, Document.ID, @"Domain\" + UserName, oBodyTemplate);


                oNotificationQueue.AcceptChanges();

            }
            catch (Exception ex)
            {

                // Every failure here is logged with the activity name, document ID and stack trace
                // and then swallowed. This includes HTTP errors from GetProcessStages and a null
                // field reaching base64Encode, so callers get no signal.
                ErrorLogHandler objErrorLog = new ErrorLogHandler();
                objErrorLog.nInsertToLog(WebsiteConfig.ErrorLogPath + @"Activites Log\ErrorLog.xml",
                                           Document.ActivityName, "Document ID = " + Document.ID + " " + ex.Message, ex.StackTrace, Document.ID.ToString());

            }
        }

        /// <summary>
        /// This overload passes IsWaiting through to AcceptChanges. Its footer is appended
        /// regardless of SplitMailBody. It has no SendBack branch, so SendBack produces an empty
        /// Body.
        /// </summary>
        public static void Send(string toAddress, string Name, MIBERA.Workflow.DocumentBase.IDocument Document, string UserName, NotificationBodyTemplate oBodyTemplate, bool IsWaiting)
        {
            try
            {
                if (string.IsNullOrEmpty(toAddress))
                {
                    var er = new ErrorLogHandler();
                    er.nInsertToLog(WebsiteConfig.ErrorLogPath + @"Activites Log\ErrorLog.xml", string.Empty, UserName + " does not have email(toAddress is empty)Document ID = " + Document.ID, string.Empty, Document.ID.ToString());
                    return;
                }


                string SmtpServer = MiberaMailMsg.SmtpHost;


                string Subject = string.Format(MiberaMailMsg.SubjectTemplate, Document.Title, Document.ID);
                string Params = "{0}${1}${2}${3}${4}${5}${6}${7}";
                string ParamsVal = string.Format(Params,
                    base64Encode(Document.Description),
                    base64Encode(Document.WorkflowId),
                    base64Encode(Document.Status.ToString()),
                    base64Encode((Document.AllowFormEdit == true ? "1" : "0")),
                    base64Encode((Convert.ToInt32(Document.ReadStatus)).ToString()),
                    base64Encode(Document.ActivityName),
                    Document.ID.ToString(),
                    HttpUtility.UrlEncode(Document.CreatedDate.ToString()));
                string p = string.Format(MiberaMailMsg.TargetPageURL, ParamsVal);


                string Body = string.Empty;

                // Unlike the first overload, the company name and timestamp are always added here.
                if (oBodyTemplate == NotificationBodyTemplate.ActionOrNotifiedTemplate)
                    Body = Name + "^" + p + "^" + ((MiberaMailMsg.ShowProcessStages) == true ? "<br/><br/>" + GetProcessStages(MiberaMailMsg.DummyPageVPath.Replace("Process.aspx", "Process2.aspx"), UserName, Document.WorkflowId) : string.Empty) + MiberaMailMsg.CompanyName + "<br/><br/><br/><SPAN style=\"COLOR: red; FONT-WEIGHT: bold\">Sent at : " + DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss tt") + "</p>";
                else if (oBodyTemplate == NotificationBodyTemplate.InitiatorTemplate)
                    Body = string.Format(MiberaMailMsg.InitiatorBodyTemplate, Name, p, "{0}", MiberaMailMsg.ShowProcessStages ? GetProcessStages(MiberaMailMsg.DummyPageVPath.Replace("Process.aspx", "Process2.aspx"), UserName, Document.WorkflowId) : string.Empty)
                    + MiberaMailMsg.CompanyName + "<br/><br/><br/><SPAN style=\"COLOR: red; FONT-WEIGHT: bold\">Sent at : " + DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss tt") + "</p>";
                else if (oBodyTemplate == NotificationBodyTemplate.SubmitBodyTemplate)
                    Body = string.Format(MiberaMailMsg.SubmitBodyTemplate, Name, p, "{0}")
                    + ((MiberaMailMsg.ShowProcessStages) == true ? "<br/><br/>" + GetProcessStages(MiberaMailMsg.DummyPageVPath.Replace("Process.aspx", "Process2.aspx"), UserName, Document.WorkflowId) : string.Empty) +
                    MiberaMailMsg.CompanyName + "<br/><br/><br/><SPAN style=\"COLOR: red; FONT-WEIGHT: bold\">Sent at : " + DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss tt") + "</p>";
                else if (oBodyTemplate == NotificationBodyTemplate.ErrorINProcessTemplate)
                    Body = string.Format(MiberaMailMsg.ErrorBodyTemplate, Name, p, "{0}") + ((MiberaMailMsg.ShowProcessStages) == true ? "<br/><br/>" + GetProcessStages(MiberaMailMsg.DummyPageVPath.Replace("Process.aspx", "Process2.aspx"), UserName, Document.WorkflowId) : string.Empty) +
                    MiberaMailMsg.CompanyName + "<br/><br/><br/><SPAN style=\"COLOR: red; FONT-WEIGHT: bold\">Sent at : " + DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss tt") + "</p>";


                NotificationQueue oNotificationQueue = new NotificationQueue();
                oNotificationQueue.Enqueue(MiberaMailMsg.SystemSenderEmailAdderss, toAddress, Subject, Body, Document.Description.Split('$')[1].Split('.')[0] + "#" + UserName, Document.WorkflowId, Document.ActivityName, Document.ID, @"Domain\" + UserName, oBodyTemplate);


                // IsWaiting is passed only to the queue commit; it does not change how the body is
                // built.
                oNotificationQueue.AcceptChanges(IsWaiting);

            }
            catch (Exception ex)
            {

                ErrorLogHandler objErrorLog = new ErrorLogHandler();
                // This log message leaves out the "Document ID =" prefix that the first overload
                // uses, but the ID is still passed as the last argument.
                objErrorLog.nInsertToLog(WebsiteConfig.ErrorLogPath + @"Activites Log\ErrorLog.xml",
                                           Document.ActivityName, ex.Message, ex.StackTrace, Document.ID.ToString());

            }
        }

        /// <summary>
        /// Used to report a process error. ErrorMSG is appended to the formatted subject, so braces
        /// in it are kept as text.
        /// </summary>
        public static void Send(string toAddress, string Name, MIBERA.Workflow.DocumentBase.IDocument Document, string UserName,
            NotificationBodyTemplate oBodyTemplate, string ErrorMSG)
        {
            try
            {
                if (string.IsNullOrEmpty(toAddress))
                {
                    var er = new ErrorLogHandler();
                    er.nInsertToLog(WebsiteConfig.ErrorLogPath + @"Activites Log\ErrorLog.xml", string.Empty, UserName + " does not have email(toAddress is empty)Document ID = " + Document.ID, string.Empty, Document.ID.ToString());
                    return;
                }
                
                string SmtpServer = MiberaMailMsg.SmtpHost;


                // ErrorSubjectTemplate replaces SubjectTemplate, and its formatted result comes
                // before ErrorMSG.
                string Subject = string.Format(MiberaMailMsg.ErrorSubjectTemplate, Document.Title, Document.ID) + ErrorMSG;
                string Params = "{0}${1}${2}${3}${4}${5}${6}${7}";
                string ParamsVal = string.Format(Params,
                    base64Encode(Document.Description),
                    base64Encode(Document.WorkflowId),
                    base64Encode(Document.Status.ToString()),
                    base64Encode((Document.AllowFormEdit == true ? "1" : "0")),
                    base64Encode((Convert.ToInt32(Document.ReadStatus)).ToString()),
                    base64Encode(Document.ActivityName),
                    Document.ID.ToString(),
                    HttpUtility.UrlEncode(Document.CreatedDate.ToString()));
                string p = string.Format(MiberaMailMsg.TargetPageURL, ParamsVal);


                string Body = string.Empty;
                if (oBodyTemplate == NotificationBodyTemplate.ActionOrNotifiedTemplate)
                    Body = Name + "^" + p + "^" + ((MiberaMailMsg.ShowProcessStages) == true ? "<br/><br/>" + GetProcessStages(MiberaMailMsg.DummyPageVPath.Replace("Process.aspx", "Process2.aspx"), UserName, Document.WorkflowId) : string.Empty) + MiberaMailMsg.CompanyName + "<br/><br/><br/><SPAN style=\"COLOR: red; FONT-WEIGHT: bold\">Sent at : " + DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss tt") + "</p>";
                else if (oBodyTemplate == NotificationBodyTemplate.InitiatorTemplate)
                    Body = string.Format(MiberaMailMsg.InitiatorBodyTemplate, Name, p, "{0}", MiberaMailMsg.ShowProcessStages ? GetProcessStages(MiberaMailMsg.DummyPageVPath.Replace("Process.aspx", "Process2.aspx"), UserName, Document.WorkflowId) : string.Empty) +
                        ((MiberaMailMsg.SplitMailBody) == true ? string.Empty : MiberaMailMsg.CompanyName + "<br/><br/><br/><SPAN style=\"COLOR: red; FONT-WEIGHT: bold\">Sent at : " + DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss tt") + "</p>");
                else if (oBodyTemplate == NotificationBodyTemplate.SubmitBodyTemplate)
                    Body = string.Format(MiberaMailMsg.SubmitBodyTemplate, Name, p, "{0}") + ((MiberaMailMsg.ShowProcessStages) == true ? "<br/><br/>" + GetProcessStages(MiberaMailMsg.DummyPageVPath.Replace("Process.aspx", "Process2.aspx"), UserName, Document.WorkflowId) : string.Empty) +
                    MiberaMailMsg.CompanyName + "<br/><br/><br/><SPAN style=\"COLOR: red; FONT-WEIGHT: bold\">Sent at : " + DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss tt") + "</p>";
                else if (oBodyTemplate == NotificationBodyTemplate.ErrorINProcessTemplate)
                    Body = string.Format(MiberaMailMsg.ErrorBodyTemplate, Name, p, "{0}") + ((MiberaMailMsg.ShowProcessStages) == true ? "<br/><br/>" + GetProcessStages(MiberaMailMsg.DummyPageVPath.Replace("Process.aspx", "Process2.aspx"), UserName, Document.WorkflowId) : string.Empty) +
                    MiberaMailMsg.CompanyName + "<br/><br/><br/><SPAN style=\"COLOR: red; FONT-WEIGHT: bold\">Sent at : " + DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss tt") + "</p>";


                NotificationQueue oNotificationQueue = new NotificationQueue();
                oNotificationQueue.Enqueue(MiberaMailMsg.SystemSenderEmailAdderss, toAddress, Subject, Body, Document.Description.Split('$')[1].Split('.')[0] + "#" + UserName, Document.WorkflowId, Document.ActivityName, Document.ID, @"Domain\" + UserName, oBodyTemplate);


                oNotificationQueue.AcceptChanges();

            }
            catch (Exception ex)
            {

                ErrorLogHandler objErrorLog = new ErrorLogHandler();
                objErrorLog.nInsertToLog(WebsiteConfig.ErrorLogPath + @"Activites Log\ErrorLog.xml",
                                           Document.ActivityName, ex.Message, ex.StackTrace, Document.ID.ToString());

            }
        }

        /// <summary>
        /// Encodes the UTF-8 bytes of data as Base64; for example, "é" is two bytes and becomes
        /// "w6k=". The array sized from data.Length is replaced by the array GetBytes returns.
        /// </summary>
        private static string base64Encode(string data)
        {
            try
            {
                byte[] encData_byte = new byte[data.Length];
                encData_byte = System.Text.Encoding.UTF8.GetBytes(data);
                return Convert.ToBase64String(encData_byte);
            }
            catch (Exception ex)
            {
                // A null input fails at data.Length and is rethrown as a plain Exception. Its
                // message is "Error in base64Encode" followed directly by the inner message, and
                // the original exception is not attached as InnerException.
                throw new Exception("Error in base64Encode" + ex.Message);
            }
        }

        /// <summary>
        /// Fetches the form's HTML, strips script elements and writes the result to a temporary
        /// "_Email.html" file. It then runs the capture executable in the bin folder to render that
        /// file's virtual URL to "&lt;formName&gt;.png", and deletes the HTML file afterwards.
        /// </summary>
        private static void GenerateFormImage(string formName, string UserName)
        {
            string htmlContent = GetFormContent(MiberaMailMsg.DummyPageVPath.Replace("Process.aspx", "Process2.aspx"), formName, UserName);

            if (!string.IsNullOrEmpty(htmlContent))
            {
                // (?s) lets .*? span line breaks. Each match starts at a "<script" tag and ends at
                // whichever comes first, a "/>" or a closing script tag.
                Regex re = new Regex(@"(?s)<\s?script.*?(/\s?>|<\s?/\s?script\s?>)", RegexOptions.IgnorePatternWhitespace);

                string result = re.Replace(htmlContent, string.Empty);

                string PhysicalFileNameForEmail = WebsiteConfig.WorkflowHtmlFormsPhysicalPath + @"\" + formName + "_Email.html";
                // The capture tool reads this file through WorkflowHtmlFormsVirtualPath, so that
                // virtual path must serve the same folder as WorkflowHtmlFormsPhysicalPath.
                System.IO.File.WriteAllText(PhysicalFileNameForEmail, result, System.Text.Encoding.UTF8);

                string ImgFilePath = WebsiteConfig.WorkflowHtmlFormsPhysicalPath + @"\" + formName + ".png";

                using (System.Diagnostics.Process proc = new System.Diagnostics.Process())
                {
                    proc.StartInfo.UseShellExecute = false;
                    proc.StartInfo.FileName = AppDomain.CurrentDomain.BaseDirectory + @"bin\IECapt.exe";
                    proc.StartInfo.Arguments = @"--url=" + WebsiteConfig.WorkflowHtmlFormsVirtualPath + @"/" + formName + "_Email.html --out=" + ImgFilePath; // ex --out=some_address
                    proc.Start();
                    // Waiting for the process to exit keeps the temporary HTML in place until the
                    // capture has finished reading it.
                    proc.WaitForExit();
                }


                // Only the temporary HTML is removed; the PNG stays beside it in the forms folder.
                System.IO.File.Delete(PhysicalFileNameForEmail);
            }

        }

        /// <summary>
        /// Sends a POST with an empty body and the process's default credentials, with the query
        /// placed in the page URL's {0} slot. The whole response is returned as text. GetResponse
        /// throws WebException for error status codes, so the empty-string return applies only to a
        /// null response.
        /// </summary>
        private static string GetFormContent(string PageURL, string formName, string UserName)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(string.Format(PageURL, "action=RetriveformContent&formName=" + HttpUtility.UrlEncode(formName) + "&UserName=" + HttpUtility.UrlEncode(@"Domain\" + UserName)));

            request.Method = "POST";
            request.ContentType = "text/xml; encoding='utf-8';";

            // The body is zero bytes, so every parameter the page receives comes from the query
            // string.
            byte[] bytes = new byte[0];
            request.ContentLength = bytes.Length;
            request.Credentials = CredentialCache.DefaultCredentials;

            Stream requestStream = request.GetRequestStream();
            requestStream.Write(bytes, 0, bytes.Length);
            requestStream.Close();

            HttpWebResponse response = (HttpWebResponse)request.GetResponse();
            if (response != null)
            {
                // Closing the reader closes the response and gives its connection back.
                using (StreamReader sr = new StreamReader(response.GetResponseStream()))
                    return sr.ReadToEnd();
            }
            return string.Empty;
        }


        /// <summary>
        /// Follows the same request pattern as GetFormContent and returns the page's stages markup
        /// unchanged, so it is inserted into the mail as HTML.
        /// </summary>
        private static string GetProcessStages(string PageURL, string UserName, string WorkflowID)
        {
            // The user name is URL-encoded, so an '&' or '#' in it stays part of the value.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(string.Format(PageURL, "action=GetProcessStages&WorkflowID=" + WorkflowID + "&UserName=" + HttpUtility.UrlEncode(@"Domain\" + UserName)));


            request.Method = "POST";
            request.ContentType = "text/xml; encoding='utf-8';";

            byte[] bytes = new byte[0];
            request.ContentLength = bytes.Length;
            request.Credentials = CredentialCache.DefaultCredentials;

            Stream requestStream = request.GetRequestStream();
            requestStream.Write(bytes, 0, bytes.Length);
            requestStream.Close();

            HttpWebResponse response = (HttpWebResponse)request.GetResponse();
            if (response != null)
            {
                // Closing the reader closes the response and gives its connection back.
                using (StreamReader sr = new StreamReader(response.GetResponseStream()))
                    return sr.ReadToEnd();
            }
            return string.Empty;
        }
    }
}
