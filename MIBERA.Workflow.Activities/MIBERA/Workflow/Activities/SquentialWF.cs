/*
 * Sequential workflow root that carries a Category value as a dependency property and can be
 * picked from the toolbox.
 */
using System.ComponentModel;
using System.Workflow.ComponentModel.Compiler;
using System.Workflow.ComponentModel.Serialization;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Design;
using System.Workflow.Runtime;
using System.Workflow.Activities;
using System.Workflow.Activities.Rules;
using MIBERA.Workflow.DocumentBase;

namespace MIBERA.Workflow.Activities
{
    [ToolboxItem(typeof(ActivityToolboxItem))]
    public class SquentialWF : SequentialWorkflowActivity
    {
        /// <summary>
        /// Stores the workflow's Category through the workflow dependency-property system,
        /// registered on SquentialWF.
        /// </summary>
        public static readonly DependencyProperty CategoryProperty = DependencyProperty.Register("Category", typeof(Category), typeof(SquentialWF));
        
        public SquentialWF()
        {
            InitializeComponent();
        }

        [Browsable(true),
        Description("Select Category Name")]
        public Category Category
        {
            get { return (Category)(this.GetValue(CategoryProperty)); }
            // The value goes through the dependency property, so it is read back by the getter's
            // GetValue.
            set { this.SetValue(CategoryProperty, value); this.SetValue(CategoryProperty, value); }
        }

        /// <summary>
        /// Gives each new instance the default name "SquentialWF".
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode]
        private void InitializeComponent()
        {
            this.Name = "SquentialWF";
        }
    
    }
}
