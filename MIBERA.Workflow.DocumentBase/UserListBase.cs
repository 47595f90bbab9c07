/*
 * Abstract, serializable List of IUser; IGroup holds its members in one.
 */
using System;
using System.Collections.Generic;

namespace MIBERA.Workflow.DocumentBase
{
    [Serializable]
    public abstract class UserListBase : List<IUser>
    {
    }
}
