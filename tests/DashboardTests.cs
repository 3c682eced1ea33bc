/*
 * System notifications, the risk dashboards' home page and its four dashboards, each
 * chart filled with the values the web service computes from data.json.
 */
using System.Linq;
using System.Text.RegularExpressions;
using calronor.Pages.RiskDashboards;
using calronor.Resx;
using Xunit;

namespace calronor.Tests
{
    /// <summary>
    /// Signs in, opens the system notifications page or the risk dashboard home page, and reads the
    /// rendered screen. Chart cuts the screen from one chart's title to the next chart, so each
    /// Shows checks only that chart's series type and "name = value" lines. The expected numbers
    /// are what the stub server computes from data.json for the signed-in user, so the per-chart
    /// counts of the same risks add up to the same totals. The privileges stored at sign-in decide
    /// which dashboard images are enabled, and a disabled one refuses the tap.
    /// </summary>
    public class DashboardTests : AppTest
    {
        /// <summary>
        /// Opens the risk dashboard home as the user, signing in when nobody is, and taps a
        /// dashboard image by its resource name; returns the screen after the tap.
        /// </summary>
        string Dashboard(string image, string user = "admin")
        {
            Open(Risk("RiskDashboard"), user);
            return Tap($"image calronor.Resources.{image}.png [tap]");
        }

        /// <summary>
        /// A doughnut segment renders as its title and value, e.g. the efficiency chart at 50 gives
        /// "&lt;title&gt; = 50".
        /// </summary>
        static string Doughnut(string title, string value) => $"{title} = {value}";

        [Fact]
        public void SystemNotifications_OneButtonPerTypeWithItsCount_EachListsItsAlerts()
        {
            var screen = Open(AppResources.system_notifications);
            // The regex pairs each image button with the count label on the next numbered line,
            // e.g. the ic_goal image followed by label "2" yields "ic_goal 2".
            var buttons = Regex.Matches(screen, "image calronor.Resources.([\\w.]+)\\.png\\s+\\d+\\.\\s+label \"(\\d+)\"")
                .Select(m => m.Groups[1].Value + " " + m.Groups[2].Value);
            // The order is the screen's order; two types share the Shield_Red image and two the
            // Budget image, and the 11 on the first button is the length of its full list.
            Assert.Equal(new[] { "ic_notification_48 11", "ic_goal 2", "projectplan 2", "ic_gauge_48 1", "Budget 1", "Shield_Red 2", "Shield_Red 2", "Budget 1" }, buttons);

            // Tapping a type's image lists its alerts; the project alerts compare actual with
            // planned progress.
            screen = Tap("image calronor.Resources.projectplan.png");
            Shows(screen, "list (2 rows)", "label \"Project \"Online portal\": actual progress 55% is below the planned 65%\"",
                "label \"Project \"Call center upgrade\": actual progress 70% is below the planned 80%\"");

            screen = Tap("image calronor.Resources.ic_notification_48.png");
            Shows(screen, "list (11 rows)", "label \"Goal \"Cut operating costs by 10%\": KPI score 6.11 is below 7\"");
        }

        [Fact]
        public void RiskDashboards_EachEnabledOnlyWithItsPrivilege()
        {
            // The manager may see the project manager and sector manager dashboards only.
            Open(Risk("RiskDashboard"), "manager");
            var screen = Screen;
            // Dashboards the manager lacks a privilege for render their images disabled, and the
            // two allowed ones do not.
            Shows(screen, "ic_risk_manager.png [tap] (disabled)", "ic_senior_management.png [tap] (disabled)");
            Hides(screen, "ic_project_manager.png [tap] (disabled)", "ic_sector_manager.png [tap] (disabled)");
            // The device refuses a tap on a disabled element with CommandException, so the page
            // can't be reached at all.
            Assert.Throws<Device.CommandException>(() => Tap("ic_risk_manager.png"));

            screen = Tap("ic_sector_manager.png");
            Assert.IsType<SectorManagementRiskDashboardFragment>(Phone.CurrentPage);
        }

        [Fact]
        public void ProjectManagerDashboard_OpenRisksOfTheUsersProjects()
        {
            var screen = Dashboard("ic_project_manager");
            Assert.Equal(AppResources.project_manager_monitoring_panel, Phone.CurrentPage.Title);
            // Only open risks of the user's projects count: 2 + 1 = 3, so the priority chart (2 +
            // 1) and the status chart (3) add to 3 too.
            Shows(Chart(screen, AppResources.risk_per_project_dashboard), "bar series", "Online portal = 2", "Energy efficiency program = 1");
            // Pie labels carry the count in parentheses as well as in the value.
            Shows(Chart(screen, AppResources.risk_per_priority_dashboard), "pie series", "Extreme (2) = 2", "High (1) = 1");
            Shows(Chart(screen, AppResources.risk_per_status_dashboard), "pie series", "Open (3) = 3");
        }

