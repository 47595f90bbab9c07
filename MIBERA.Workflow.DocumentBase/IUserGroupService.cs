/*
 * Resolves a group name to an IGroup together with its users.
 */
namespace MIBERA.Workflow.DocumentBase
{
    public interface IUserGroupService
    {
        IGroup GetGroupByName(string group);
    }
}
