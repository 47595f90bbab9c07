using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Workflow.Runtime;
using Component.DAl;
using MIBERA.Workflow.Activities;
using MIBERA.Workflow.Configuration;
using MIBERA.Workflow.DocumentBase;
using MIBERA.Workflow.WorkflowDocument;
using Xunit;
using Mail = MIBERA.Workflow.Activities.Workflow.Activities.Notification;

namespace MIBERA.Tests
{
    /// <summary>The routing activities run in a MyWorkflow on the stand-in runtime.</summary>
    [Collection("Settings")]
    public class ActivityRunTests
    {
        /// <summary>
        /// The two values match the body_template column that
        /// ActivityMailsAreQueuedFromTheTemplates reads back: 1 for ActionOrNotifiedTemplate (the
        /// assignee's mail) and 0 for InitiatorTemplate (the initiator's copy).
        /// </summary>
        const string Action = ":1", Copy = ":0";   // body templates of the queued mails

        /// <summary>
        /// Stands in for the web site's Process2.aspx on the host and port of DummyPageVPath: answers
        /// every request with the given text and keeps the path and query it was asked.
        /// </summary>
        static Loopback ProcessPage(string answer)
        {
            // GetLeftPart(UriPartial.Authority) keeps only scheme, host and port, so the loopback
            // listens at the root of that server and catches a request for any page there,
            // Process2.aspx included.
            return new Loopback(new Uri(MiberaMailMsg.DummyPageVPath).GetLeftPart(UriPartial.Authority) + "/", (request, body) => answer);
        }

        /// <summary>
        /// Used with INSERT ... RETURNING id, so the scalar is the new row's key.
        /// </summary>
        static int Id(string sql, params object[] args) { return Convert.ToInt32(Db.Scalar(sql, args)); }

        static OracleDocumentWorkflowItem Item(Document document)
        {
            return new OracleDocumentWorkflowItem(OracleDocumentDataAccess.GetDocumentByID(document.ID));
        }

        /// <summary>
        /// Sorting with the ordinal comparer makes the string independent of the order rows come
        /// back or mails are queued, so expected values can be written in any order.
        /// </summary>
        static string Set(params string[] items) { return string.Join(" ", items.OrderBy(s => s, StringComparer.Ordinal)); }

        /// <summary>The mails queued for a document as "user:template", sorted.</summary>
        static string Mails(int documentId)
        {
            // substr(username, 8) drops the first seven characters, which is the "Domain\" prefix
            // the usernames carry (see the username column checked in
            // ActivityMailsAreQueuedFromTheTemplates); "Domain\clerk" becomes "clerk".
            return Set(Db.Table("SELECT substr(username, 8) || ':' || body_template FROM notifications WHERE document_id = @p0", documentId)
                .AsEnumerable().Select(r => (string)r[0]).ToArray());
        }

        /// <summary>The delay queue rows of a workflow as "user:minutes".</summary>
        static string Delays(RunningWorkflow run)
        {
            // Unlike Mails, this keeps the insertion order (ORDER BY id) rather than sorting, so a
            // test with several delay rows also checks their order.
            return string.Join(" ", Db.Table("SELECT username || ':' || delay_duration_minutes FROM wfl_delay_queue WHERE wfl_instance_id = @p0 ORDER BY id", run.Id)
                .AsEnumerable().Select(r => (string)r[0]));
        }

        /// <summary>The error path: a wfl_process_errors row from the activity and the workflow in the XML log.</summary>
        static void AssertErrorLogged(RunningWorkflow run, string source)
        {
            // Both halves must hold: a database error row tagged with the activity's name as its
            // source, and the workflow's id somewhere in the XML error log file.
            Assert.True(Sample.Count("SELECT count(*) FROM wfl_process_errors WHERE document_workflow_id = @p0 AND source = @p1", run.Id, source) > 0);
            Assert.Contains(run.Id, File.ReadAllText(@"var/Activites Log/ErrorLog.xml"));
        }

