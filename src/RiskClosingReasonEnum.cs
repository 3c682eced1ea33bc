/*
 * Reasons for closing a risk, numbered 1 to 4, with none at zero.
 */
namespace calronor
{
    public enum RiskClosingReasonEnum
    {
        NO_LONGER_EXIST = 1,
        CONVERTED_TO_ISSUE = 2,
        CLOSED_WITH_SUCCESS = 3,
        FAILED_TO_MANAGE = 4
        
    }
}
