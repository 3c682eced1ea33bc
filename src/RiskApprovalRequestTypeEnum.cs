/*
 * Risk approval request kinds, with adding as 1 and editing as 2.
 */
namespace calronor
{
    public enum RiskApprovalRequestTypeEnum
    {
        ADDING_REQUEST = 1,
        EDITING_REQUEST = 2,
    }
}