        [Fact]
        public void AutoAssignActivityAssignsTheEmployeeOrAReplacementAndQueuesTheDelayOrTheAutoApproval()
        {
            // Days 1, Hours 2 and Minutes 30 add up to 1440 + 120 + 30 = 1590 minutes, the value
            // expected in the delay queue below.
            string initiator = Sample.Employee("Init"), clerk = Sample.Employee("Clerk");
            Document document = Sample.Document(initiator);
            RunningWorkflow run = new RunningWorkflow(document, initiator,
                new AutoAssignActivity { Name = "autoAssign1", EmployeeUserName = clerk, Days = 1, Hours = 2, Minutes = 30 });
            Assert.True(run.Completed);
            Assert.Equal("autoAssign1:" + clerk + ":InWorkflow", Sample.Tasks(run));
            // The assignee's transaction carries the Notified status as its integer value, which
            // is how the transactions table stores it.
            Assert.Equal(clerk + ":" + (int)DocumentStatus.Notified, Sample.Transactions(run));
            Assert.Equal(Set(clerk + Action, initiator + Copy), Mails(document.ID));
            Assert.Equal(clerk + ":1590", Delays(run));

            // An absent employee's replacement; no delay set takes the designer's default.
            string away = Sample.Employee("Away"), cover = Sample.Employee("Cover");
            // Marks away as absent with cover as the replacement, so the task, the action mail and
            // the delay row all go to cover instead.
            Sample.Absent(away, cover);
            document = Sample.Document(initiator);
            run = new RunningWorkflow(document, initiator, new AutoAssignActivity { Name = "autoAssign1", EmployeeUserName = away });
            Assert.Equal("autoAssign1:" + cover + ":InWorkflow", Sample.Tasks(run));
            Assert.Equal(Set(cover + Action, initiator + Copy), Mails(document.ID));
            Assert.Equal(cover + ":" + DesignerConfig.DefaultDelayTimeMin, Delays(run));

            // With HR integration a resigned employee's replacement.
            string quit = Sample.Employee("Quit"), heir = Sample.Employee("Heir");
            // The status value and the replacement row together make quit's case one the activity
            // resolves only when HRIntegrated is on, which the next lines switch on for a single
            // run.
            Db.Exec("UPDATE employees SET status = 3 WHERE username = @p0", quit);
            Db.Exec("INSERT INTO resigned_replacements (username, replacement_username) VALUES (@p0, @p1)", quit, heir);
            // The setting is edited through a SettingsCopy the using block disposes right after
            // this one run, so the following cases see the setting as it was before.
            using (new SettingsCopy(d => d.SelectSingleNode("//MiberaWebsite/HRIntegrated").InnerText = "true"))
                run = new RunningWorkflow(Sample.Document(initiator), initiator, new AutoAssignActivity { Name = "autoAssign1", EmployeeUserName = quit });
            Assert.Equal("autoAssign1:" + heir + ":InWorkflow", Sample.Tasks(run));

            // With auto-approval on, an absent employee without a present replacement is approved
            // through Process2.aspx instead of waiting.
            string gone = Sample.Employee("Gone");
            Sample.Absent(gone, null);
            document = Sample.Document(initiator);
            // Turned on only for this case; the finally turns it back off even when an assertion
            // fails, because other tests in the collection expect auto-approval off.
            Configuration.Change("MiberaWebsite", "ActivateAutoApprove", "true");
            try
            {
                // The page answers with empty text; the test only needs the request the activity
                // makes.
                using (Loopback page = ProcessPage(""))
                {
                    run = new RunningWorkflow(document, initiator, new AutoAssignActivity { Name = "autoAssign1", EmployeeUserName = gone });
                    // Exactly one request is expected, carrying the workflow, the activity name,
                    // the absent user and the document, e.g. WorkflowID set to run.Id and
                    // ActivityName=autoAssign1.
                    Assert.Equal(new[] { "/Process2.aspx?action=autoApproval&WorkflowID=" + run.Id + "&ActivityName=autoAssign1&UserName=" + gone + "&DocumentID=" + document.ID }, page.Requests);
                }
            }
            finally { Configuration.Change("MiberaWebsite", "ActivateAutoApprove", "false"); }
            // The absent user is recorded with the Absent status rather than Notified, and no
            // delay row is queued because the approval was requested at once.
            Assert.Equal(gone + ":" + (int)DocumentStatus.Absent, Sample.Transactions(run));
            Assert.Equal("", Delays(run));

            // An empty employee name cannot be assigned: the workflow ends with a Failure and the
            // error is logged under the activity's name.
            run = new RunningWorkflow(Sample.Document(initiator), initiator, new AutoAssignActivity { Name = "autoAssign1", EmployeeUserName = "" });
            Assert.NotNull(run.Failure);
            AssertErrorLogged(run, "autoAssign1");
        }

