/*
 * Risk ranks from EXTREME_RISK at 2 to TRIVIAL_RISK at 6; no member has the value 0 or 1.
 */
namespace calronor
{
    public enum RiskRankEnum
    {
        EXTREME_RISK = 2,
        HIGH_RISK = 3,
        MODERATE_RISK = 4,
        LOW_RISK = 5,
        TRIVIAL_RISK = 6
    }
}
