/*
 * Plain data holders for dashboard charts, with no behaviour of their own. Pie and bar items each
 * carry an Arabic and an English key, a display string, a numeric value, a color string and an
 * entity id. EDashboard360Container gathers progress, budget, risk and KPI figures together with
 * their per-item chart lists. DoubleBarChartDataContainer pairs two labelled bar series. The lists
 * stay null until a caller assigns them.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace calronor
{
    public class PieChartDataContainer
    {
        public string ArabicKey { get; set; }
        public string EnglishKey { get; set; }
        public string DisplayedValue { get; set; }
        /// <summary>
        /// Numeric value the chart sizes the slice by; DisplayedValue is the text shown for it and
        /// is not derived from this value here.
        /// </summary>
        public double Value { get; set; }
        /// <summary>
        /// Held as a string, unlike RadialGaugeDataContainer.RadialColor, which is a Xamarin.Forms
        /// Color.
        /// </summary>
        public string Color { get; set; }
        public string EntityID { get; set; }
    }

    public class RadialGaugeDataContainer
    {
        public double Value { get; set; }
        public double MaxValue { get; set; }
        public string Symbol { get; set; }
        /// <summary>
        /// Nullable, so a gauge can leave its color unset.
        /// </summary>
        public Color? RadialColor { get; set; }
    }

    public class BarChartDataContainer
    {
        public string ArabicKey { get; set; }
        public string EnglishKey { get; set; }
        public string DisplayedValue { get; set; }
        public double Value { get; set; }
        public string Color { get; set; }
        public string EntityID { get; set; }
        public BarChartDataContinerItemTypeEnum ItemType { get; set; }
    }

    public class EDashboard360Container
    {
        public string Title { get; set; }

        public decimal ActualProgress { get; set; }

        public decimal PlannedProgress { get; set; }

        public decimal TotalApprovedBudget { get; set; }

        public decimal TotalSpentBudget { get; set; }

        public decimal YearlyApprovedBudget { get; set; }

        public decimal YearlySpentBudget { get; set; }

        public decimal RiskScore { get; set; }

        public List<PieChartDataContainer> RisksPerPriority { get; set; }

        public decimal KPIScore { get; set; }

        public List<BarChartDataContainer> KPIScorePerItem { get; set; }

    }

    public class DoubleBarChartDataContainer
    {
        public string Series1Label { get; set; }

        public string Series2Label { get; set; }

        public List<BarChartDataContainer> Series1Data { get; set; }

        public List<BarChartDataContainer> Series2Data { get; set; }
    }
}
