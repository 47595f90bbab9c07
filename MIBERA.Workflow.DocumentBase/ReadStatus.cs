/*
 * Read state of a document; All is -1, UnRead 0 and Read 1.
 */
using System;

namespace MIBERA.Workflow.DocumentBase
{
    [Serializable]
    public enum ReadStatus
    {
        All=-1,
        UnRead=0,
        Read=1
    }
}
