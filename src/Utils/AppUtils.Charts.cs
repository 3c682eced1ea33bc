/*
 * Chart helpers of AppUtils: the dashboards' bar, double bar, pie and doughnut charts, the risk
 * score gauge, the KPI readings line chart and the risk and KPI score colours. Each Load… method
 * parses the web service's JSON and hands on to its Perform… method, which adds the chart, titled,
 * to the given panel. A chart's category is the item's Arabic or English key, after the app's
 * language, and its value the item's Value. A tap on a KPI bar opens that KPI's readings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using calronor.Models;
using calronor.Pages.StrategicPlanning;
using calronor.Resx;
using calronor.Utils;
using Newtonsoft.Json;
using Syncfusion.SfChart.XForms;
using Syncfusion.SfGauge.XForms;
using Xamarin.Forms;

namespace calronor
{
    public static partial class AppUtils
    {
        const double ChartHeight = 250;
        const double DoughnutHeight = 150;
        const double HorizontalBarHeight = 35;

        /// <summary>
        /// Risk score 0-10, higher is worse: 7 and above red, 4 and above orange, else green.
        /// </summary>
        public static Color GetRiskScoreColor(double score)
        {
            if (score >= 7)
                return Color.FromHex("#b94a48");
            if (score >= 4)
                return Color.FromHex("#f0ad4e");
            return Color.FromHex("#5cb85c");
        }

        /// <summary>
        /// KPI score 0-10, higher is better: 7 and above green, 4 and above orange, else red.
        /// </summary>
        public static Color GetKPIScoreColor(double score)
        {
            if (score >= 7)
                return Color.FromHex("#5cb85c");
            if (score >= 4)
                return Color.FromHex("#f0ad4e");
            return Color.FromHex("#b94a48");
        }

        public static void LoadBarChart(StackLayout layout, string title, string response, bool isHorizontal, int maxLabelLength)
        {
            var data = JsonConvert.DeserializeObject<List<BarChartDataContainer>>(response);
            PerformLoadBarChart(layout, title, data, null, isHorizontal, maxLabelLength);
        }

        public static void LoadPieChart(StackLayout layout, string title, string response, PieChartCustomization customization)
        {
            var data = JsonConvert.DeserializeObject<List<PieChartDataContainer>>(response);
            PerformLoadPieChart(layout, title, data, null, customization);
        }

        public static void LoadDoughnutChart(StackLayout layout, string title, string response)
        {
            var data = JsonConvert.DeserializeObject<RadialGaugeDataContainer>(response);
            PerformLoadDoughnutChart(layout, title, data);
        }

        /// <summary>
        /// One bar per item, in the given colours (one each, or one for all) or else the items'
        /// own. Horizontal bars grow the chart with their count; maxLabelLength (when above 0)
        /// shortens longer category labels.
        /// </summary>
        public static void PerformLoadBarChart(StackLayout layout, string title, List<BarChartDataContainer> data, List<Color> colors,
            bool isHorizontal = false, int maxLabelLength = 0)
        {
            data = data ?? new List<BarChartDataContainer>();
            var chart = CreateBarChart(title, isHorizontal, data.Count, maxLabelLength);
            AddBarSeries(chart, isHorizontal, title, data, colors ?? GetItemColors(data.Select(item => item.Color)));
            layout.Children.Add(chart);
        }

        /// <summary>
        /// Two bars per category, Series1Data beside Series2Data, with a legend of their labels.
        /// </summary>
        public static void PerformLoadDoubleBarChart(StackLayout layout, string title, DoubleBarChartDataContainer data,
            List<Color> series1Colors, List<Color> series2Colors, bool isHorizontal)
        {
            var series1 = data.Series1Data ?? new List<BarChartDataContainer>();
            var series2 = data.Series2Data ?? new List<BarChartDataContainer>();
            var chart = CreateBarChart(title, isHorizontal, Math.Max(series1.Count, series2.Count) * 2, 0);
            chart.Legend = new ChartLegend { DockPosition = LegendPlacement.Bottom };
            AddBarSeries(chart, isHorizontal, data.Series1Label, series1, series1Colors);
            AddBarSeries(chart, isHorizontal, data.Series2Label, series2, series2Colors);
            layout.Children.Add(chart);
        }

        /// <summary>
        /// One slice per item, in the given colours or else the items' own, customized by
        /// legend visibility and placement, an exploded slice and the values in the legend.
        /// </summary>
        public static void PerformLoadPieChart(StackLayout layout, string title, List<PieChartDataContainer> data, List<Color> colors,
            PieChartCustomization customization)
        {
            data = data ?? new List<PieChartDataContainer>();
            customization = customization ?? new PieChartCustomization();
            var items = data;
            if (customization.AddValueToLegendKey)
            {
                // The legend lists the slices' categories, so the value goes into copies' keys.
                items = data.Select(item =>
                {
                    var value = string.IsNullOrEmpty(customization.ValueFormatInLegend)
                        ? item.Value.ToString() : item.Value.ToString(customization.ValueFormatInLegend);
                    return new PieChartDataContainer
                    {
                        ArabicKey = item.ArabicKey + " (" + value + ")",
                        EnglishKey = item.EnglishKey + " (" + value + ")",
                        DisplayedValue = item.DisplayedValue,
                        Value = item.Value,
                        Color = item.Color,
                        EntityID = item.EntityID
                    };
                }).ToList();
            }

            var chart = CreateChart(title, ChartHeight);
            if (!customization.HideLegend)
                chart.Legend = new ChartLegend { DockPosition = customization.LegendDockType };
            int explodeIndex = customization.ExplodeIndex ?? -1;
            var series = new PieSeries
            {
                ItemsSource = items,
                XBindingPath = KeyPath,
                YBindingPath = nameof(PieChartDataContainer.Value),
                Label = title,
                ExplodeIndex = explodeIndex < items.Count ? explodeIndex : -1
            };
            ApplyColors(series, colors ?? GetItemColors(data.Select(item => item.Color)));
            chart.Series.Add(series);
            layout.Children.Add(chart);
        }

        /// <summary>
        /// A ring of the value and the rest up to MaxValue (100 when not given), in RadialColor,
        /// with the value and its Symbol below.
        /// </summary>
        public static void PerformLoadDoughnutChart(StackLayout layout, string title, RadialGaugeDataContainer data)
        {
            double maxValue = data.MaxValue > 0 ? data.MaxValue : 100;
            var items = new List<PieChartDataContainer>
            {
                new PieChartDataContainer { EnglishKey = title, ArabicKey = title, Value = data.Value },
                new PieChartDataContainer { EnglishKey = AppResources.remaining, ArabicKey = AppResources.remaining, Value = Math.Max(0, maxValue - data.Value) }
            };

            var chart = CreateChart(title, DoughnutHeight);
            var series = new DoughnutSeries
            {
                ItemsSource = items,
                XBindingPath = KeyPath,
                YBindingPath = nameof(PieChartDataContainer.Value),
                Label = title
            };
            ApplyColors(series, new List<Color> { data.RadialColor ?? Color.FromHex("#5cb85c"), Color.LightGray });
            chart.Series.Add(series);
            layout.Children.Add(chart);
            layout.Children.Add(new Label
            {
                Text = data.Value.ToString("0.##") + data.Symbol,
                FontSize = GetSystemFontSize(NamedSize.Large),
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Center
            });
        }

        /// <summary>
        /// The risk score on a 0-10 scale, as a bar in the score's colour under a "Risk Score: x" label.
        /// </summary>
        public static View LoadLinearGauge(double riskScore)
        {
            var scale = new LinearScale { Minimum = 0, Maximum = 10, Interval = 1 };
            scale.Pointers.Add(new BarPointer { Value = riskScore, Color = GetRiskScoreColor(riskScore) });
            var gauge = new SfLinearGauge { HeightRequest = 80 };
            gauge.Scales.Add(scale);

            var container = new StackLayout { Spacing = 0 };
            container.Children.Add(GetFormattedLabel(AppResources.risk_score, riskScore.ToString("0.##")));
            container.Children.Add(gauge);
            return container;
        }

        /// <summary>
        /// The KPI's reading values and targets as two lines over the reading dates.
        /// </summary>
        public static void LoadLinearChart(StackLayout layout, List<KPIReadingsDashboardResult> readings)
        {
            readings = readings ?? new List<KPIReadingsDashboardResult>();
            var first = readings.FirstOrDefault();
            var chart = CreateChart(null, ChartHeight);
            chart.PrimaryAxis = new CategoryAxis();
            chart.SecondaryAxis = new NumericalAxis();
            chart.Legend = new ChartLegend { DockPosition = LegendPlacement.Bottom };
            chart.Series.Add(new LineSeries
            {
                ItemsSource = readings,
                XBindingPath = nameof(KPIReadingsDashboardResult.ReadingDate),
                YBindingPath = nameof(KPIReadingsDashboardResult.ReadingValue),
                Label = string.IsNullOrEmpty(first?.ReadingValueLabel) ? AppResources.value : first.ReadingValueLabel,
                Color = Color.FromHex("#00b0ea")
            });
            chart.Series.Add(new LineSeries
            {
                ItemsSource = readings,
                XBindingPath = nameof(KPIReadingsDashboardResult.ReadingDate),
                YBindingPath = nameof(KPIReadingsDashboardResult.ReadingTarget),
                Label = string.IsNullOrEmpty(first?.TargetValueLabel) ? "Target" : first.TargetValueLabel,
                Color = Color.FromHex("#5cb85c")
            });
            layout.Children.Add(chart);
        }

        static string KeyPath => DataManager.IsArabic ? nameof(BarChartDataContainer.ArabicKey) : nameof(BarChartDataContainer.EnglishKey);

        static SfChart CreateChart(string title, double height)
        {
            return new SfChart
            {
                Title = new ChartTitle { Text = title, FontSize = GetSystemFontSize(NamedSize.Medium) },
                HeightRequest = height,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
        }

        static SfChart CreateBarChart(string title, bool isHorizontal, int barCount, int maxLabelLength)
        {
            var chart = CreateChart(title, isHorizontal ? Math.Max(ChartHeight, barCount * HorizontalBarHeight) : ChartHeight);
            var categoryAxis = new CategoryAxis();
            if (maxLabelLength > 0)
            {
                categoryAxis.LabelCreated += (sender, e) =>
                {
                    if (e.LabelContent != null && e.LabelContent.Length > maxLabelLength)
                        e.LabelContent = e.LabelContent.Substring(0, maxLabelLength) + "…";
                };
            }
            chart.PrimaryAxis = categoryAxis;
            chart.SecondaryAxis = new NumericalAxis();
            return chart;
        }

        static void AddBarSeries(SfChart chart, bool isHorizontal, string label, List<BarChartDataContainer> data, List<Color> colors)
        {
            ChartSeries series = isHorizontal ? (ChartSeries)new BarSeries() : new ColumnSeries();
            series.ItemsSource = data;
            series.XBindingPath = KeyPath;
            series.YBindingPath = nameof(BarChartDataContainer.Value);
            series.Label = label;
            ApplyColors(series, colors);
            if (data.Any(IsKPIBar))
            {
                series.EnableDataPointSelection = true;
                if (!chart.Series.Any(s => s.EnableDataPointSelection))
                    chart.SelectionChanged += OpenSelectedKPI;
            }
            chart.Series.Add(series);
        }

        static bool IsKPIBar(BarChartDataContainer item)
        {
            return item.ItemType == BarChartDataContinerItemTypeEnum.KPI && int.TryParse(item.EntityID, out _);
        }

        static void OpenSelectedKPI(object sender, ChartSelectionEventArgs e)
        {
            var data = e.SelectedSeries?.ItemsSource as List<BarChartDataContainer>;
            int index = e.SelectedDataPointIndex;
            if (data == null || index < 0 || index >= data.Count)
                return;
            // Deselect, so that the same bar opens its KPI again at the next tap.
            e.SelectedSeries.SelectedDataPointIndex = -1;
            var item = data[index];
            if (!IsKPIBar(item))
                return;

            var page = new KPIReadingDashboard
            {
                KPIID = int.Parse(item.EntityID),
                KPIName = DataManager.IsArabic ? item.ArabicKey : item.EnglishKey
            };
            page.InitializeUI();
            App.Navigation.PushAsync(page);
        }

        /// <summary>
        /// The items' own colours (gray where one has none), or null when no item has one.
        /// </summary>
        static List<Color> GetItemColors(IEnumerable<string> itemColors)
        {
            var hexes = itemColors.ToList();
            if (hexes.All(string.IsNullOrEmpty))
                return null;
            return hexes.Select(hex => string.IsNullOrEmpty(hex) ? Color.Gray : Color.FromHex(hex)).ToList();
        }

        /// <summary>
        /// One colour for the whole series, or one per point; none keeps the chart's palette.
        /// </summary>
        static void ApplyColors(ChartSeries series, List<Color> colors)
        {
            if (colors == null || colors.Count == 0)
                return;
            if (colors.Count == 1)
                series.Color = colors[0];
            else
                series.ColorModel = new ChartColorModel { Palette = ChartColorPalette.Custom, CustomBrushes = colors };
        }
    }
}