        [Fact]
        public void ManagerActivityFindsTheManagerByPositionThenDirectThenFromTheManagerTable()
        {
            // Position values are written as "id-description", so the position string built below
            // starts with the new row's id.
            int director = Id("INSERT INTO positions (description) VALUES ('A6 Director') RETURNING id");
            // The expected results below show the chain: clerk reports to lead, lead to boss, and
            // boss holds the director position.
            string boss = Sample.Employee("Boss", null, director), lead = Sample.Employee("Lead", boss), clerk = Sample.Employee("Clerk", lead);
            string initiator = Sample.Employee("Init");
            ManagerActivity byPosition = new ManagerActivity { Name = "managerActivity1", EmployeeUserName = clerk, Position = director + "-A6 Director" };
            // "0-Nobody" names a position no one holds, so the activity falls back to the clerk's
            // direct manager, lead.
            ManagerActivity nobodyHolds = new ManagerActivity { Name = "managerActivity2", EmployeeUserName = clerk, Position = "0-Nobody" };
            RunningWorkflow run = new RunningWorkflow(Sample.Document(initiator), initiator, byPosition, nobodyHolds);
            Assert.True(run.Completed);
            Assert.Equal(boss, byPosition.ManagerUserName);
            // The manager's email is his lower-cased username at the mibera.local domain.
            Assert.Equal(boss.ToLower() + "@mibera.local", byPosition.ManagerEmail);
            Assert.Equal(lead, nobodyHolds.ManagerUserName);
            Assert.Equal("managerActivity1:" + boss + ":InWorkflow managerActivity2:" + lead + ":InWorkflow", Sample.Tasks(run));
            // Two transactions in run order, one per manager activity, both with the Notified
            // status.
            Assert.Equal(boss + ":" + (int)DocumentStatus.Notified + " " + lead + ":" + (int)DocumentStatus.Notified, Sample.Transactions(run));

            string loner = Sample.Employee("Loner"), chief = Sample.Employee("Chief");
            // loner has no manager in the employee hierarchy, so the only source left is the
            // employee_managers table.
            Db.Exec("INSERT INTO employee_managers (username, manager_username) VALUES (@p0, @p1)", loner, chief);
            run = new RunningWorkflow(Sample.Document(initiator), initiator, new ManagerActivity { Name = "managerActivity1", EmployeeUserName = loner });
            Assert.Equal("managerActivity1:" + chief + ":InWorkflow", Sample.Tasks(run));
            // One with no employee record at all, his manager in the manager table.
            Db.Exec("INSERT INTO employee_managers (username, manager_username) VALUES (@p0, @p1)", "X" + loner, chief);
            // The same lookup works for a username that has no employees row at all.
            run = new RunningWorkflow(Sample.Document(initiator), initiator, new ManagerActivity { Name = "managerActivity1", EmployeeUserName = "X" + loner });
            Assert.Equal("managerActivity1:" + chief + ":InWorkflow", Sample.Tasks(run));

            // An employee nobody manages.
            run = new RunningWorkflow(Sample.Document(initiator), initiator, new ManagerActivity { Name = "managerActivity1", EmployeeUserName = initiator });
            Assert.NotNull(run.Failure);
            AssertErrorLogged(run, "managerActivity1");
        }

        [Fact]
        public void PositionActivityAssignsEveryHolderOfThePosition()
        {
            int auditor = Id("INSERT INTO positions (description) VALUES ('A6 Auditor') RETURNING id");
            string first = Sample.Employee("PosA", null, auditor), second = Sample.Employee("PosB", null, auditor);
            string cover = Sample.Employee("Cover"), initiator = Sample.Employee("Init");
            // The second holder is absent, so his task and action mail go to cover, while first
            // keeps his own.
            Sample.Absent(second, cover);
            Document document = Sample.Document(initiator);
            RunningWorkflow run = new RunningWorkflow(document, initiator, new PositionActivity { Name = "positionActivity1", Position = auditor + "-A6 Auditor", Minutes = 45 });
            Assert.True(run.Completed);
            Assert.Equal("positionActivity1:" + first + ":InWorkflow positionActivity1:" + cover + ":InWorkflow", Sample.Tasks(run));
            Assert.Equal(first + ":" + (int)DocumentStatus.Notified + " " + cover + ":" + (int)DocumentStatus.Notified, Sample.Transactions(run));
            Assert.Equal(Set(first + Action, cover + Action, initiator + Copy), Mails(document.ID));     // one copy to the initiator
            // The delay row is keyed by the position string rather than a user, with the 45
            // minutes set on the activity.
            Assert.Equal(auditor + "-A6 Auditor:45", Delays(run));

            // A position nobody holds.
            run = new RunningWorkflow(Sample.Document(initiator), initiator, new PositionActivity { Name = "positionActivity1", Position = "0-Nobody" });
            Assert.NotNull(run.Failure);
            AssertErrorLogged(run, "positionActivity1");
        }

