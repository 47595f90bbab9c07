/*
 * Document lifecycle states, numbered implicitly from Open at 0, so inserting or reordering
 * entries shifts their numeric values.
 */
using System;

namespace MIBERA.Workflow.DocumentBase
{
    [Serializable]
    public enum Status
    {
        Open,
        InWorkflow,
        Approved,
        Rejected,
        Deleted,
        Archived,
        Assigned,
        Paused,
        Resumed,
        Notified,
        SentBack,
        Terminated
    }

}
