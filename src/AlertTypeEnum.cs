/*
 * Alert kinds, implicitly numbered from zero, with ALL first and then goal and project measures.
 */
namespace calronor
{
    public enum AlertTypeEnum
    {
        ALL,
        GOAL_SPI,
        PROJECT_SPI,
        GOAL_KPI,
        PROJECT_COST,
        PROJECT_RISK_SCORE,
        GOAL_RISK_SCORE,
        GOAL_COST
    }
}