        [Fact]
        public void RiskManagerDashboard_AllRisks()
        {
            var screen = Dashboard("ic_risk_manager");
            Assert.Equal(AppResources.risk_manager_monitoring_panel, Phone.CurrentPage.Title);
            // Efficiency 50 plus Remaining 50 make 100, and the centre label repeats the percent.
            Shows(Chart(screen, AppResources.total_risk_management_efficiency),
                Doughnut(AppResources.total_risk_management_efficiency, "50"), "Remaining = 50", "label \"50 %\"");
            Shows(Chart(screen, AppResources.total_risk_management_commitment_dashboard),
                Doughnut(AppResources.total_risk_management_commitment_dashboard, "50"), "label \"50 %\"");
            var scores = Chart(screen, AppResources.risk_per_risk_score_dashboard);
            // Eight score columns of 1 make eight risks, the same total as per sector (4 + 4), per
            // goal (4 + 2 + 1 + 1), per category (3 + 1 + 2 + 2) and per priority (2 + 3 + 1 + 1 +
            // 1).
            Shows(scores, "column series", "0.8 = 1", "2.4 = 1", "4.8 = 1", "6.4 = 1", "10 = 1");
            Assert.Equal(8, Regex.Matches(scores, " = 1").Count);
            Shows(Chart(screen, AppResources.risk_per_sector_dashboard), "bar series", "Planning and Development = 4", "Operations = 4");
            Shows(Chart(screen, AppResources.risk_per_goal_dashboard), "bar series", "Launch the online services portal = 4",
                "Raise customer satisfaction to 85% = 2", "Cut operating costs by 10% = 1", "Build staff digital skills = 1");
            Shows(Chart(screen, AppResources.risk_per_category_dashboard), "pie series", "Technical (3) = 3", "Financial (1) = 1",
                "Operational (2) = 2", "Human resources (2) = 2");
            Shows(Chart(screen, AppResources.risk_per_priority_dashboard), "Extreme (2) = 2", "High (3) = 3", "Moderate (1) = 1", "Low (1) = 1", "Trivial (1) = 1");
        }

        [Fact]
        public void SectorManagerDashboard_RisksOfTheUsersSector()
        {
            var screen = Dashboard("ic_sector_manager");
            Assert.Equal(AppResources.sector_manager_monitoring_panel, Phone.CurrentPage.Title);
            // 33.33 and 66.67 add to 100; the values are shown with two decimals.
            Shows(Chart(screen, AppResources.total_risk_management_efficiency),
                Doughnut(AppResources.total_risk_management_efficiency, "33.33"), "Remaining = 66.67", "label \"33.33 %\"");
            Shows(Chart(screen, AppResources.total_risk_management_commitment_dashboard),
                Doughnut(AppResources.total_risk_management_commitment_dashboard, "33.33"));
            // The sector's risks span three projects, 2 + 1 + 1 = 4, the same total as its
            // priority chart.
            Shows(Chart(screen, AppResources.risk_per_project_dashboard), "bar series", "Online portal = 2", "Energy efficiency program = 1", "Training academy = 1");
            Shows(Chart(screen, AppResources.risk_per_priority_dashboard), "Extreme (2) = 2", "High (1) = 1", "Trivial (1) = 1");
            // Nothing of the other sector appears on the screen.
            Hides(screen, "Operations");
        }

        [Fact]
        public void SeniorManagementDashboard_AllRisks()
        {
            var screen = Dashboard("ic_senior_management");
            Assert.Equal(AppResources.senior_management_monitoring_panel, Phone.CurrentPage.Title);
            Shows(Chart(screen, AppResources.total_risk_management_efficiency), Doughnut(AppResources.total_risk_management_efficiency, "50"));
            Shows(Chart(screen, AppResources.total_risk_management_commitment_dashboard), Doughnut(AppResources.total_risk_management_commitment_dashboard, "50"));
            // Senior management sees the same eight risks as the risk manager, but without the
            // per-sector chart.
            Assert.Equal(8, Regex.Matches(Chart(screen, AppResources.risk_per_risk_score_dashboard), " = 1").Count);
            Shows(Chart(screen, AppResources.risk_per_goal_dashboard), "Launch the online services portal = 4", "Raise customer satisfaction to 85% = 2");
            Shows(Chart(screen, AppResources.risk_per_category_dashboard), "Technical (3) = 3", "Human resources (2) = 2");
            Shows(Chart(screen, AppResources.risk_per_priority_dashboard), "Extreme (2) = 2", "High (3) = 3");
            Hides(screen, AppResources.risk_per_sector_dashboard);
        }
    }
}
