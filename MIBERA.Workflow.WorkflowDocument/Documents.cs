/*
 * Empty document list that takes all its behaviour from DocumentListBase.
 */
using System;

namespace MIBERA.Workflow.WorkflowDocument
{
    [Serializable()]
    public class Documents : MIBERA.Workflow.DocumentBase.DocumentListBase
    {
        public Documents()
        { }
    }
}
