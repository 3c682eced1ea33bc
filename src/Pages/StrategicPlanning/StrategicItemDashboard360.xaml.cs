/*
 * Fetches the dashboard data for one strategic planning item and builds it into the page's grids
 * and panels. LoadDashboard picks the web service call by item type and always passes
 * HandleGetDashboard360Response as the callback. On success the callback parses the JSON into an
 * EDashboard360Container and hands it to BindDashboardData. BindDashboardData then creates the
 * progress and score gauges, budget and risk pie charts, and the KPI bar chart, mirroring column
 * positions for Arabic.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.SfChart.XForms;
using calronor.Models;
using calronor.Utils;
using calronor.Resx;

namespace calronor.Pages.StrategicPlanning
{
	public partial class StrategicItemDashboard360 : ContentPage
    {
        public StrategicItemDashboard360()
		{
			// This creates the named XAML elements that BindDashboardData fills (stackPageTitle,
			// grdProgressAndRiskKPIScore, grdBudget, RiskPerPriorityPanel, kpiScorePerItemPanel),
			// so it must run before any data is bound.
			InitializeComponent ();
		}

        /// <summary>
        /// Every case shares one callback, so all six item types must return the same JSON shape.
        /// Only the Category case reads associatedItemId. An item type not listed here makes no
        /// call, so the page stays empty.
        /// </summary>
        public void LoadDashboard(StrategicPlanItemTypeEnum itemType, int itemId,int associatedItemId=0)
        {
            switch (itemType)
            {
                case StrategicPlanItemTypeEnum.Plan:
                    Webservices.GetStrategicPlanDashboard360(itemId, HandleGetDashboard360Response);              
                    break;
                case StrategicPlanItemTypeEnum.Theme:
                    Webservices.GetSWOTSecondLastLevelInstanceDashboard360(itemId, HandleGetDashboard360Response);
                    break;
                case StrategicPlanItemTypeEnum.Aim:
                    Webservices.GetSWOTLastLevelInstanceDashboard360(itemId, HandleGetDashboard360Response);
                    break;
                case StrategicPlanItemTypeEnum.Category:
                    // A goal category dashboard needs the associated item's id as well as its own.
                    // Callers that omit the id send the default of 0.
                    Webservices.GetStrategicGoalCategoryDashboard360(itemId,associatedItemId, HandleGetDashboard360Response);
                    break;
                case StrategicPlanItemTypeEnum.Goal:
                    Webservices.GetStrategicGoalDashboard360(itemId, HandleGetDashboard360Response);
                    break;
                case StrategicPlanItemTypeEnum.Project:                   
                      Webservices.GetStrategicProjectDashboard360(itemId, HandleGetDashboard360Response);

                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Only a successful response is bound, and a failure leaves the page unchanged.
        /// isCachedData is never read, so cached and fresh data bind the same way.
        /// </summary>
        void HandleGetDashboard360Response(bool isSuccess, bool isCachedData, string response)
        {
            if (isSuccess)
            {
                EDashboard360Container dashboard360Container = AppUtils.fromJson<EDashboard360Container>(response);
                BindDashboardData(dashboard360Container);
            }
          
        }


        void BindDashboardData(EDashboard360Container data)
        {
            AppUtils.AddPageTitle(stackPageTitle, data.Title,this);
            // All six tiles share one background colour and zero spacing. The two budget tiles
            // also fill horizontally so they split the budget grid's row.
            StackLayout actualProgressStackLayout = new StackLayout() { BackgroundColor = Color.FromHex("#00b0ea"),Spacing=0 };
            StackLayout targetProgressStackLayout = new StackLayout() { BackgroundColor = Color.FromHex("#00b0ea"), Spacing = 0 };
            StackLayout riskScoreStackLayout = new StackLayout() { BackgroundColor = Color.FromHex("#00b0ea"), Spacing = 0 };
            StackLayout kpiScoreStackLayout = new StackLayout() { BackgroundColor = Color.FromHex("#00b0ea"), Spacing = 0 };
            StackLayout totalBudgetStackLayout = new StackLayout() { BackgroundColor = Color.FromHex("#00b0ea"), Spacing = 0,HorizontalOptions=LayoutOptions.FillAndExpand };
            StackLayout currentYearBudgetStackLayout = new StackLayout() { BackgroundColor = Color.FromHex("#00b0ea"), Spacing = 0, HorizontalOptions = LayoutOptions.FillAndExpand };
            // The actual-progress gauge is red (#b94a48) when it lags the planned value and green
            // otherwise. For example, planned 60 and actual 45 gives red, while 60 and 60 gives
            // green because the test is strictly greater-than.
            RadialGaugeDataContainer actualProgressContainer = new RadialGaugeDataContainer
            { Value = (double)data.ActualProgress, Symbol=" %",RadialColor=data.PlannedProgress>data.ActualProgress? Color.FromHex("#b94a48") : Color.FromHex("#5cb85c")};
            RadialGaugeDataContainer targetProgressContainer = new RadialGaugeDataContainer
            { Value = (double)data.PlannedProgress, Symbol = " %", RadialColor = Color.FromHex("#5cb85c") };
            // The risk and KPI gauges are capped at 10 through MaxValue, and each picks its colour
            // from its own score. The progress gauges set no MaxValue.
            RadialGaugeDataContainer riskScoreContainer = new RadialGaugeDataContainer { Value = (double)data.RiskScore,RadialColor=AppUtils.GetRiskScoreColor((double)data.RiskScore),MaxValue=10 };
            RadialGaugeDataContainer kpiScoreContainer = new RadialGaugeDataContainer
            { Value = (double)data.KPIScore, RadialColor = AppUtils.GetKPIScoreColor((double)data.KPIScore), MaxValue = 10 };
            AppUtils.PerformLoadDoughnutChart(actualProgressStackLayout, AppResources.actual_progress, actualProgressContainer);
            AppUtils.PerformLoadDoughnutChart(targetProgressStackLayout, AppResources.target_progress, targetProgressContainer);
            AppUtils.PerformLoadDoughnutChart(riskScoreStackLayout, AppResources.risk_score, riskScoreContainer);
            AppUtils.PerformLoadDoughnutChart(kpiScoreStackLayout, AppResources.kpi_score, kpiScoreContainer);
            // Grid.Children.Add takes the column before the row. Swapping columns 0 and 1 for
            // Arabic keeps actual progress, risk score and total budget as the first tile in
            // right-to-left reading order.
            if (DataManager.IsArabic)
            {
                grdProgressAndRiskKPIScore.Children.Add(actualProgressStackLayout, 1, 0);
                grdProgressAndRiskKPIScore.Children.Add(targetProgressStackLayout, 0, 0);
                grdProgressAndRiskKPIScore.Children.Add(riskScoreStackLayout, 1, 1);
                grdProgressAndRiskKPIScore.Children.Add(kpiScoreStackLayout, 0, 1);
                grdBudget.Children.Add(totalBudgetStackLayout, 1, 0);
                grdBudget.Children.Add(currentYearBudgetStackLayout, 0, 0);
            }
            else
            {
                grdProgressAndRiskKPIScore.Children.Add(actualProgressStackLayout, 0, 0);
                grdProgressAndRiskKPIScore.Children.Add(targetProgressStackLayout, 1, 0);
                grdProgressAndRiskKPIScore.Children.Add(riskScoreStackLayout, 0, 1);
                grdProgressAndRiskKPIScore.Children.Add(kpiScoreStackLayout, 1, 1);
                grdBudget.Children.Add(totalBudgetStackLayout, 0, 0);
                grdBudget.Children.Add(currentYearBudgetStackLayout, 1, 0);
            }
            // Each budget pie has two slices: spent, and approved minus spent. For example,
            // approved 100000 and spent 30000 gives slices of 30000 and 70000.
            List<PieChartDataContainer> totalBudgetData = new List<PieChartDataContainer>() { new PieChartDataContainer { Value = (double)data.TotalSpentBudget, ArabicKey = AppResources.spent_budget,EnglishKey=AppResources.spent_budget },
                                                                                          new PieChartDataContainer { Value = (double)(data.TotalApprovedBudget-data.TotalSpentBudget), ArabicKey = AppResources.remaining,EnglishKey=AppResources.remaining } };
            List<PieChartDataContainer> currentYearBudgetData = new List<PieChartDataContainer>() { new PieChartDataContainer { Value = (double)data.YearlySpentBudget, ArabicKey = AppResources.spent_budget,EnglishKey=AppResources.spent_budget },
                                                                                          new PieChartDataContainer { Value = (double)(data.YearlyApprovedBudget-data.YearlySpentBudget), ArabicKey = AppResources.remaining,EnglishKey=AppResources.remaining } };
            // Colours match slices by index, so spent is red and remaining is green, in both
            // budget charts.
            List<Color> budgetColor = new List<Color>() { Color.Red, Color.Green };
            // ExplodeIndex 0 pulls out the spent slice. The legend shows each value formatted as
            // "#,0", so 70000 appears as 70,000. Both budget charts share this one customization
            // object.
            PieChartCustomization budgetPieChartCustomization = new PieChartCustomization() { LegendDockType = LegendPlacement.Right, AddValueToLegendKey = true, ExplodeIndex = 0,HideLegend=false,ValueFormatInLegend=Constants.NumberWithZeroDecimalsFormat };
            AppUtils.PerformLoadPieChart(totalBudgetStackLayout, AppResources.TotalBudget, totalBudgetData, budgetColor, budgetPieChartCustomization);
            AppUtils.PerformLoadPieChart(currentYearBudgetStackLayout, AppResources.CurrentYearBudget, currentYearBudgetData, budgetColor, budgetPieChartCustomization);
            // The risk pie passes null for its colours, so colour choice is left to
            // PerformLoadPieChart. Its legend shows names only, placed below the chart.
            PieChartCustomization riskPerPriorityPieChartCustomization = new PieChartCustomization() { LegendDockType = LegendPlacement.Bottom, AddValueToLegendKey = false, ExplodeIndex = -1, HideLegend = false };
            AppUtils.PerformLoadPieChart(RiskPerPriorityPanel, AppResources.risk_per_priority_dashboard, data.RisksPerPriority, null, riskPerPriorityPieChartCustomization);
            // Colours are added in the same order as KPIScorePerItem, so bar i gets colors[i] from
            // its own score. Each item is also tagged as KPI before charting.
            List<Color> colors = new List<Color>();
            foreach (var item in data.KPIScorePerItem)
            {
                item.ItemType = BarChartDataContinerItemTypeEnum.KPI;
                colors.Add(AppUtils.GetKPIScoreColor(item.Value));
            }
            AppUtils.PerformLoadBarChart(kpiScorePerItemPanel, AppResources.kpi_score, data.KPIScorePerItem, colors);
        }

       
    }
}
