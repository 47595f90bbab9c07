/*
 * Runs workflows end to end against the database and checks what their steps leave behind:
 * document status, task and transaction rows, notification and delay-queue rows, and error logs.
 * Each test makes its own documents and employees through Sample, whose user names end in a fresh
 * id, so its rows are told apart from other tests' rows. RunningWorkflow swaps in the given steps
 * and records completion or the terminating exception. A step that waits, such as approval, is
 * resumed by raising an event on the run's DocumentService.
 */
using System.IO;
using Component.DAl;
using MIBERA.Workflow.Activities;
using MIBERA.Workflow.DocumentBase;
using MIBERA.Workflow.WorkflowDocument;
using Xunit;

namespace MIBERA.Tests
{
    public class WorkflowRunTests
    {
        [Fact]
        public void InitiatorActivityNotifiesTheInitiatorOrTheReplacement()
        {
            string initiator = Sample.Employee("Init");
            Document document = Sample.Document(initiator);
            RunningWorkflow run = new RunningWorkflow(document, initiator, new InitiatorActivity { Name = "initiatorActivity1" });
            Assert.Null(run.Failure);
            Assert.True(run.Completed);
            Assert.Equal(Status.Notified, OracleDocumentDataAccess.GetDocumentByID(document.ID).Status);
            // Task rows read back as activity name, assigned user and status name, while
            // transaction rows store the numeric DocumentStatus value, hence the int cast below.
            Assert.Equal("initiatorActivity1:" + initiator + ":Notified", Sample.Tasks(run));
            Assert.Equal(initiator + ":" + (int)DocumentStatus.Notified, Sample.Transactions(run));
            // The initiator's address is the lower-cased user name at the test mail domain, as
            // Sample.Employee stored it.
            Assert.Equal(2, Sample.Count("SELECT count(*) FROM notifications WHERE email_to = @p0 AND document_id = @p1", initiator.ToLower() + "@mibera.local", document.ID));

            string away = Sample.Employee("Away"), cover = Sample.Employee("Cover");
            // The absence runs from a day before now to a day after, so it is in force when the
            // step runs.
            Sample.Absent(away, cover);
            run = new RunningWorkflow(Sample.Document(away), away, new InitiatorActivity { Name = "initiatorActivity1" });
            Assert.Equal("initiatorActivity1:" + cover + ":Notified", Sample.Tasks(run));

            // An initiator with no employee record faults the step: both error logs get it.
            run = new RunningWorkflow(Sample.Document("NOBODY"), "NOBODY", new InitiatorActivity { Name = "initiatorActivity1" });
            Assert.NotNull(run.Failure);
            // The error row is keyed by the instance id, and its source column holds the
            // activity's Name.
            Assert.Equal(1, Sample.Count("SELECT count(*) FROM wfl_process_errors WHERE document_workflow_id = @p0 AND source = 'initiatorActivity1'", run.Id));
            Assert.Contains(run.Id, File.ReadAllText(@"var/Activites Log/ErrorLog.xml"));
        }

        [Fact]
        public void RoutingStepMailsCarryTheirWorkflowsInstanceId()
        {
            string initiator = Sample.Employee("Init"), clerk = Sample.Employee("Clerk");
            Document document = Sample.Document(initiator);
            RunningWorkflow run = new RunningWorkflow(document, initiator, new EmployeeActivity { Name = "employeeActivity1", UserName = clerk });
            // The mails' workflow_id matches the instance id that RunningWorkflow stores on the
            // document before starting.
            Assert.Equal(2, Sample.Count("SELECT count(*) FROM notifications WHERE document_id = @p0 AND workflow_id = @p1", document.ID, run.Id));
        }

        [Fact]
        public void EmployeeActivityAssignsTheEmployeeOrThePresentReplacement()
        {
            string initiator = Sample.Employee("Init"), clerk = Sample.Employee("Clerk");
            RunningWorkflow run = new RunningWorkflow(Sample.Document(initiator), initiator,
                new EmployeeActivity { Name = "employeeActivity1", UserName = clerk, Hours = 2 });
            Assert.True(run.Completed);
            Assert.Equal("employeeActivity1:" + clerk + ":InWorkflow", Sample.Tasks(run));
            Assert.Equal(clerk + ":" + (int)DocumentStatus.Notified, Sample.Transactions(run));
            // Hours of 2 is queued as a 120-minute delay for the clerk; Count here just returns
            // that single scalar.
            Assert.Equal(120, Sample.Count("SELECT delay_duration_minutes FROM wfl_delay_queue WHERE wfl_instance_id = @p0 AND username = @p1", run.Id, clerk));

            string away = Sample.Employee("Away"), cover = Sample.Employee("Cover"), alsoAway = Sample.Employee("Away");
            Sample.Absent(away, cover);
            // A chain: away is replaced by cover, and alsoAway would be replaced by away, who is
            // absent too. So the first step goes to cover, while the second stays with alsoAway
            // rather than passing to an absent replacement. Both Away employees get distinct ids,
            // so their user names differ.
            Sample.Absent(alsoAway, away);
            run = new RunningWorkflow(Sample.Document(initiator), initiator,
                new EmployeeActivity { Name = "employeeActivity1", UserName = away },
                new EmployeeActivity { Name = "employeeActivity2", UserName = alsoAway });
            Assert.Equal("employeeActivity1:" + cover + ":InWorkflow employeeActivity2:" + alsoAway + ":InWorkflow", Sample.Tasks(run));

            run = new RunningWorkflow(Sample.Document(initiator), initiator, new EmployeeActivity { Name = "employeeActivity1", UserName = "NOBODY" });
            Assert.NotNull(run.Failure);
        }

