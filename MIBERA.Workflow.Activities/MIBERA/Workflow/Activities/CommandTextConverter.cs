using System.ComponentModel;
using System.Data;
using MIBERA.Workflow.Data;

namespace MIBERA.Workflow.Activities
{
    /// <summary>
    /// TypeConverter to allow a dropdown menu in PropertyGrid to display a list of stored procedures
    /// </summary>
    public sealed class CommandTextConverter : StringConverter
    {
        #region Public Methods
        /// <summary>
        /// Indicates that this converter provides a list of standard values that can be picked from a list.
        /// </summary>
        /// <param name="context">An System.ComponentModel.ITypeDescriptorContext that provides a formatting context.</param>
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        /// <summary>
        /// Indicates that this converter does NOT force a selection from the StandardValuesCollection list,
        /// enabling a user to enter a new value.
        /// </summary>
        /// <param name="context">An System.ComponentModel.ITypeDescriptorContext that provides a formatting context.</param>
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return false;
        }

        /// <summary>
        /// Returns the stored procedure names for the associated DatabaseActivity object.
        /// </summary>
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // Null is returned, meaning no list, unless the instance is a DatabaseActivity in
            // stored-procedure mode with a valid connection string.
            StandardValuesCollection valuesCollection = null;
            
            // Get a list of all available stored procedures
            if (context != null && context.Instance is DatabaseActivity)
            {
                DatabaseActivity databaseActivity = context.Instance as DatabaseActivity;
                // The valid-connection check comes first, so GetSprocs is only called when the
                // activity's connection string reports itself valid.
                if (databaseActivity.CommandType == CommandType.StoredProcedure && databaseActivity.ConnectionString.IsValid)
                    valuesCollection = new StandardValuesCollection(DatabaseHelper.GetSprocs(databaseActivity.ConnectionString));
            }

            return valuesCollection;
        }
        #endregion
    }
}
