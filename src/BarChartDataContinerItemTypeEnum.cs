namespace calronor
{
    public enum BarChartDataContinerItemTypeEnum
    {
        KPI
    }
}