        [Fact]
        public void GroupActivityGivesEveryMemberAGroupTask()
        {
            int group = Id("INSERT INTO employee_groups (name) VALUES ('A6 Reviewers') RETURNING id");
            string ann = Sample.Employee("Ann"), initiator = Sample.Employee("Init");
            // ZGHOST has no employee record: a task row but no mail.
            Db.Exec("INSERT INTO group_users (group_id, username) VALUES (@p0, @p1), (@p0, 'ZGHOST')", group, ann);
            Document document = Sample.Document(initiator);
            RunningWorkflow run = new RunningWorkflow(document, initiator, new GroupActivity { Name = "group1", GroupName = "A6 Reviewers", GroupID = group, Days = 1 });
            Assert.True(run.Completed);
            Assert.Equal("group1:" + ann + ":InWorkflow group1:ZGHOST:InWorkflow", Sample.Tasks(run));
            // Both task rows carry the group's id, which marks them as group tasks.
            Assert.Equal(2, Sample.Count("SELECT count(*) FROM wfl_document_tasks WHERE document_workflow_id = @p0 AND group_id = @p1", run.Id, group));
            // The group yields a single transaction named after the group with " Group" appended,
            // not one per member.
            Assert.Equal("A6 Reviewers Group:" + (int)DocumentStatus.Notified, Sample.Transactions(run));
            Assert.Equal(Set(ann + Action, initiator + Copy), Mails(document.ID));
            // Days 1 gives 1440 minutes, and the delay row is keyed by the group's name.
            Assert.Equal("A6 Reviewers:1440", Delays(run));
        }

        [Fact]
        public void GroupActivityMailsTheReplacementOfAnAbsentMember()
        {
            int group = Id("INSERT INTO employee_groups (name) VALUES ('A6 Deputies') RETURNING id");
            string bob = Sample.Employee("Bob"), cover = Sample.Employee("Cover"), initiator = Sample.Employee("Init");
            Sample.Absent(bob, cover);
            Db.Exec("INSERT INTO group_users (group_id, username) VALUES (@p0, @p1)", group, bob);
            Document document = Sample.Document(initiator);
            RunningWorkflow run = new RunningWorkflow(document, initiator, new GroupActivity { Name = "group1", GroupName = "A6 Deputies", GroupID = group });
            // The absent member's task goes to his replacement.
            Assert.Equal("group1:" + cover + ":InWorkflow", Sample.Tasks(run));
            Assert.Equal(Set(cover + Action, initiator + Copy), Mails(document.ID));
            // Exactly one mail goes to the replacement's address, so he is not mailed twice for
            // the one member he stands in for.
            Assert.Equal(1, Sample.Count("SELECT count(*) FROM notifications WHERE document_id = @p0 AND email_to = @p1", document.ID, cover.ToLower() + "@mibera.local"));
        }

        [Fact]
        public void DepartmentActivityClosesAtOnceAndTheWorkflowKeepsItsCategory()
        {
            string initiator = Sample.Employee("Init");
            // A department activity creates no task, and the workflow still completes.
            RunningWorkflow run = new RunningWorkflow(Sample.Document(initiator), initiator, new DepartmentActivity { Name = "departmentActivity1", DepartmentName = "1-Finance" });
            Assert.True(run.Completed);
            Assert.Equal("", Sample.Tasks(run));

            // The Category parameter passed to CreateWorkflow is set on the MyWorkflow definition,
            // which the next line reads back.
            WorkflowInstance instance = new WorkflowRuntime().CreateWorkflow(typeof(MyWorkflow), new Dictionary<string, object> { { "Category", Category.Purchase } });
            Assert.Equal(Category.Purchase, ((MyWorkflow)instance.GetWorkflowDefinition()).Category);
        }

