/*
 * Contract for a document tracked by the workflow. It covers identity, descriptive text, dates,
 * category, lifecycle Status and read state, and the links to its workflow record. It also carries
 * flags for whether the form may be edited and whether it needs action.
 */
using System;

namespace MIBERA.Workflow.DocumentBase
{
    public interface IDocument
    {

        #region IDocument Members
        /// <summary>
        /// Held as a string here, whereas IDocumentWorkflowItem exposes WorkflowID as a Guid.
        /// </summary>
        string WorkflowId
        {
            get;
            set;
        }

        Category Category
        {
            get;
            set;
        }

        DateTime CreatedDate
        {
            get;
            set;
        }

        string Depositor
        {
            get;
            set;
        }

        string Description
        {
            get;
            set;
        }

        int ID
        {
            get;
            set;
        }

        DateTime LastUpdatedDate
        {
            get;
            set;
        }

        string Note
        {
            get;
            set;
        }

        Status Status
        {
            get;
            set;
        }

        string Title
        {
            get;
            set;
        }

        int WorkflowObjectId
        {
            get;
            set;
        }

        string WorkflowObjectValue
        {
            get;
            set;
        }

        ReadStatus ReadStatus
        {
            get;
            set;
        }
        #endregion

        string ActivityName { get; set; }

        bool AllowFormEdit { get; set; }

        bool NeedsAction { get; set; }

        string RefNo { get; set; }

        /// <summary>
        /// Nullable, so a document can exist without this value being set.
        /// </summary>
        int? WFL_DOC_ID { get; set; }
        string user_name { get; set; }
        string Document_Action_Title { get; set; }
    }
}
