/*
 * Abstract, serializable List of IDocumentWorkflowItem that adds no members of its own.
 */
using System;
using System.Collections.Generic;

namespace MIBERA.Workflow.DocumentBase
{
    [Serializable]
    public abstract class DocumentWorkflowItemListBase:List<IDocumentWorkflowItem>
    {

    }
}
