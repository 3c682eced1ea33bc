/*
 * Builds the risk manager's dashboard from six web service calls with ShowAll set. It shows
 * doughnut charts for total efficiency and commitment, bar charts per risk score, sector and goal,
 * and pie charts per category and priority. The first two calls use a filter with no status, while
 * the other four use one limited to open risks. Each result is drawn into its own panel in a
 * callback, and only on success, so one failing call does not affect the others.
 */
using System.Net.Http;
using calronor.Models;
using calronor.Resx;
using calronor.Utils;
using Xamarin.Forms;

namespace calronor.Pages.RiskDashboards
{
    public partial class RiskManagerRiskDashboardPage : ContentPage
    {
        public RiskManagerRiskDashboardPage()
        {
            InitializeComponent();
            Title = AppResources.risk_manager_monitoring_panel;

            int userAccountId = DataManager.CurrentUserAccount.UserAccountId;

            // No status is set here, so the efficiency and commitment figures are requested
            // without a status filter.
            RiskReportsSearchParam param = new RiskReportsSearchParam
            {
                ShowAll = true,
                CurrentUserAccountID = userAccountId
            };

            Webservices.getTotalRiskManagementEfficiency(param, new Webservices.ResponseDelegate((isSuccess, isCachedData, response) =>
            {
                if (isSuccess)
                {
                    AppUtils.LoadDoughnutChart(TotalRiskManagementEfficiencyPanel, AppResources.total_risk_management_efficiency, response);
                }
            }));

            Webservices.getTotalRiskManagementCommitmentDashboard(param, new Webservices.ResponseDelegate((isSuccess, isCachedData, response) =>
            {
                if (isSuccess)
                {
                    AppUtils.LoadDoughnutChart(TotalRiskManagementCommitmentPanel, AppResources.total_risk_management_commitment_dashboard, response);
                }
            }));

            // The first two calls were already handed the earlier instance. Assigning a new
            // object, instead of setting RiskStatusID on the old one, therefore leaves their
            // filter unchanged; every call from here on is restricted to open risks.
            param = new RiskReportsSearchParam
            {
                ShowAll = true,
                CurrentUserAccountID = userAccountId,
                RiskStatusID = (int)RiskStatusEnum.OPEN
            };

            Webservices.getRiskPerRiskScoreDashboard(param, new Webservices.ResponseDelegate((isSuccess, isCachedData, response) =>
            {
                if (isSuccess)
                {
                    // The risk-score chart passes false as the boolean argument, while the sector
                    // and goal charts pass true. All three pass 10 as the last argument, where the
                    // project charts on the other dashboards pass 15.
                    AppUtils.LoadBarChart(RiskPerScorePanel, AppResources.risk_per_risk_score_dashboard, response, false, 10);
                }
            }));

            Webservices.getRiskPerSectorDashboard(param, new Webservices.ResponseDelegate((isSuccess, isCachedData, response) =>
            {
                if (isSuccess)
                {
                    AppUtils.LoadBarChart(RiskPerSectorPanel, AppResources.risk_per_sector_dashboard, response, true, 10);
                }
            }));

            Webservices.getRiskPerGoalDashboard(param, new Webservices.ResponseDelegate((isSuccess, isCachedData, response) =>
            {
                if (isSuccess)
                {
                    AppUtils.LoadBarChart(RiskPerGoalPanel, AppResources.risk_per_goal_dashboard, response, true, 10);
                }
            }));

            Webservices.getRiskPerCategoryDashboard(param, new Webservices.ResponseDelegate((isSuccess, isCachedData, response) =>
            {
                if (isSuccess)
                {
                    // The category and priority pies share one set of options: the legend is
                    // docked on the right and values are appended to the legend keys.
                    PieChartCustomization pieChartCustomization = new PieChartCustomization
                    {
                        AddValueToLegendKey = true,
                        HideLegend = false,
                        LegendDockType = Syncfusion.SfChart.XForms.LegendPlacement.Right
                    };

                    AppUtils.LoadPieChart(RiskPerCategoryPanel, AppResources.risk_per_category_dashboard, response, pieChartCustomization);
                }
            }));

            Webservices.getRiskPerPriorityDashboard(param, new Webservices.ResponseDelegate((isSuccess, isCachedData, response) =>
            {
                if (isSuccess)
                {
                    PieChartCustomization pieChartCustomization = new PieChartCustomization
                    {
                        AddValueToLegendKey = true,
                        HideLegend = false,
                        LegendDockType = Syncfusion.SfChart.XForms.LegendPlacement.Right
                    };

                    AppUtils.LoadPieChart(RiskPerPriorityPanel, AppResources.risk_per_priority_dashboard, response, pieChartCustomization);
                }
            }));
        }
    }
}
