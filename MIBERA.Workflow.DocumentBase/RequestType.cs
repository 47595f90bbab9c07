/*
 * Kinds of workflow request; the values are implicit, so reordering changes their numbers.
 */
using System;

namespace MIBERA.Workflow.DocumentBase
{
    [Serializable]
    public enum RequestType
    {
        CreateInWorkflowDocumentForUser,
        UpdateWFDocumentForAnotherUser,
        CreateInWorkflowDocumentForGroup,
        ApproveDocumentWorkflow,
        RejectDocumentWorkflow
    }
}
