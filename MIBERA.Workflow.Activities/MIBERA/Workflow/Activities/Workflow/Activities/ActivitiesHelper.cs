/*
 * Reports the kind of step a workflow instance is currently at, read from the data layer's
 * current-activity table.
 */
using System;

using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Design;
using System.ComponentModel.Design;
using System.Workflow.ComponentModel.Compiler;
using System.Workflow.ComponentModel.Serialization;
using MIBERA.Workflow.DocumentBase;
using Component.DAl;
using System.Data;


namespace MIBERA.Workflow.Activities.Workflow.Activities
{
    public static class ActivitiesHelper
    {

        public static void GetUserAction(out bool bIsListen, out bool bIsAssign, string currentWorkflowID, string currentActivityName)
        {
            Component.DAl.DAL Dac = new Component.DAl.DAL();
            // Both flags start false, so an empty or missing result reports neither.
            bIsAssign = false;
            bIsListen = false;

            string qualifiedActivityName = string.Empty;
            string actionTitle = string.Empty;

            DataTable dtAction = Dac.dtGetCurrentActivity(currentWorkflowID);

            if (dtAction != null && dtAction.Rows.Count > 0)
            {
                qualifiedActivityName = dtAction.Rows[0]["QUALIFIED_NAME"].ToString();
                actionTitle = dtAction.Rows[0]["ACTION_TITLE"].ToString();
                // Only the first row is examined, and the match is case-insensitive, e.g.
                // "ListenForReply1" sets bIsListen; bIsAssign is never set to true here.
                if (qualifiedActivityName.ToLower().Contains("listen"))
                {
                    bIsListen = true;
                }

            }
        }


    }
}
