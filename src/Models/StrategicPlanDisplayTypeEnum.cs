/*
 * Two strategic plan display modes; Levels is zero, so it is the default value.
 */
namespace calronor.Models
{
    public enum StrategicPlanDisplayTypeEnum
    {
        Levels = 0,
        BSC = 1
    }
}
