/*
 * Document categories; General is explicitly zero and the rest count up from it.
 */
namespace MIBERA.Workflow.DocumentBase
{
    public enum Category
    {
        General=0,
        IT,
        Financial,
        PowerUsers,
        Purchase
    }
}
