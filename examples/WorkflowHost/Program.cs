/*
 * Runs one document through MyWorkflow as the hosting site would, then prints what the data layer
 * stored. Main creates the document record and its Purpose control, and starts a WF3 runtime whose
 * ExternalDataExchangeService carries a DocumentService. It creates and starts the workflow with
 * the document and initiator as parameters, then raises the approval through that same service. It
 * then re-reads the record, lists the task rows of each of the three activities and each user's
 * transaction flag, and calls Design. The exit code is 0 only if no termination was seen and the
 * stored status is Approved.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Workflow.Activities;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Compiler;
using System.Workflow.ComponentModel.Design;
using MIBERA.Workflow.Activities;
using System.Workflow.Runtime;
using MIBERA.Workflow.DocumentBase;
using MIBERA.Workflow.WorkflowDocument;

namespace MIBERA
{
    /// <summary>
    /// The start: does the host's part that the web site and its WF3 runtime play in production.
    /// It creates a document record, runs MyWorkflow on it, raises the approval as the task page
    /// would, and prints what the project's own data access reads back.
    /// </summary>
    static class Program
    {
        static int Main()
        {
            Document document = new Document { Title = "Purchase request", Description = "A new laptop$PurchaseForm.aspx", Depositor = "JSMITH", Note = "Urgent" };
            OracleDocumentDataAccess.CreateDocumentRecord(document);
            // MyWorkflow's Purpose property is filled from the stored control of this name. The
            // row is keyed by document.ID, so it has to follow the record's creation.
            OracleDocumentDataAccess.InsertDocumentControls(document.ID, "Purpose", "New laptop for the purchasing team", (int)ControlType.TextBox);
            Console.WriteLine("Created document " + document.ID + " (" + document.Status + ")");

            WorkflowRuntime runtime = new WorkflowRuntime();
            ExternalDataExchangeService exchange = new ExternalDataExchangeService();
            // The exchange service has to be added to the runtime before DocumentService is added
            // to it, because WF3 refuses local services on an exchange service that no runtime
            // holds.
            runtime.AddService(exchange);
            DocumentService documentService = new DocumentService();
            exchange.AddService(documentService);
            // Only the WorkflowTerminated handler sets this. Both handlers are attached before
            // StartRuntime, so an instance that ends early is still reported.
            Exception failure = null;
            runtime.WorkflowCompleted += (s, e) => Console.WriteLine("Workflow " + e.WorkflowInstance.InstanceId + " completed");
            runtime.WorkflowTerminated += (s, e) => failure = e.Exception;
            runtime.StartRuntime();

            // WF3 assigns each dictionary entry to the public property of MyWorkflow with the same
            // name. A key with no matching property makes CreateWorkflow throw.
            WorkflowInstance instance = runtime.CreateWorkflow(typeof(MyWorkflow),
                new Dictionary<string, object> { { "Document", document }, { "Initiator", "JSMITH" } });
            document.WorkflowId = instance.InstanceId.ToString();
            instance.Start();
            MyWorkflow workflow = (MyWorkflow)instance.GetWorkflowDefinition();
            Console.WriteLine("Waiting for approval; Purpose = " + workflow.Purpose);

            // The task page raises the approver's action with the document's workflow item.
            documentService.RaiseApproveDocumentWorkflow(new OracleDocumentWorkflowItem(OracleDocumentDataAccess.GetDocumentByID(document.ID)), "BLEE");
            // failure is non-null only if the terminated handler has run by this point. In that
            // case Main returns 1 before printing any report.
            if (failure != null)
            {
                Console.WriteLine("Workflow terminated: " + failure.Message);
                return 1;
            }

            // Re-read from storage, so the status printed and tested at the end comes from the
            // stored record rather than the object built above.
            Document stored = OracleDocumentDataAccess.GetDocumentByID(document.ID);
            Console.WriteLine("Document " + stored.ID + " \"" + stored.Title + "\": " + stored.Status);
            Console.WriteLine("Task rows:");
            // The step names are the Name values given to the activities in MyWorkflow. Each row
            // read exposes username, empname and document_status columns.
            foreach (string step in new[] { "initiatorActivity1", "employeeActivity1", "approveDocumentActivity1" })
                foreach (DataRow row in OracleDocumentDataAccess.GET_ALL_ASSIGNED_USERS(step, stored.ID).Rows)
                    Console.WriteLine("  " + step + ": " + row["username"] + " (" + row["empname"] + "), " + row["document_status"]);
            Console.WriteLine("Transactions:");
            // Only a result of exactly 1 counts as a transaction; any other value prints none.
            foreach (string user in new[] { "JSMITH", "ADOE", "BLEE" })
                Console.WriteLine("  " + user + ": " + (OracleDocumentDataAccess.Get_TaskHasTransaction(stored.ID, user) == 1 ? "has a transaction" : "none"));
            // Runs after the report and has no effect on the exit code.
            Design();
            return stored.Status == Status.Approved ? 0 : 1;
        }

        /// <summary>
        /// Does the workflow designer's part: paints the workflow's activity designers side by side
        /// into workflow.png, then adds a manager step without its user and prints that step's
        /// validation errors.
        /// </summary>
        static void Design()
        {
            // A fresh definition, separate from the instance the runtime ran, so the step added
            // below changes nothing already run.
            MyWorkflow design = new MyWorkflow();
            WorkflowDesignHost host = new WorkflowDesignHost(null);
            string path = Path.GetFullPath("workflow.png");
            // One 100-pixel slot per activity plus a 20-pixel margin: the three activities of
            // MyWorkflow give a 320 by 100 bitmap.
            using (Bitmap bitmap = new Bitmap(20 + 100 * design.Activities.Count, 100))
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                graphics.Clear(Color.White);
                int x = 20;
                foreach (Activity activity in design.Activities)
                {
                    ActivityDesigner designer = host.CreateDesigner(activity);
                    // x moves past the designer's laid-out width plus a 20-pixel gap, so a
                    // designer 80 wide placed at x = 20 puts the next one at 120.
                    x += host.Layout(designer, graphics, new Point(x, 20)).Width + 20;
                    host.Paint(designer, graphics);
                }
                bitmap.Save(path, ImageFormat.Png);
            }
            Console.WriteLine("Designers painted to " + path);
            // Created after the image is saved, so the manager step is validated but never drawn.
            ManagerActivity manager = new ManagerActivity { Name = "managerActivity1" };
            design.Activities.Add(manager);
            Console.WriteLine("Validation of " + manager.Name + ":");
            foreach (ValidationError error in host.Validate(manager))
                Console.WriteLine("  " + error);
        }
    }
}