        [Fact]
        public void AssignAndRejectActivitiesActOnTheEventsRaisedThroughDocumentService()
        {
            string initiator = Sample.Employee("Init"), clerk = Sample.Employee("Clerk"), ann = Sample.Employee("Ann"), bob = Sample.Employee("Bob");
            Document document = Sample.Document(initiator);
            RunningWorkflow run = new RunningWorkflow(document, initiator,
                new AutoAssignActivity { Name = "autoAssign1", EmployeeUserName = clerk },
                new AssignDocumentActivity { Name = "assignDocumentActivity1" },
                new AssignDocumentActivity { Name = "assignDocumentActivity2" },
                new RejectDocumentActivity { Name = "rejectDocumentActivity1" });

            // One task row and one Assign transaction per assignee; comments and attachments with the first.
            run.Service.RaiseAssignDocumentWorkflow(Item(document), ann + "$" + bob, "Please check", "quote.pdf");
            Assert.Equal(Status.Assigned, OracleDocumentDataAccess.GetDocumentByID(document.ID).Status);
            // Assigned usernames are stored lower-cased in tasks and transactions, so the expected
            // strings use the lower-cased forms.
            string a = ann.ToLower(), b = bob.ToLower();
            Assert.Equal("autoAssign1:" + clerk + ":InWorkflow assignDocumentActivity1:" + a + ":Assigned assignDocumentActivity1:" + b + ":Assigned", Sample.Tasks(run));
            // coalesce turns a missing comment or attachment into an empty string, so the second
            // assignee's row reads "bob::".
            Assert.Equal(new[] { a + ":Please check:quote.pdf", b + "::" }, Db.Table("SELECT user_name || ':' || coalesce(comments, '') || ':' || coalesce(attachments, '') FROM wfl_transactions WHERE wfl_instance_id = @p0 AND status = @p1 ORDER BY id",
                run.Id, (int)DocumentStatus.Assign).AsEnumerable().Select(r => (string)r[0]));

            // An assignee without an employee record gets no mail; the one after him is still assigned.
            run.Service.RaiseAssignDocumentWorkflow(Item(document), "NOBODY$" + ann);
            Assert.EndsWith("assignDocumentActivity2:nobody:Assigned assignDocumentActivity2:" + a + ":Assigned", Sample.Tasks(run));

            // The reject event ends the workflow and sets the document's status to Rejected.
            run.Service.RaiseRejectDocumentWorkflow(Item(document), bob);
            Assert.True(run.Completed);
            Assert.Equal(Status.Rejected, OracleDocumentDataAccess.GetDocumentByID(document.ID).Status);
            Assert.EndsWith("rejectDocumentActivity1:" + b + ":Rejected", Sample.Tasks(run));
        }

