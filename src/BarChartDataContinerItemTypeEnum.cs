/*
 * Bar chart item kinds; KPI is the only member and has the explicit value 1.
 */
namespace calronor
{
    public enum BarChartDataContinerItemTypeEnum
    {
        KPI = 1
    }
}
