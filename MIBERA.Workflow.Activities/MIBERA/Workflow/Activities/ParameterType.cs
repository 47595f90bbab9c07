/*
 * Defines a serializable set of parameter kinds with explicit integer codes 0 to 2.
 */
using System;
using System.ComponentModel.Design;
using System.Workflow.ComponentModel.Compiler;
using System.Workflow.ComponentModel.Serialization;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Design;
using System.Workflow.Activities;
using System.Workflow.Activities.Rules;
using System.Web;
using WebServiceActivityUtility;

namespace MIBERA.Workflow.Activities
{
    [Serializable()]
    public enum ParameterType: int
    {
        /// <summary>
        /// Integer is 0, so an unassigned ParameterType field reads as Integer.
        /// </summary>
        Integer=0,
        String=1,
        DateTime=2
    }
}
