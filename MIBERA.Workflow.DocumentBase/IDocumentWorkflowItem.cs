/*
 * Read-only pairing of a document with its status and the Guid of its workflow instance.
 */
using System;

namespace MIBERA.Workflow.DocumentBase
{
    public interface IDocumentWorkflowItem
    {
        IDocument Document
        {
            get;
        }

        Status Status
        {
            get;
        }

        Guid WorkflowID
        {
            get;
        }
    }
}
