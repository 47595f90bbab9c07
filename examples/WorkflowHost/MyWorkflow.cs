using MIBERA.Workflow.Activities;
using MIBERA.Workflow.DocumentBase;

namespace MIBERA
{
    /// <summary>
    /// The class a workflow designer compiles from a design: the activities look their root up by
    /// this exact type name and read Document, Initiator and the form fields by reflection.
    /// </summary>
    public class MyWorkflow : SquentialWF
    {
        public IDocument Document { get; set; }
        public string Initiator { get; set; }
        /// <summary>A form field: WorkflowParameters copies the stored control of this name here.</summary>
        public string Purpose { get; set; }

        public MyWorkflow()
        {
            Name = "MyWorkflow";
            Activities.Add(new InitiatorActivity { Name = "initiatorActivity1" });
            Activities.Add(new EmployeeActivity { Name = "employeeActivity1", EmployeeName = "Ann Doe", UserName = "ADOE", UserEmail = "adoe@mibera.local" });
            Activities.Add(new ApproveDocumentActivity { Name = "approveDocumentActivity1" });
        }
    }
}