        [Fact]
        public void ApproveDocumentActivityWaitsForTheApprovalRaisedThroughDocumentService()
        {
            string initiator = Sample.Employee("Init"), approver = Sample.Employee("Boss");
            Document document = Sample.Document(initiator);
            RunningWorkflow run = new RunningWorkflow(document, initiator,
                new InitiatorActivity { Name = "initiatorActivity1" }, new ApproveDocumentActivity { Name = "approveDocumentActivity1" });
            // The approval step waits for an event, so the workflow has not completed yet.
            Assert.False(run.Completed);

            // The item is made from the reloaded document row, which carries this instance's id,
            // as checked further down.
            run.Service.RaiseApproveDocumentWorkflow(new OracleDocumentWorkflowItem(OracleDocumentDataAccess.GetDocumentByID(document.ID)), approver);
            Assert.True(run.Completed);
            Assert.Equal(Status.Approved, OracleDocumentDataAccess.GetDocumentByID(document.ID).Status);
            // EndsWith because the initiator step's row comes first; the approval row stores the
            // approver's user name lower-cased.
            Assert.EndsWith("approveDocumentActivity1:" + approver.ToLower() + ":Approved", Sample.Tasks(run));

            // In a workflow class of another name the steps take the root workflow's document.
            document = Sample.Document(initiator);
            run = new RunningWorkflow(typeof(RenamedWorkflow), document, initiator,
                new InitiatorActivity { Name = "initiatorActivity1" }, new ApproveDocumentActivity { Name = "approveDocumentActivity1" });
            run.Service.RaiseApproveDocumentWorkflow(new OracleDocumentWorkflowItem(OracleDocumentDataAccess.GetDocumentByID(document.ID)), approver);
            Assert.True(run.Completed);
            Assert.Equal(Status.Approved, OracleDocumentDataAccess.GetDocumentByID(document.ID).Status);

            // A document deleted while it waits: the approval cannot be saved, and the workflow ends with the error.
            document = Sample.Document(initiator);
            run = new RunningWorkflow(document, initiator,
                new InitiatorActivity { Name = "initiatorActivity1" }, new ApproveDocumentActivity { Name = "approveDocumentActivity1" });
            OracleDocumentWorkflowItem item = new OracleDocumentWorkflowItem(OracleDocumentDataAccess.GetDocumentByID(document.ID));
            Assert.Equal(run.Instance.InstanceId, item.WorkflowID);
            OracleDocumentDataAccess.vDeleteDocument(run.Id, document.ID);
            run.Service.RaiseApproveDocumentWorkflow(item, approver);
            Assert.False(run.Completed);
            Assert.NotNull(run.Failure);
        }

        /// <summary>
        /// Differs from MyWorkflow only in its type name.
        /// </summary>
        public class RenamedWorkflow : MyWorkflow { }

        [Fact]
        public void LoadWorkflowParametersCopiesStoredControlsOntoTheWorkflow()
        {
            Document document = Sample.Document(Sample.Employee("Init"));
            OracleDocumentDataAccess.InsertDocumentControls(document.ID, "Purpose", "Laptop", (int)ControlType.TextBox);
            // A stored control with no matching workflow property is skipped without error, as
            // Purpose is still copied.
            OracleDocumentDataAccess.InsertDocumentControls(document.ID, "NoSuchField", "ignored", (int)ControlType.TextBox);
            MyWorkflow workflow = new MyWorkflow { Document = document };
            // The control stored under Purpose sets the workflow property of that name to
            // "Laptop".
            WorkflowParameters.LoadWorkflowParameters(workflow);
            Assert.Equal("Laptop", workflow.Purpose);

            // A workflow without its document is logged and thrown back.
            Assert.ThrowsAny<System.Exception>(() => WorkflowParameters.LoadWorkflowParameters(new MyWorkflow()));
        }
    }
}
