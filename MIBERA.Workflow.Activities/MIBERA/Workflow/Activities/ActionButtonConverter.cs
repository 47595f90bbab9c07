/*
 * Builds the property grid's value list from the ImportPageActivity being edited, taking each
 * ActionButtons parameter's Name in list order. The list is non-exclusive, so a name typed outside
 * it is still accepted.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;

namespace MIBERA.Workflow.Activities
{
    /// <summary>
    /// Offers the names of the edited ImportPageActivity's ActionButtons as a drop-down list in
    /// the property grid.
    /// </summary>
    public class ActionButtonConverter : TypeConverter
    {
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            List<string> list = new List<string>();
            // This is a direct cast, so if the grid is editing anything other than a single
            // ImportPageActivity, this line throws.
            foreach (Parameter p in ((ImportPageActivity)context.Instance).ActionButtons)
            {
                list.Add(p.Name);
            }
            return new StandardValuesCollection(list);
        }
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return false;
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }
    }
}
