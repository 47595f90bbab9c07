/*
 * Offers table names as a drop-down for a string property of a DatabaseActivity, taken from
 * DatabaseHelper.GetTables for the activity's connection string.
 */
using System.Windows.Forms;
using System.Drawing.Design;
using System.ComponentModel;

namespace MIBERA.Workflow.Activities
{
public sealed class SourceTableConverter : StringConverter
{
    public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
    {
        return true;
    }

    public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
    {
        // The list is not exclusive, so the user may still type a name that is not in it.
        return false;
    }
    
    public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
    {
        StandardValuesCollection tables = null;
        // Returns null, giving no list, when there is no context, the instance is not a
        // DatabaseActivity, or the connection string is not valid.
        if ((context != null) && (context.Instance is DatabaseActivity))
        {
            DatabaseActivity activity = context.Instance as DatabaseActivity;
            if (activity.ConnectionString.IsValid)
                tables = new StandardValuesCollection(MIBERA.Workflow.Data.DatabaseHelper.GetTables(activity.ConnectionString));
        }
        return tables;
    }
}
}
