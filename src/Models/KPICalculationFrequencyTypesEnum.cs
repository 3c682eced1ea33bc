/*
 * KPI calculation frequencies, from DAILY as 1 to YEARLY as 6, in order of growing period length.
 */
namespace calronor.Models
{
    public enum KPICalculationFrequencyTypesEnum
    {
        DAILY = 1,
        WEEKLY = 2,
        MONTHLY = 3,
        QUARTERLY = 4,
        HALF_YEAR = 5,
        YEARLY = 6
    }
}
