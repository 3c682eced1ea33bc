/*
 * Approval request filters numbered 1 to 9, where All is 8 and ManagedProjects is 9, so the order
 * they are declared in differs from their numeric order.
 */
namespace calronor
{
    public enum RiskApprovalRequestFilterTypeEnum
    {
        PendingAtMe = 1,
        PendingAtMyTeam = 2,
        SentFromMe = 3,
        SentFromMySector = 4,
        SentFromMyDepartment = 5,
        WaitingForMySector = 6,
        WaitingForMyDepartment = 7,
        ManagedProjects = 9,
        All = 8
    }
}
