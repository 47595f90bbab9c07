namespace MIBERA.Workflow.Activities
{
}
