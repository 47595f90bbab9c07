using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Workflow.Activities;
using System.Workflow.ComponentModel;
using System.Workflow.Runtime;
using MIBERA.Workflow.WorkflowDocument;

namespace MIBERA.Tests
{
    /// <summary>
    /// Runs a MIBERA.MyWorkflow as the example host does (runtime, external data exchange with
    /// DocumentService, the document and initiator as named arguments), with the given steps in
    /// place of the example's.
    /// </summary>
    sealed class RunningWorkflow
    {
        public readonly WorkflowInstance Instance;
        public readonly MyWorkflow Workflow;
        public readonly DocumentService Service = new DocumentService();
        public Exception Failure;
        public bool Completed;

        public RunningWorkflow(Document document, string initiator, params Activity[] steps)
            : this(typeof(MyWorkflow), document, initiator, steps)
        {
        }

        /// <summary>The same with a workflow class of another name, derived from MyWorkflow.</summary>
        public RunningWorkflow(Type workflowType, Document document, string initiator, params Activity[] steps)
        {
            WorkflowRuntime runtime = new WorkflowRuntime();
            ExternalDataExchangeService exchange = new ExternalDataExchangeService();
            runtime.AddService(exchange);
            exchange.AddService(Service);
            runtime.WorkflowCompleted += (s, e) => Completed = true;
            runtime.WorkflowTerminated += (s, e) => Failure = e.Exception;
            runtime.StartRuntime();
            Instance = runtime.CreateWorkflow(workflowType, new Dictionary<string, object> { { "Document", document }, { "Initiator", initiator } });
            document.WorkflowId = Id;
            Workflow = (MyWorkflow)Instance.GetWorkflowDefinition();
            Workflow.Activities.Clear();
            foreach (Activity step in steps)
                Workflow.Activities.Add(step);
            Instance.Start();
        }

        public string Id { get { return Instance.InstanceId.ToString(); } }
    }

    /// <summary>Rows a workflow test starts from: employees, absences and a saved document.</summary>
    static class Sample
    {
        static int nextId = 9000;

        /// <summary>Adds an employee with a user name unique to the run and returns it.</summary>
        public static string Employee(string name, string manager = null, int? position = null)
        {
            // Past the ids other tests gave their employees (max(id) + 1) since the last call.
            int id = nextId = Math.Max(nextId, Convert.ToInt32(Db.Scalar("SELECT coalesce(max(id), 0) FROM employees"))) + 1;
            string user = name.ToUpper() + id;
            Db.Exec("INSERT INTO employees (id, hrs_emp_id, username, empname, email, manager_username, position_id, department_id, csr_grp_id) VALUES (@p0, @p0, @p1, @p2, @p3, @p4, @p5, 1, '1')",
                id, user, name + " " + id, user.ToLower() + "@mibera.local", manager, position);
            return user;
        }

        public static void Absent(string user, string replacement)
        {
            Db.Exec("INSERT INTO employee_absences (username, from_date, to_date, replacement_username) VALUES (@p0, now() - interval '1 day', now() + interval '1 day', @p1)", user, replacement);
        }

        public static Document Document(string depositor)
        {
            Document document = new Document { Title = "Request " + (++nextId), Description = "Test request$TestForm.aspx", Depositor = depositor };
            OracleDocumentDataAccess.CreateDocumentRecord(document);
            return document;
        }

        /// <summary>The task rows of a workflow as "activity:user:status" in insertion order.</summary>
        public static string Tasks(RunningWorkflow run)
        {
            return string.Join(" ", Db.Table("SELECT activity_qualified_name || ':' || document_approval_user || ':' || document_status FROM wfl_document_tasks WHERE document_workflow_id = @p0 ORDER BY wfl_doc_id", run.Id)
                .AsEnumerable().Select(r => (string)r[0]));
        }

        /// <summary>The transactions of a workflow as "user:status" in order.</summary>
        public static string Transactions(RunningWorkflow run)
        {
            return string.Join(" ", Db.Table("SELECT user_name || ':' || status FROM wfl_transactions WHERE wfl_instance_id = @p0 ORDER BY id", run.Id)
                .AsEnumerable().Select(r => (string)r[0]));
        }

        public static long Count(string sql, params object[] args)
        {
            return Convert.ToInt64(Db.Scalar(sql, args));
        }
    }
}
