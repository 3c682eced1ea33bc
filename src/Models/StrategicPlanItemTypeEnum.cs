/*
 * Strategic plan item kinds, from Plan at zero to Project at five.
 */
namespace calronor.Models
{
    public enum StrategicPlanItemTypeEnum
    {
        Plan = 0,
        Theme = 1,
        Aim = 2,
        Category = 3,
        Goal = 4,
        Project = 5
    }
}