        [Fact]
        public void ActivityMailsAreQueuedFromTheTemplates()
        {
            string initiator = Sample.Employee("Init"), clerk = Sample.Employee("Clerk");
            Document document = Sample.Document(initiator);
            RunningWorkflow run = new RunningWorkflow(document, initiator, new AutoAssignActivity { Name = "autoAssign1", EmployeeUserName = clerk });
            Document stored = OracleDocumentDataAccess.GetDocumentByID(document.ID);
            // url is the target page address with its "{0}" placeholder removed, so it matches the
            // start of the link as it appears in the bodies.
            string url = MiberaMailMsg.TargetPageURL.Replace("{0}", ""), link = "<a href=\"" + url;
            // This address differs from the employees' mibera.local mailboxes, so the query below
            // picks out only the mails sent directly in this test.
            string to = clerk.ToLower() + "@a6.local";

            // The process stages come from Process2.aspx.
            Configuration.Change("MiberaMailMsg", "ShowProcessStages", "true");
            try
            {
                using (Loopback page = ProcessPage("<b>Stages</b>"))
                {
                    Mail.Send(to, "Ann", stored, clerk, NotificationBodyTemplate.InitiatorTemplate);
                    // Only one request is made, starting with the GetProcessStages action, the
                    // workflow id and the Domain-prefixed username.
                    Assert.StartsWith("/Process2.aspx?action=GetProcessStages&WorkflowID=" + run.Id + "&UserName=Domain", Assert.Single(page.Requests));
                }
            }
            finally { Configuration.Change("MiberaMailMsg", "ShowProcessStages", "false"); }
            // The extra true argument shows up as is_waiting = 1 on this mail's row.
            Mail.Send(to, "Ann", stored, clerk, NotificationBodyTemplate.ActionOrNotifiedTemplate, true);
            // The error text goes into the subject, which the test checks as "Error in <title>:
            // timed out".
            Mail.Send(to, "Ann", stored, clerk, NotificationBodyTemplate.ErrorINProcessTemplate, "timed out");
            // An empty address queues no mail; instead an error naming the clerk is written to the
            // XML log.
            Mail.Send("", "Ann", stored, clerk, NotificationBodyTemplate.ActionOrNotifiedTemplate);
            Assert.Contains(clerk + " does not have email", File.ReadAllText(@"var/Activites Log/ErrorLog.xml"));

            // Ordered by body_template, the three rows come back as the initiator mail (0), the
            // action mail (1) and the error mail (3).
            DataRow[] rows = Db.Table("SELECT * FROM notifications WHERE email_to = @p0 ORDER BY body_template", to).Select();
            Assert.Equal(3, rows.Length);
            string title = stored.Title + " (Request No. " + stored.ID + ")";
            // The subject is the document title followed by its request number, and the username
            // column carries the "Domain\" prefix that Mails strips.
            Assert.Equal(new object[] { "workflow@mibera.local", title, "TestForm#" + clerk, run.Id, "autoAssign1", @"Domain\" + clerk, 0, 0 },
                new[] { "email_from", "subject", "image_path", "workflow_id", "activity_name", "username", "body_template", "is_waiting" }.Select(c => rows[0][c]));
            Assert.StartsWith("<p>Dear Ann,</p><p>Your request has moved on: " + link, (string)rows[0]["body"]);
            // The "{0}" placeholder is still in the body after the link, and the stages answer
            // from the page comes after it.
            Assert.Contains("</a>.</p><p>{0}</p><p><b>Stages</b></p>", (string)rows[0]["body"]);
            Assert.Equal(new object[] { title, 1, 1 }, new[] { "subject", "body_template", "is_waiting" }.Select(c => rows[1][c]));
            // The action mail's body is "^"-separated text beginning with the recipient's name,
            // not HTML like the other two templates.
            Assert.StartsWith("Ann^" + url, (string)rows[1]["body"]);
            Assert.Equal(new object[] { "Error in " + title + ": timed out", 3, 0 }, new[] { "subject", "body_template", "is_waiting" }.Select(c => rows[2][c]));
            Assert.StartsWith("<p>Dear Ann,</p><p>An error stopped this request: " + link, (string)rows[2]["body"]);

            // The initiator's copy: not to one in the not-authorized group, not with InitiatorOnCC
            // off, and no mail at all with EnableSendMsg off.
            string outsider = Sample.Employee("Outsider");
            // The group list ends with NotAuthorizedGroup, which puts outsider in the
            // not-authorized group, so no initiator copy is queued for his document.
            Db.Exec("UPDATE employees SET csr_grp_id = '1,' || @p1 WHERE username = @p0", outsider, MiberaMailMsg.NotAuthorizedGroup);
            document = Sample.Document(outsider);
            new RunningWorkflow(document, outsider, new AutoAssignActivity { Name = "autoAssign1", EmployeeUserName = clerk });
            Assert.Equal(clerk + Action, Mails(document.ID));
            document = Sample.Document(initiator);
            // With InitiatorOnCC off only the assignee's mail is queued; the finally turns it back
            // on for later tests.
            Configuration.Change("MiberaMailMsg", "InitiatorOnCC", "false");
            try { new RunningWorkflow(document, initiator, new AutoAssignActivity { Name = "autoAssign1", EmployeeUserName = clerk }); }
            finally { Configuration.Change("MiberaMailMsg", "InitiatorOnCC", "true"); }
            Assert.Equal(clerk + Action, Mails(document.ID));
            document = Sample.Document(initiator);
            // With EnableSendMsg off the workflow still completes, but no mail at all is queued
            // for the document.
            using (new SettingsCopy(d => d.SelectSingleNode("//MiberaMailMsg/EnableSendMsg").InnerText = "false"))
                run = new RunningWorkflow(document, initiator, new AutoAssignActivity { Name = "autoAssign1", EmployeeUserName = clerk });
            Assert.True(run.Completed);
            Assert.Equal("", Mails(document.ID));
        }
    }
}
