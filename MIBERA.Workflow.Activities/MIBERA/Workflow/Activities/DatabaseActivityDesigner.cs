/*
 * Builds the workflow designer's view of a database activity: it paints the shape and reshapes the
 * property grid. Each time the grid asks for properties, one string entry is added per command
 * parameter, and DataSet and SourceTable are dropped when ExecuteDataset is off. Parameter listing
 * uses the activity's own CreateCommand, so the grid shows the same command type and text that
 * execution uses. When any of the four members that shape this list changes, OnActivityChanged
 * refreshes the descriptors, and the filtering runs again.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Drawing;
using System.Diagnostics;
using System.Windows.Forms;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Design;
using MIBERA.Workflow.Activities.Properties;
using MIBERA.Workflow.Data;
using Oracle.DataAccess.Client;

namespace MIBERA.Workflow.Activities
{
    public sealed class DatabaseActivityDesigner : ActivityDesignerBase
    {
        /// <summary>
        /// Typed reference set in Initialize; the property filters read this.Activity instead.
        /// </summary>
        private DatabaseActivity parentActivity;

        protected override void Initialize(Activity activity)
        {
            base.Initialize(activity);
            // The cast throws if the designer is attached to any other activity type.
            this.parentActivity = (DatabaseActivity)activity;
        }
        protected override void OnPaint(ActivityDesignerPaintEventArgs e)
        {
            string activityText = "Call Database";

            PaintActivity(activityText, Resources.DatabaseActivity, e.Graphics);
        }
        protected override void PreFilterProperties(IDictionary properties)
        {
            base.PreFilterProperties(properties);
            // Parameters are added first and the row-related properties removed afterwards, both
            // on the same dictionary the grid will show.
            this.UpdateSqlParametersList(properties);
            this.UpdateDynamicProperties(properties);
        }
        private void UpdateSqlParametersList(IDictionary properties)
        {
            if (this.Activity != null && this.Activity is DatabaseActivity)
            {
                DatabaseActivity activity = this.Activity as DatabaseActivity;
                // An InvalidOperationException while listing parameters is swallowed, so the grid
                // still opens without parameter entries.
                try
                {
                    // Parameters are listed only when the connection and command text are set, so
                    // the grid shows them just for a configured activity.
                    if (activity.ConnectionString.IsValid && (activity.CommandText != null && activity.CommandText.Length > 0))
                    {
                        DbCommand command = activity.CreateCommand();
                        switch (activity.CommandType)
                        {
                            case CommandType.StoredProcedure:
                                // Stored procedure parameters come from the helper given the full
                                // connection string, while text parameters need only the provider
                                // type.
                                DatabaseHelper.GetSprocParameters(command, activity.ConnectionString);
                                break;
                            case CommandType.Text:
                                DatabaseHelper.GetTextParameters(command, activity.ConnectionString.DataSourceProvider);
                                break;
                        }

                        if (command.Parameters != null && command.Parameters.Count > 0)
                        {
                            for (int paramsIndex = 0; paramsIndex < command.Parameters.Count; paramsIndex++)
                            {
                                // Every parameter is shown as a string property keyed by its name;
                                // a repeated name replaces the earlier entry.
                                PropertyDescriptor paramDescriptor = new OracleParameterPropertyDescriptor(command.Parameters[paramsIndex].ParameterName, typeof(string), new Attribute[] { new ParenthesizePropertyNameAttribute(true) });

                                properties[paramDescriptor.Name] = paramDescriptor;
                            }
                        }
                        command.Dispose();
                    }
                }
                catch (InvalidOperationException)
                {
                }
            }
        }
        private void UpdateDynamicProperties(IDictionary properties)
        {
            if (this.Activity != null && this.Activity is DatabaseActivity)
            {
                DatabaseActivity activity = this.Activity as DatabaseActivity;
                // DataSet and SourceTable are hidden when the command does not return rows.
                if (!activity.ExecuteDataset)
                {
                    properties.Remove("DataSet");
                    properties.Remove("SourceTable");
                }
            }
        }
        protected override void OnActivityChanged(ActivityChangedEventArgs e)
        {
            // The base designer handles the change first; the refresh below only forces
            // PreFilterProperties to run again.
            base.OnActivityChanged(e);

            if (e.Member != null)
            {
                // These members change which properties exist, so the descriptor cache is
                // refreshed to rebuild the grid.
                if (e.Member.Name == "CommandText" || e.Member.Name == "CommandType" || e.Member.Name == "ExecuteDataset" || e.Member.Name == "ConnectionString")
                    TypeDescriptor.Refresh(e.Activity);
            }
        }
    }
}
