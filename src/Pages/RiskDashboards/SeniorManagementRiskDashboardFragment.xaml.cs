/*
 * Fills a senior-management risk dashboard with six charts, each loaded by its own web-service
 * call issued from the constructor. Every request carries ShowAll and the current user's account
 * ID, and the last four also restrict results to open risks. The callbacks run independently, in
 * whatever order the replies arrive, and each fills only its own panel. A failed call therefore
 * leaves just that panel unfilled. The charts are two doughnuts for efficiency and commitment, two
 * bar charts for risks per score and per goal, and two pie charts for risks per category and per
 * priority.
 */
using System.Runtime.CompilerServices;
using Syncfusion.SfChart.XForms;
using calronor.Models;
using calronor.Pages.RiskDashboards;
using calronor.Resx;
using calronor.Utils;
using Xamarin.Forms;

namespace calronor.Pages.RiskDashboards
{
	public partial class SeniorManagementRiskDashboardFragment : ContentPage
	{
		public SeniorManagementRiskDashboardFragment()
		{
			InitializeComponent();

			Title = AppResources.senior_management_monitoring_panel;
			// Read once and reused for all six requests.
			int CurrentUserAccountID = DataManager.CurrentUserAccount.UserAccountId;

			// Charts
			Webservices.getTotalRiskManagementEfficiency(new RiskReportsSearchParam()
			{
				ShowAll = true,
				CurrentUserAccountID = CurrentUserAccountID
			} , (isSuccess, isCachedData, response) =>
			{
				if (isSuccess)
				{
					AppUtils.LoadDoughnutChart( TotalRiskManagementEfficiencyPanel , AppResources.total_risk_management_efficiency , response );
				}
			});
			Webservices.getTotalRiskManagementCommitmentDashboard(new RiskReportsSearchParam()
			{
				ShowAll = true,
				CurrentUserAccountID = CurrentUserAccountID
			} , (isSuccess, isCachedData, response) =>
			{
				if (isSuccess)
				{
					AppUtils.LoadDoughnutChart( TotalRiskManagementCommitmentPanel , AppResources.total_risk_management_commitment_dashboard , response );
				}
			});
			// From here on each request adds RiskStatusID OPEN, so these four charts count only
			// open risks.
			Webservices.getRiskPerRiskScoreDashboard(new RiskReportsSearchParam()
			{
				ShowAll = true,
				CurrentUserAccountID = CurrentUserAccountID,
				RiskStatusID = (int)RiskStatusEnum.OPEN
			} , (isSuccess, isCachedData, response) =>
			{
				if (isSuccess)
				{
					AppUtils.LoadBarChart( RiskPerScorePanel , AppResources.risk_per_risk_score_dashboard , response , false , 10);
				}
			});
			Webservices.getRiskPerGoalDashboard(new RiskReportsSearchParam()
			{
				ShowAll = true,
				CurrentUserAccountID = CurrentUserAccountID,
				RiskStatusID = (int)RiskStatusEnum.OPEN
			} , (isSuccess, isCachedData, response) =>
			{
				if (isSuccess)
				{
					AppUtils.LoadBarChart( RiskPerGoalPanel , AppResources.risk_per_goal_dashboard , response , true , 10);
				}
			});
			Webservices.getRiskPerCategoryDashboard(new RiskReportsSearchParam()
			{
				ShowAll = true,
				CurrentUserAccountID = CurrentUserAccountID,
				RiskStatusID = (int)RiskStatusEnum.OPEN
			} , (isSuccess, isCachedData, response) =>
			{
				if (isSuccess)
				{
					// Docks the legend on the left and appends each slice's value to its legend
					// key; the priority chart below uses the same settings.
					PieChartCustomization pieChartCustomization = new PieChartCustomization()
					{
						AddValueToLegendKey = true,
						HideLegend = false,
						LegendDockType = Syncfusion.SfChart.XForms.LegendPlacement.Left
					};
					AppUtils.LoadPieChart( RiskPerCategoryPanel , AppResources.risk_per_category_dashboard , response , pieChartCustomization );
				}
			});
			Webservices.getRiskPerPriorityDashboard(new RiskReportsSearchParam()
			{
				ShowAll = true,
				CurrentUserAccountID = CurrentUserAccountID,
				RiskStatusID = (int)RiskStatusEnum.OPEN
			} , (isSuccess, isCachedData, response) =>
			{
				if (isSuccess)
				{
					PieChartCustomization pieChartCustomization = new PieChartCustomization()
					{
						AddValueToLegendKey = true,
						HideLegend = false,
						LegendDockType = Syncfusion.SfChart.XForms.LegendPlacement.Left
					};
					AppUtils.LoadPieChart( RiskPerPriorityPanel , AppResources.risk_per_priority_dashboard , response , pieChartCustomization );
				}
			});
		}
	}
}
