/*
 * Describes a requested workflow action: which document, which workflow instance, the request
 * type, and the approval user or group. Both the user and the group are given as plain strings.
 */
using System;

namespace MIBERA.Workflow.DocumentBase
{
    public interface IRequest
    {
        string ApprovalGroup
        {
            get;
            set;
        }

        string ApprovalUser
        {
            get;
            set;
        }

        IDocument Document
        {
            get;
            set;
        }

        RequestType RequestType
        {
            get;
            set;
        }

        Guid WorkflowID
        {
            get;
            set;
        }
    }
}
