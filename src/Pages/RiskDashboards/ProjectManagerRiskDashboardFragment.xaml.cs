/*
 * Builds a dashboard of open risks for the signed-in user as project manager: a bar chart of risks
 * per project, and pie charts of risks per priority and per status. One search parameter object
 * filters all three web service calls. Each call has its own callback, which draws its chart into
 * a panel from the XAML only when that request succeeds, so a failed call leaves just its own
 * panel unfilled.
 */
using Syncfusion.SfChart.XForms;
using Syncfusion.SfGauge.XForms;
using System.Net.Http;
using calronor.Models;
using calronor.Resx;
using calronor.Utils;
using Xamarin.Forms;

namespace calronor.Pages.RiskDashboards
{
    public partial class ProjectManagerRiskDashboardFragment : ContentPage
    {
        public ProjectManagerRiskDashboardFragment()
        {
            InitializeComponent();

            Title = AppResources.project_manager_monitoring_panel;

            // The same account ID is set both as the current user and as the project manager, so
            // the query is scoped to this user in both roles and limited to open risks.
            int userAccountId = DataManager.CurrentUserAccount.UserAccountId;

            RiskReportsSearchParam param = new RiskReportsSearchParam
            {
                CurrentUserAccountID = userAccountId,
                ProjectManagerUserAccountID = userAccountId,
                RiskStatusID = (int)RiskStatusEnum.OPEN
            };

            // isCachedData is not read here, so a successful response is drawn the same way
            // whether it is cached or fresh.
            Webservices.getRiskPerProjectDashboard(param, new Webservices.ResponseDelegate((isSuccess, isCachedData, response) =>
            {
                if (isSuccess)
                {
                    AppUtils.LoadBarChart(RiskPerProjectPanel, AppResources.risk_per_project_dashboard, response, true, 15);
                }
            }));

            Webservices.getRiskPerPriorityDashboard(param, new Webservices.ResponseDelegate((isSuccess, isCachedData, response) =>
            {
                if (isSuccess)
                {
                    // Both pie charts use identical settings: the legend is shown and docked on
                    // the right, with each slice's value added to its legend key.
                    PieChartCustomization pieChartCustomization = new PieChartCustomization
                    {
                        AddValueToLegendKey = true,
                        HideLegend = false,
                        LegendDockType = LegendPlacement.Right
                    };

                    AppUtils.LoadPieChart(RiskPerPriorityPanel, AppResources.risk_per_priority_dashboard, response, pieChartCustomization);
                }
            }));

            Webservices.getRiskPerStatusDashboard(param, new Webservices.ResponseDelegate((isSuccess, isCachedData, response) =>
            {
                if (isSuccess)
                {
                    PieChartCustomization pieChartCustomization = new PieChartCustomization
                    {
                        AddValueToLegendKey = true,
                        HideLegend = false,
                        LegendDockType = LegendPlacement.Right
                    };

                    AppUtils.LoadPieChart(RiskPerStatusPanel, AppResources.risk_per_status_dashboard, response, pieChartCustomization);
                }
            }));
        }
    }
}
