/*
 * Runs workflow activities that reach outside the workflow database, each inside a RunningWorkflow
 * built from Sample's employee and document helpers. A DatabaseActivity runs a PostgreSQL
 * procedure and a text command, and a WebServiceActivity reads a WSDL from a Loopback server and
 * then posts its form. SendEmailActivity mails through the test SMTP server, whose delivered files
 * Delivered reads back. MessageBox and Redirect act on a page request that PageRequest builds, and
 * the notification queue sends mail with action buttons and calls the process page. Failures are
 * checked in wfl_process_errors, the XML error log and the error notifications.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Web.Hosting;
using System.Web.UI;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Design;
using MIBERA.Workflow.Activities;
using MIBERA.Workflow.Activities.Workflow.Utility;
using MIBERA.Workflow.Configuration;
using MIBERA.Workflow.Data;
using MIBERA.Workflow.Utility;
using Xunit;

namespace MIBERA.Tests
{
    /// <summary>Activities that call other systems: another database, a web service, the mail server, the web page.</summary>
    public class OutsideActivityTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so this runs before every test in the class.
        /// </summary>
        public OutsideActivityTests()
        {
            Db.Scalar("SELECT 1"); // keeps System.Web from replacing the settings (see Db)
        }

        /// <summary>The mail the test's SMTP server (run.sh) delivered whose text holds marker, its base64 parts decoded.</summary>
        static string Delivered(string marker)
        {
            // Only the new folder for the configured SMTP port is scanned. The first file whose
            // raw text holds marker is returned, so the marker must appear there undecoded; null
            // means no mail matched.
            foreach (string file in Directory.GetFiles("/tmp/mibera-mail-" + MiberaMailMsg.SmtpPort + "/new"))
            {
                string text = File.ReadAllText(file);
                if (text.Contains(marker))
                    return Regex.Replace(text, @"(?im)(?<=^content-transfer-encoding: base64\r?\n(?:[\w-]+:.*\r?\n)*\r?\n)[A-Za-z0-9+/=\r\n]+",
                        m => Encoding.UTF8.GetString(Convert.FromBase64String(m.Value)).TrimStart('\uFEFF') + "\n");
            }
            return null;
        }

        [Fact]
        public void DatabaseActivityRunsAProcedureAndATextCommandAndMailsItsErrors()
        {
            // The procedure inserts a row and opens its INOUT refcursor on it. Amounts over 100
            // raise an exception whose message carries its text between '#' marks.
            Db.Exec(@"CREATE SCHEMA IF NOT EXISTS outside_db;
CREATE TABLE IF NOT EXISTS outside_db.orders (item varchar PRIMARY KEY, amount numeric, due timestamp);
CREATE OR REPLACE PROCEDURE outside_db.add_order(p_item varchar, p_amount numeric, p_due timestamp, INOUT p_ref_cur refcursor DEFAULT NULL)
LANGUAGE plpgsql AS $$
BEGIN
  IF p_amount > 100 THEN RAISE EXCEPTION 'DB#amount % too large#', p_amount; END IF;
  INSERT INTO outside_db.orders VALUES (p_item, p_amount, p_due);
  OPEN p_ref_cur FOR SELECT item, amount FROM outside_db.orders WHERE item = p_item;
END $$;");
            // The connection as the connection dialog saves it, in a copy of the connection-strings file.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".config");
            File.Copy(ActivitiesConfig.ConnectionStringsConfigFilePath, file);
            MIBERA.Workflow.Utility.Configuration saved = ConfigurationUtility.OpenConfiguration(file);
            saved.ConnectionStrings.Add(new ConnectionString("wfl/outside", DatabaseConfig.WorkflowDBConnectionString + ";Persist Security Info=True", DatabaseConfig.ProviderType.Oracle));
            saved.Save();
            // The activity gets the ConnectionString exactly as it is read back from the saved
            // file, and the copy is deleted once read.
            ConnectionString connection = ConfigurationUtility.OpenConfiguration(file).ConnectionStrings.Single(c => c.Name == "wfl/outside");
            File.Delete(file);

            // A unique item per run keeps the primary key on item from clashing across reruns.
            string item = "item" + Guid.NewGuid().ToString("N");
            List<string> events = new List<string>();
            // CommandText has spaces around it and differs in case from the procedure's name.
            // SourceTable names the table the result lands in within DataSet.
            DatabaseActivity proc = new DatabaseActivity { Name = "databaseActivity1", ConnectionString = connection, CommandText = " outside_db.ADD_ORDER ", SourceTable = "Orders" };
            proc.ParameterBindings.Add(new WorkflowParameterBinding("P_ITEM") { Value = item });
            proc.ParameterBindings.Add(new WorkflowParameterBinding("P_AMOUNT") { Value = "40" });
            // Every binding value is a string converted to the parameter's type; "03/15/2024" is
            // read month first, as the date assertion below shows.
            proc.ParameterBindings.Add(new WorkflowParameterBinding("P_DUE") { Value = "03/15/2024" });
            proc.CommandExecuting += (s, e) => events.Add("executing");
            proc.CommandExecuted += (s, e) => events.Add("executed");
            // The text command uses @-named parameters, and with ExecuteDataset false only
            // RowsAffected is checked.
            DatabaseActivity text = new DatabaseActivity { Name = "databaseActivity2", ConnectionString = connection, CommandType = CommandType.Text, ExecuteDataset = false,
                CommandText = "UPDATE outside_db.orders SET amount = amount + @Extra WHERE item = @Item" };
            text.ParameterBindings.Add(new WorkflowParameterBinding("@Extra") { Value = "2" });
            text.ParameterBindings.Add(new WorkflowParameterBinding("@Item") { Value = item });

            string depositor = Sample.Employee("Dep");
            // Both activities run in one workflow, procedure first, so the UPDATE finds the row
            // just inserted and 40 + 2 gives the 42 checked below.
            RunningWorkflow run = new RunningWorkflow(Sample.Document(depositor), depositor, proc, text);
            Assert.True(run.Completed);
            // Each event fires once, executing before executed.
            Assert.Equal(new[] { "executing", "executed" }, events);
            Assert.Equal(1, proc.RowsAffected);
            Assert.Equal(40m, Convert.ToDecimal(proc.DataSet.Tables["Orders"].Rows[0]["AMOUNT"]));
            Assert.Equal(1, text.RowsAffected);
            DataRow row = Db.Table("SELECT amount, due FROM outside_db.orders WHERE item = @p0", item).Rows[0];
            Assert.Equal(new object[] { 42m, new DateTime(2024, 3, 15) }, row.ItemArray);

            // An amount the procedure refuses: both error logs, and the error mail to the approver
            // before the step, the depositor and the administrator, its subject the text between '#'s.
            string clerk = Sample.Employee("Clerk");
            DatabaseActivity refused = new DatabaseActivity { Name = "databaseActivity3", ConnectionString = connection, CommandText = "outside_db.add_order" };
            refused.ParameterBindings.Add(new WorkflowParameterBinding("P_ITEM") { Value = item + "x" });
            refused.ParameterBindings.Add(new WorkflowParameterBinding("P_AMOUNT") { Value = "500" });
            refused.ParameterBindings.Add(new WorkflowParameterBinding("P_DUE") { Value = "03/15/2024" });
            MIBERA.Workflow.WorkflowDocument.Document document = Sample.Document(depositor);
            // The employee step before the refused one makes the clerk the approver who is
            // expected to get the error mail.
            run = new RunningWorkflow(document, depositor, new EmployeeActivity { Name = "employeeActivity1", UserName = clerk }, refused);
            Assert.NotNull(run.Failure);
            Assert.Equal(1, Sample.Count("SELECT count(*) FROM wfl_process_errors WHERE document_workflow_id = @p0 AND source = 'databaseActivity3'", run.Id));
            Assert.Contains(run.Id, File.ReadAllText(@"var/Activites Log/ErrorLog.xml"));
            // The recipients are sorted by address, and each is the lower-cased username with the
            // domain. The subject must end with the raised text, "amount 500 too large".
            Assert.Equal(new[] { "admin@mibera.local", clerk.ToLower() + "@mibera.local", depositor.ToLower() + "@mibera.local" },
                Db.Table("SELECT email_to FROM notifications WHERE document_id = @p0 AND subject LIKE 'Error in %amount 500 too large' ORDER BY email_to", document.ID)
                    .AsEnumerable().Select(r => (string)r[0]));
        }

        [Fact]
        public void WebServiceActivityCallsTheServiceItsWsdlDescribes()
        {
            string url = "http://127.0.0.1:" + Loopback.FreePort() + "/";
            // The WSDL declares only the Quote request and response elements, with parameter names
            // and XML types that the activity converts the string bindings to.
            const string wsdl = @"<?xml version=""1.0"" encoding=""utf-8""?>
<wsdl:definitions xmlns:s=""http://www.w3.org/2001/XMLSchema"" xmlns:wsdl=""http://schemas.xmlsoap.org/wsdl/"" targetNamespace=""http://tempuri.org/"">
  <wsdl:types><s:schema elementFormDefault=""qualified"" targetNamespace=""http://tempuri.org/"">
    <s:element name=""Quote""><s:complexType><s:sequence>
      <s:element minOccurs=""0"" maxOccurs=""1"" name=""item"" type=""s:string"" />
      <s:element minOccurs=""1"" maxOccurs=""1"" name=""quantity"" type=""s:int"" />
      <s:element minOccurs=""1"" maxOccurs=""1"" name=""price"" type=""s:double"" />
      <s:element minOccurs=""1"" maxOccurs=""1"" name=""express"" type=""s:boolean"" />
      <s:element minOccurs=""1"" maxOccurs=""1"" name=""due"" type=""s:dateTime"" />
    </s:sequence></s:complexType></s:element>
    <s:element name=""QuoteResponse""><s:complexType><s:sequence><s:element minOccurs=""0"" maxOccurs=""1"" name=""QuoteResult"" type=""s:string"" /></s:sequence></s:complexType></s:element>
  </s:schema></wsdl:types>
</wsdl:definitions>";
            using (Loopback service = new Loopback(url, (request, body) =>
            {
                // A GET is answered with the WSDL only for ?wsdl; any other GET gets a 404.
                if (request.HttpMethod == "GET") return request.Url.Query == "?wsdl" ? wsdl : null;
                var form = HttpUtility.ParseQueryString(body);
                // As an ASMX service reads its form: in the invariant culture.
                double total = int.Parse(form["quantity"]) * double.Parse(form["price"], CultureInfo.InvariantCulture) + (bool.Parse(form["express"]) ? 10 : 0);
                DateTime due;
                // A due value that fails to parse leaves due at DateTime.MinValue.
                DateTime.TryParse(form["due"], CultureInfo.InvariantCulture, DateTimeStyles.None, out due);
                // The reply is "item: total by date", where total = quantity × price, plus 10 when
                // express is true.
                return "<?xml version=\"1.0\" encoding=\"utf-8\"?><string xmlns=\"http://tempuri.org/\">" + form["item"] + ": " + total.ToString(CultureInfo.InvariantCulture) + " by " + due.ToString("yyyy-MM-dd") + "</string>";
            }))
            {
                // Builds and runs a WebServiceActivity for the given method, with item Paper and
                // express True, under a new initiator each time. It returns the activity so that
                // WebServiceResult can be read.
                Func<string, string, string, string, WebServiceActivity> quote = (method, quantity, price, due) =>
                {
                    WebServiceActivity call = new WebServiceActivity { Name = "webService1", URL = url + "Shop.asmx", WebMethods = method };
                    call.ParameterBindings.Add(new WorkflowParameterBinding("item") { Value = "Paper" });
                    call.ParameterBindings.Add(new WorkflowParameterBinding("quantity") { Value = quantity });
                    call.ParameterBindings.Add(new WorkflowParameterBinding("price") { Value = price });
                    call.ParameterBindings.Add(new WorkflowParameterBinding("express") { Value = "True" });
                    call.ParameterBindings.Add(new WorkflowParameterBinding("due") { Value = due });
                    string initiator = Sample.Employee("Init");
                    Assert.True(new RunningWorkflow(Sample.Document(initiator), initiator, call).Completed);
                    return call;
                };
                // 3 × 2.5 + 10 = 17.5, and the date comes back as 2024-03-15.
                Assert.Equal("Paper: 17.5 by 2024-03-15", quote("Quote", "3", "2.5", "03/15/2024").WebServiceResult);
                // The activity first fetches the WSDL and then posts the form. due is sent as a
                // full date and time in invariant form, URL-encoded, so the body must match
                // exactly.
                Assert.Equal(new[] { "/Shop.asmx?wsdl", "/Shop.asmx/Quote item=Paper&quantity=3&price=2.5&express=True&due=" + HttpUtility.UrlEncode("03/15/2024 00:00:00") }, service.Requests);

                // Typed in a culture with a decimal comma, the price and the date still reach the service as meant.
                CultureInfo culture = Thread.CurrentThread.CurrentCulture;
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                // "2,5" and "15.03.2024" are parsed as de-DE, yet the service computes the same
                // 17.5 and date as in the invariant case.
                try { Assert.Equal("Paper: 17.5 by 2024-03-15", quote("Quote", "3", "2,5", "15.03.2024").WebServiceResult); }
                finally { Thread.CurrentThread.CurrentCulture = culture; }

                // A quantity that is no number goes as 0; a method the service lacks is not called.
                Assert.Equal("Paper: 10 by 2024-03-15", quote("quote", "three", "2.5", "03/15/2024").WebServiceResult);
                service.Requests.Clear();
                // After clearing, only the WSDL fetch is logged, and the result is null.
                Assert.Null(quote("Qoute", "3", "2.5", "03/15/2024").WebServiceResult);
                Assert.Equal(new[] { "/Shop.asmx?wsdl" }, service.Requests);
            }
        }

        [Fact]
        public void SendEmailActivityDeliversToTheMailServerAndItsValidatorChecksAddresses()
        {
            string marker = "Order " + Guid.NewGuid().ToString("N");
            // Builds a SendEmailActivity aimed at the test SMTP server. The subject carries the
            // marker Delivered searches for.
            Func<string, string, string, SendEmailActivity> mail = (from, to, cc) => new SendEmailActivity
            {
                Name = "sendEmailActivity1", From = from, To = to, CC = cc, Subject = marker, Body = "<p>Your <b>order</b> is ready</p>",
                SmtpHost = MiberaMailMsg.SmtpHost, Port = MiberaMailMsg.SmtpPort
            };
            string initiator = Sample.Employee("Init");
            // The CC list has an empty entry between its semicolons. The delivered Cc header lists
            // only bob and carl, comma-separated.
            RunningWorkflow run = new RunningWorkflow(Sample.Document(initiator), initiator, mail("shop@mibera.local", "ann@mibera.local", "bob@mibera.local; ;carl@mibera.local"));
            Assert.True(run.Completed);
            string message = Delivered(marker);
            Assert.Contains("To: ann@mibera.local", message);
            Assert.Matches(@"(?i)\ncc: bob@mibera.local, ?carl@mibera.local", message);
            Assert.Contains("Subject: " + marker, message);
            Assert.Contains("text/html", message);
            Assert.Contains("<p>Your <b>order</b> is ready</p>", message);

            // A server that does not answer faults the step into both error logs.
            SendEmailActivity unanswered = mail("shop@mibera.local", "ann@mibera.local", null);
            // A free port with no listener makes the connection fail, so the step faults.
            unanswered.Port = Loopback.FreePort();
            run = new RunningWorkflow(Sample.Document(initiator), initiator, unanswered);
            Assert.NotNull(run.Failure);
            Assert.Equal(1, Sample.Count("SELECT count(*) FROM wfl_process_errors WHERE document_workflow_id = @p0 AND source = 'sendEmailActivity1'", run.Id));

            WorkflowDesignHost host = new WorkflowDesignHost(null);
            // The activity is added to a new MyWorkflow before validation. The errors are joined
            // as PropertyName:ErrorText with '|'.
            Func<SendEmailActivity, string> validate = activity =>
            {
                new MyWorkflow().Activities.Add(activity);
                return string.Join("|", host.Validate(activity).Select(e => e.PropertyName + ":" + e.ErrorText));
            };
            Assert.Equal("", validate(mail("shop@mibera.com", "ann@mibera.com;bob@mibera.com", "")));
            // The sender without a domain, the To list ending in ';' and the .local CC address are
            // each rejected, though the send above went to .local addresses.
            Assert.Equal("From:Invalid Sender Email address|To:To Field Contains Invalid Email address(s).|CC:Invalid CC Email address",
                validate(mail("shop", "ann@mibera.com;", "bob@mibera.local")));
        }

        [Fact]
        public void SendEmailActivityReachesEveryToAddress()
        {
            string marker = "Order " + Guid.NewGuid().ToString("N"), initiator = Sample.Employee("Init");
            RunningWorkflow run = new RunningWorkflow(Sample.Document(initiator), initiator, new SendEmailActivity
            {
                Name = "sendEmailActivity1", From = "shop@mibera.local", To = "ann@mibera.local; ;dan@mibera.local", Subject = marker, Body = "Ready",
                SmtpHost = MiberaMailMsg.SmtpHost, Port = MiberaMailMsg.SmtpPort
            });
            Assert.True(run.Completed);
            // The delivered file's X-RcptTo header lists both To addresses, so the empty entry
            // between them was skipped when sending.
            Assert.Matches(@"(?i)\nX-RcptTo: ann@mibera.local, ?dan@mibera.local", Delivered(marker));
        }

        [Fact]
        public void MessageBoxAndRedirectActOnTheCurrentPageRequest()
        {
            string initiator = Sample.Employee("Init");
            Page page = PageRequest("Task.aspx");
            // The message holds an apostrophe and a newline, to check that the alert text is
            // escaped.
            RunningWorkflow run = new RunningWorkflow(Sample.Document(initiator), initiator, new MessageBoxActivity { Name = "messageBox1", Message = "It's done\nthanks" });
            Assert.True(run.Completed);
            // The script is registered as a startup script under the key "startup" and is rendered
            // inside the page's form.
            Assert.True(page.ClientScript.IsStartupScriptRegistered(page.GetType(), "startup"));
            StringWriter html = new StringWriter();
            page.RenderControl(new HtmlTextWriter(html));
            Assert.Contains("alert('It\\u0027s done\\nthanks');", html.ToString());

            PageRequest("Task.aspx");
            // Each activity gets its own fresh page request; the redirect sets status 302 with the
            // given URL as its location.
            run = new RunningWorkflow(Sample.Document(initiator), initiator, new RedirectActivity { Name = "redirect1", URL = "http://127.0.0.1/Done.aspx?id=7" });
            Assert.Equal("http://127.0.0.1/Done.aspx?id=7", HttpContext.Current.Response.RedirectLocation);
            Assert.Equal(302, HttpContext.Current.Response.StatusCode);
            // Clearing the context keeps this request from reaching later tests on the same
            // thread.
            HttpContext.Current = null;
        }

        /// <summary>Makes HttpContext.Current a request of page, its handler a Page with a form, as the web host would.</summary>
        static Page PageRequest(string page)
        {
            // These AppDomain entries set the application path and virtual root to the current
            // directory and '/'. SimpleWorkerRequest reads them when it is built outside a web
            // host.
            string root = Directory.GetCurrentDirectory();
            AppDomain.CurrentDomain.SetData(".appPath", root);
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            AppDomain.CurrentDomain.SetData(".hostingVirtualPath", "/");
            AppDomain.CurrentDomain.SetData(".hostingInstallDir", root);
            HttpContext.Current = new HttpContext(new SimpleWorkerRequest(page, "", new StringWriter()));
            Page handler = new Page();
            // The form is added because startup scripts are rendered within a form.
            handler.Controls.Add(new System.Web.UI.HtmlControls.HtmlForm());
            HttpContext.Current.Handler = handler;
            return handler;
        }

        [Fact]
        public void TheMailQueueSendsEachNotificationAndAsksThePageForItsButtons()
        {
            Uri dummy = new Uri(MiberaMailMsg.DummyPageVPath);
            // The listener takes the authority of DummyPageVPath. The GetuUserAction query is
            // answered "True,True,Yes#No", any other Process2.aspx request gets an empty page, and
            // anything else gets a 404.
            using (Loopback process = new Loopback(dummy.GetLeftPart(UriPartial.Authority) + "/", (request, body) =>
                request.QueryString["action"] == "GetuUserAction" ? "True,True,Yes#No" : request.Url.AbsolutePath.EndsWith("Process2.aspx") ? "" : null))
            {
                // Files for the button and logo image names are written so that they exist when
                // the mail is built.
                Directory.CreateDirectory("var/images");
                foreach (string image in new[] { "approve", "reject", "assign", "logo" })
                    File.WriteAllBytes("var/images/" + image + ".png", new byte[] { 137, 80, 78, 71 });
                string wf = Guid.NewGuid().ToString(), marker = Guid.NewGuid().ToString("N");
                NotificationQueue queue = new NotificationQueue();
                // Ann's notification has an existing image, Bob's an image path with no file, and
                // Cat's no image path, all under document -41.
                queue.Enqueue("workflow@mibera.local", "ann@mibera.local", "With buttons " + marker, "<p>Dear Ann</p>{0}", "var/images/logo.png", wf, "employeeActivity1", -41, "ANN", NotificationBodyTemplate.ActionOrNotifiedTemplate);
                queue.Enqueue("workflow@mibera.local", "bob@mibera.local", "Plain " + marker, "<p>Dear Bob</p>{0}", "var/images/missing.png", wf, "employeeActivity2", -41, "BOB", NotificationBodyTemplate.ActionOrNotifiedTemplate);
                queue.Enqueue("workflow@mibera.local", "cat@mibera.local", "No image " + marker, "<p>Dear Cat</p>{0}", "", wf, "employeeActivity3", -41, "CAT", NotificationBodyTemplate.ActionOrNotifiedTemplate);
                queue.AcceptChanges();
                // Each notification is sent directly and then dequeued. A single AcceptChanges
                // after the loop records all three as sent.
                foreach (Notification notification in queue)
                {
                    NotificationQueue.Send(notification);
                    queue.Dequeue(notification.ID);
                }
                queue.AcceptChanges();
                Assert.Equal(3, Sample.Count("SELECT count(*) FROM notifications WHERE workflow_id = @p0 AND is_send = 1", wf));
                Assert.Contains("<p>Dear Cat</p>", Delivered("No image " + marker));

                string buttons = Delivered("With buttons " + marker);
                Assert.Contains("To: ann@mibera.local", buttons);
                // The button table is put where {0} stood in Ann's body. The approve link is
                // DummyPageVPath with action, WFID and ACTIVITY, with DOCID appended, and it shows
                // an inline image referenced as cid:2.
                Assert.Contains("<p>Dear Ann</p><table", buttons);
                string link = string.Format(MiberaMailMsg.DummyPageVPath, "action=approve&WFID=" + wf + "&ACTIVITY=employeeActivity1") + "&DOCID=-41";
                Assert.Contains("<a href='" + link + "'><img src='cid:2'", buttons);
                // The button labels come from the "Yes#No" part of the page's answer, and assign
                // has a link of its own.
                Assert.Contains(">Yes</span>", buttons);
                Assert.Contains(">No</span>", buttons);
                Assert.Contains("action=assign&WFID=" + wf + "&DOCID=-41", buttons);
                // The image file passed with Ann's notification no longer exists after the send.
                Assert.False(File.Exists("var/images/logo.png"));
                // Without its image file a notification goes plain, and the page is not asked.
                string plain = Delivered("Plain " + marker);
                Assert.Contains("<p>Dear Bob</p>", plain);
                Assert.DoesNotContain("<table", plain);
                // Only Ann's notification asked the page for its actions; Bob's and Cat's sent no
                // request.
                Assert.Equal(new[] { "/Process2.aspx?action=GetuUserAction&WorkflowID=" + wf + "&ActivityName=employeeActivity1&UserName=ANN" }, process.Requests);

                // Process2.aspx is answered with an empty page, so these three calls succeed.
                string page = MiberaMailMsg.DummyPageVPath.Replace("Process.aspx", "Process2.aspx");
                process.Requests.Clear();
                NotificationQueue.autoApproval(page, wf, "employeeActivity1", "ANN", "-41");
                NotificationQueue.DelayApprove(page, wf, "employeeActivity1", "ANN", "-41");
                NotificationQueue.PersistanceresolveApproval(page, wf, "employeeActivity1", "ANN", "-41", "Reject");
                string query = "&WorkflowID=" + wf + "&ActivityName=employeeActivity1&UserName=ANN&DocumentID=-41";
                // Each call sends a GET to the page with its own action name and the same query;
                // PersistanceresolveApproval sends the action it is given, here Reject.
                Assert.Equal(new[] { "autoApproval", "DelayApprove", "Reject" }.Select(a => "/Process2.aspx?action=" + a + query), process.Requests);
                // A page that fails: auto-approval is silent, a delayed approval throws the workflow ID.
                NotificationQueue.autoApproval(dummy.GetLeftPart(UriPartial.Authority) + "/Gone.aspx?{0}", wf, "a", "ANN", "-41");
                Assert.Equal(wf, Assert.ThrowsAny<Exception>(() => NotificationQueue.DelayApprove(dummy.GetLeftPart(UriPartial.Authority) + "/Gone.aspx?{0}", wf, "a", "ANN", "-41")).Message);
            }
        }
    }
}
