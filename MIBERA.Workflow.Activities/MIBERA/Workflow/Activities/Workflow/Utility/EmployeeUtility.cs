/*
 * Picks which user should receive work for a named employee, substituting a replacement when the
 * employee is absent now or, in the overload with a document id, has resigned. Each call creates
 * its own DAL and falls back to the original name when no usable replacement is found.
 */
using System;
using MIBERA.Workflow.Configuration;

namespace MIBERA.Workflow.Activities.Workflow.Utility
{
    static class EmployeeUtility
    {
        /// <summary>
        /// Replacement is followed only one step: if A is absent and its replacement B is also
        /// absent, A is returned rather than B's replacement.
        /// </summary>
        public static string CheckEmployeeIsAbsent(string sEmployeeName)
        {
            string sUserName = sEmployeeName;
            Component.DAl.DAL Obj = new Component.DAl.DAL();
            if (Obj.bIsEmployeeAbsent(System.DateTime.Now, sEmployeeName))
            {
                sUserName = Obj.sGetReplacementEmp(sEmployeeName, System.DateTime.Now);
                if (string.IsNullOrEmpty(sUserName))
                {
                    sUserName = sEmployeeName;
                }
                else
                {
                    if (Obj.bIsEmployeeAbsent(System.DateTime.Now, sUserName))
                    {
                        sUserName = sEmployeeName;
                    }
                }
            }
            return sUserName;
        }

        /// <summary>
        /// Resignation is checked before absence and only when HR integration is on; a resigned
        /// employee's replacement is returned without the absence check applied to it.
        /// </summary>
        public static string CheckEmployeeIsAbsent(string sEmployeeName, int docID)
        {
            string sUserName = sEmployeeName;
            Component.DAl.DAL Obj = new Component.DAl.DAL();
            bool IsEmployeeResigned = false;
            // Without HR integration the resigned flag stays false, so only the absence path can
            // apply.
            if (MIBERA.Workflow.Configuration.WebsiteConfig.HRIntegrated)
            {
                IsEmployeeResigned = Obj.bIsEmployeeResigned(sEmployeeName);
            }
            if (IsEmployeeResigned)
            {
                // This result is returned as is, even when null or empty, unlike the absence
                // branch below.
                sUserName = Obj.GetResignedReplacement(sEmployeeName, docID);
                ErrorLogHandler o_ErrorLogHandler = new ErrorLogHandler();
                // The resignation is logged with the document id as reference whether or not a
                // replacement was found.
                o_ErrorLogHandler.nInsertErrorToDB(" Employee : " + sEmployeeName + " is Resigned ", "Employee Utility", docID.ToString());
            }
            else if (Obj.bIsEmployeeAbsent(System.DateTime.Now, sEmployeeName))
            {
                sUserName = Obj.sGetReplacementEmp(sEmployeeName, System.DateTime.Now);

                if (string.IsNullOrEmpty(sUserName))
                {
                    sUserName = sEmployeeName;
                }
                else
                {
                    // Prevents handing work to someone who is also absent.
                    if (Obj.bIsEmployeeAbsent(System.DateTime.Now, sUserName))
                    {
                        sUserName = sEmployeeName;
                    }
                }
            }
            return sUserName;
        }
    }
}
