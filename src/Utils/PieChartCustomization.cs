/*
 * Plain settings for a pie chart: whether the legend is hidden, its placement and value format,
 * and the optional slice index to explode.
 */
using Syncfusion.SfChart.XForms;

namespace calronor.Utils
{
    public class PieChartCustomization
    {
        public bool HideLegend { get; set; }
        public int? ExplodeIndex { get; set; }
        public bool AddValueToLegendKey { get; set; }
        public string ValueFormatInLegend { get; set; }
        public LegendPlacement LegendDockType { get; set; }
    }
}
