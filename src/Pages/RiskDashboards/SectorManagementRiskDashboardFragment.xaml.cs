/*
 * Builds the sector manager's dashboard for the sector stored on the current user account. It
 * shows doughnut charts for total efficiency and commitment, a bar chart of risks per project and
 * a pie chart of risks per priority. The flow matches the risk manager page, but the filter uses
 * SectorID instead of the user ID. Each chart is drawn in its own callback only when its call
 * succeeds.
 */
using System.Net.Http;
using calronor.Models;
using calronor.Resx;
using calronor.Utils;
using Xamarin.Forms;

namespace calronor.Pages.RiskDashboards
{
    public partial class SectorManagementRiskDashboardFragment : ContentPage
    {
        public SectorManagementRiskDashboardFragment()
        {
            InitializeComponent();

            Title = AppResources.sector_manager_monitoring_panel;

            // Unlike the other two dashboards, no CurrentUserAccountID is set here. The only
            // scoping is the sector taken from the account, and the two summary charts get no
            // status filter.
            RiskReportsSearchParam param = new RiskReportsSearchParam
            {
                SectorID = DataManager.CurrentUserAccount.SectorID,
                ShowAll = true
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

            // A new instance keeps the two calls above on their status-free filter. SectorID and
            // ShowAll are repeated because this object starts with default values.
            param = new RiskReportsSearchParam
            {
                SectorID = DataManager.CurrentUserAccount.SectorID,
                ShowAll = true,
                RiskStatusID = (int)RiskStatusEnum.OPEN
            };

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
