/*
 * Risk status, with OPEN as 1 and CLOSED as 2.
 */
namespace calronor
{
    public enum RiskStatusEnum
    {
        OPEN = 1,
        CLOSED = 2,
    }
}
