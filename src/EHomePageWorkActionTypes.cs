/*
 * Home page work action kinds, implicitly 0 and 1, and both of them concern risks.
 */
namespace calronor
{
    public enum EHomePageWorkActionTypes
    {
        RISK_APPROVAL_REQUESTS,
        RISK_TO_BE_CLOSED_IN_NEXT_MONTH
    }
}
