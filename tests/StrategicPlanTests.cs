/*
 * Plan details by levels and by balanced scorecards, an item's 360 dashboard, KPI readings and
 * the plan dashboard, then the KPI readings' dates for each calculation frequency.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using calronor.Pages.StrategicPlanning;
using calronor.Resx;
using Xunit;

namespace calronor.Tests
{
    /// <summary>
    /// Expected figures are the text the app shows, with thousands separators and trimmed decimals,
    /// and they come from the test server's plan data.
    /// </summary>
    public class StrategicPlanTests : AppTest
    {
        /// <summary>The screen from the line with the text to the next list row.</summary>
        static string Row(string screen, string name)
        {
            // An ordinal search finds the first label with exactly this text. On failure, the
            // message carries the whole screen so the missing row can be seen.
            int at = screen.IndexOf($"label \"{name}\"", StringComparison.Ordinal);
            Assert.True(at >= 0, $"no row \"{name}\" on the screen:\n{screen}");
            // The row runs up to the next " row " marker, or to the end of the screen for the last
            // row, so Figures sees only this row's labels.
            int next = screen.IndexOf(" row ", at, StringComparison.Ordinal);
            return next < 0 ? screen.Substring(at) : screen.Substring(at, next - at);
        }

        /// <summary>Progress actual -> planned, risk score, budget spent -> approved and KPI score, as a row shows them.</summary>
        static void Figures(string row, params string[] values)
        {
            // The regex collects every quoted label text in the row. Skip(1) drops the name label
            // that Row started at. For "Online portal" the labels are the name, 55, 65, 7, 630,000
            // and 1,000,000, which leaves five values to compare in order.
            Assert.Equal(values, Regex.Matches(row, "label \"([^\"]*)\"").Select(m => m.Groups[1].Value).Skip(1));
        }

        /// <summary>
        /// Opens the strategic planning menu, taps the plan icon and then the display icon named by
        /// its image file. It returns the screen that display shows.
        /// </summary>
        string PlanDetails(string display)
        {
            Open(AppResources.StrategicPlanning);
            Tap("ic_strategic_plan.png [tap]");
            return Tap($"{display}.png [tap]");
        }

        /// <summary>
        /// Opens the plan by levels and taps the dashboard icon given alongside the Service
        /// Excellence row label.
        /// </summary>
        string ThemeDashboard()
        {
            PlanDetails("flow_chart-128");
            return Tap("ic_dashboard.png [tap]", "label \"Service Excellence\"");
        }

        /// <summary>
        /// The invariant culture keeps the expected day/month/year text the same on any machine.
        /// </summary>
        static string D(DateTime date) => date.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);

        /// <summary>
        /// This is the text of a date picker showing the given date.
        /// </summary>
        static string Day(DateTime date) => "date picker " + D(date);

        [Fact]
        public void PlanDetails_ByLevelsDownToProjects_AndByScorecardCategories()
        {
            // While the web service fails, the plan's page stays usable.
            SignIn();
            // With the service unreachable, the plan page still opens with no control disabled.
            Settings.WebServiceAddress = Address + "/down";
            var screen = PlanDetails("flow_chart-128");
            Hides(screen, "(disabled)");
            Run("back");
            Settings.WebServiceAddress = Address + "/api";

            // Once the address is restored, tapping the display again loads the figures.
            screen = Tap("flow_chart-128.png [tap]");
            Assert.IsType<CurrentStrategicPlanDetails>(Phone.CurrentPage);
            // The Themes heading lies between the plan row and the first theme row, so it ends up
            // as the last label of the plan row. The plan's progress, 50.94 and 53.75, equals the
            // mean of the two themes ((71.88 + 30) / 2). Its budgets equal their sums (1,313,000 +
            // 210,000 = 1,523,000).
            Figures(Row(screen, $"{AppResources.strategic_plan} : Corporate Strategic Plan"),
                "50.94", "53.75", "5.2", "1,523,000", "3,100,000", "8.62", AppResources.Themes);
            Figures(Row(screen, "Service Excellence"), "71.88", "77.5", "4.51", "1,313,000", "2,100,000", "9.12");
            Figures(Row(screen, "Sustainable Growth"), "30", "30", "10", "210,000", "1,000,000", "6.11");

            screen = Tap("label \"Service Excellence\"");
            Shows(screen, $"label \"{AppResources.Theme} : Service Excellence\"", $"label \"{AppResources.Aims}\"", "list (2 rows)");
            Figures(Row(screen, "Customer satisfaction"), "70", "80", "4.8", "350,000", "400,000", "9.4");

            // The list icon opens the child items as the row does.
            screen = Tap("ic_list_128.png [tap]", "label \"Digital services\"");
            Shows(screen, $"label \"{AppResources.Aim} : Digital services\"", $"label \"{AppResources.goals}\"", "list (2 rows)");
            Figures(Row(screen, "Build staff digital skills"), "100", "100", "0.8", "213,000", "200,000", "8.98");

            screen = Tap("label \"Launch the online services portal\"");
            Shows(screen, $"label \"{AppResources.Goal} : Launch the online services portal\"", $"label \"{AppResources.projects}\"", "list (2 rows)");
            // A project has no KPI score.
            Figures(Row(screen, "Online portal"), "55", "65", "7", "630,000", "1,000,000");
            Figures(Row(screen, "Mobile application"), "40", "35", "3.6", "120,000", "500,000");
            // A project has no child items: neither its row nor a list icon opens a page.
            Hides(Row(screen, "Online portal"), "ic_list_128.png");
            // Tapping a project row leaves the goal page in place.
            screen = Tap("label \"Online portal\"");
            Shows(screen, $"label \"{AppResources.Goal} : Launch the online services portal\"");

            // Four backs undo the goal, aim, theme and details pages, returning to the plan page
            // with its display icons.
            for (int i = 0; i < 4; i++)
                Run("back");
            // The square icon opens the scorecard view, which has four category rows.
            screen = Tap("squareshape-128.png [tap]");
            Shows(screen, $"label \"{AppResources.categories}\"", "list (4 rows)");
            Figures(Row(screen, "Learning and growth"), "100", "100", "0.8", "213,000", "200,000", "8.98");
            screen = Tap("label \"Internal processes\"");
            Shows(screen, $"label \"{AppResources.GoalsCategory} : Internal processes\"", "list (1 row)");
            // Under its category, the goal shows the figures of its two projects combined: a mean
            // progress of 47.5 from 55 and 40, and 750,000 spent of 1,500,000.
            Figures(Row(screen, "Launch the online services portal"), "47.5", "50", "5.3", "750,000", "1,500,000", "8.86");
            screen = Tap("label \"Launch the online services portal\"");
            Shows(screen, "label \"Online portal\"", "label \"Mobile application\"");
        }

        [Fact]
        public void ItemDashboard360_GaugesBudgetsRisksAndKPIs()
        {
            var screen = ThemeDashboard();
            Assert.IsType<StrategicItemDashboard360>(Phone.CurrentPage);
            Shows(screen, "label \"Service Excellence\"");
            // The remaining share is 100 minus the actual progress: 100 - 71.88 = 28.12.
            Shows(Chart(screen, AppResources.actual_progress), "Actual Progress = 71.88", "Remaining = 28.12", "label \"71.88 %\"");
            Shows(Chart(screen, AppResources.target_progress), "Target Progress = 77.5", "label \"77.5 %\"");
            Shows(Chart(screen, AppResources.risk_score), "Risk Score = 4.51", "label \"4.51\"");
            Shows(Chart(screen, AppResources.kpi_score), "doughnut series", "KPI Score = 9.12", "label \"9.12\"");
            // The remaining total budget is the approved budget less the spent budget: 2,100,000 -
            // 1,313,000 = 787,000.
            Shows(Chart(screen, AppResources.TotalBudget), "Spent Budget (1,313,000) = 1313000", "Remaining (787,000) = 787000");
            // Spent plus remaining for the current year, 555,000 + 575,000, gives the 1,130,000
            // that the plan dashboard shows for this theme.
            Shows(Chart(screen, AppResources.CurrentYearBudget), "Spent Budget (555,000) = 555000", "Remaining (575,000) = 575000");
            // The counts per priority add up to 7 risks for the theme.
            Shows(Chart(screen, AppResources.risk_per_priority_dashboard), "Extreme = 1", "High = 3", "Moderate = 1", "Low = 1", "Trivial = 1");
            // The search starts at the first column series, so only the KPI column chart is
            // checked. Each bar there is tappable.
            Shows(screen.Substring(screen.IndexOf("column series", StringComparison.Ordinal)), $"column series \"{AppResources.kpi_score}\"",
                "Share of online transactions (%) = 8.86 [tap]", "Training hours per employee = 9 [tap]", "Employee engagement score = 8.96 [tap]",
                "Customer satisfaction index = 9.2 [tap]", "Calls answered within 30 seconds (%) = 9.6 [tap]");
        }

        [Fact]
        public void KPIReadings_DatesByFrequency_ReadingsChart_AndADateChangeReloads()
        {
            ThemeDashboard();
            var screen = Tap("Share of online transactions (%) = 8.86 [tap]");
            Assert.IsType<KPIReadingDashboard>(Phone.CurrentPage);
            // This monthly KPI opens with a range from three months ago to today.
            Shows(screen, "Share of online transactions (%)", Day(DateTime.Today.AddMonths(-3)), Day(DateTime.Today));
            var values = Chart(screen, "");
            Shows(values, "line series \"Value\"", "line series \"Target\"",
                $"{D(DateTime.Today.AddMonths(-3))} = 47", $"{D(DateTime.Today)} = 62", $"{D(DateTime.Today)} = 70");
            // The reading of 40 falls before the default start date, so it is left out.
            Hides(values, " = 40");

            // Moving the start date back to five months reloads the chart. The readings 36 and 40
            // now appear, and the old start date no longer shows.
            screen = Do("date", Day(DateTime.Today.AddMonths(-3)), D(DateTime.Today.AddMonths(-5)));
            Shows(Chart(screen, ""), $"{D(DateTime.Today.AddMonths(-5))} = 36", $"{D(DateTime.Today.AddMonths(-4))} = 40");
            Hides(screen, Day(DateTime.Today.AddMonths(-3)));
        }

        [Fact]
        public void KPIReadings_StartDate_DailyWeekAgo_Weekly3Weeks_Monthly3Months_QuarterlyAYear_HalfYearly2Years_Yearly3Years()
        {
            ThemeDashboard();
            foreach (var (kpi, from) in new[] {
                ("Calls answered within 30 seconds (%)", DateTime.Today.AddDays(-7)),
                ("Training hours per employee", DateTime.Today.AddDays(-21)),
                ("Share of online transactions (%)", DateTime.Today.AddMonths(-3)),
                ("Customer satisfaction index", DateTime.Today.AddYears(-1)),
                ("Employee engagement score", DateTime.Today.AddYears(-2)) })
            {
                // The bar is named without its value, so the tap does not depend on the KPI score.
                var screen = Tap(kpi + " = ");
                Shows(screen, $"\" {kpi} \"", Day(from), Day(DateTime.Today));
                // Going back returns to the theme dashboard for the next KPI.
                Run("back");
            }

            // Back on the plan by levels, the yearly KPI is reached through the Sustainable Growth
            // dashboard, and its range starts three years ago.
            Run("back");
            Tap("ic_dashboard.png [tap]", "label \"Sustainable Growth\"");
            Shows(Tap("Cost savings (thousands) = "), Day(DateTime.Today.AddYears(-3)), Day(DateTime.Today));
        }

        [Fact]
        public void PlanDashboard_EachTabLoadsItsFourCharts()
        {
            Open(AppResources.StrategicPlanning);
            var screen = Tap("ic_dashboard.png [tap]");
            Assert.IsType<StrategicPlanDashboard>(Phone.CurrentPage);
            var spi = $"{AppResources.actual_progress} / {AppResources.target_progress}";
            var budget = $"{AppResources.spent_budget} / {AppResources.approved_budget}";
            // The progress chart carries both actual and target values for each item. Service
            // Excellence shows 71.88 and 77.5, the same values as its 360 gauges.
            Shows(Chart(screen, spi), "Service Excellence = 71.88", "Sustainable Growth = 30", "Service Excellence = 77.5");
            // This tab's budget values for Service Excellence are the current year's: 555,000
            // spent of 1,130,000.
            Shows(Chart(screen, budget), "Service Excellence = 555000", "Service Excellence = 1130000");
            Shows(Chart(screen, AppResources.risk_score), "Service Excellence = 4.51", "Sustainable Growth = 10");
            Shows(Chart(screen, AppResources.kpi_score), "Service Excellence = 9.12", "Sustainable Growth = 6.11");

            // The level 2 icon switches every chart to aims, so no theme name remains on the
            // screen.
            screen = Tap("flow_chart-48-Level-2.png [tap]");
            Shows(Chart(screen, spi), "Digital services = 73.75", "Customer satisfaction = 80", "Financial sustainability = 30");
            Shows(Chart(screen, budget), "Digital services = 465000", "Digital services = 980000");
            Shows(Chart(screen, AppResources.risk_score), "Customer satisfaction = 4.8");
            Shows(Chart(screen, AppResources.kpi_score), "Digital services = 8.94");
            Hides(screen, "Service Excellence");

            // The square icon switches the charts to scorecard categories, and the target icon
            // switches them to goals.
            screen = Tap("squareshape-128.png [tap]");
            Shows(Chart(screen, spi), "Internal processes = 47.5", "Learning and growth = 100");
            Shows(Chart(screen, budget), "Customer = 90000", "Learning and growth = 80000");
            Shows(Chart(screen, AppResources.risk_score), "Financial = 10");
            Shows(Chart(screen, AppResources.kpi_score), "Learning and growth = 8.98");

            screen = Tap("target-48.png [tap]");
            Shows(Chart(screen, spi), "Launch the online services portal = 47.5", "Build staff digital skills = 100");
            Shows(Chart(screen, budget), "Cut operating costs by 10% = 210000", "Cut operating costs by 10% = 500000");
            Shows(Chart(screen, AppResources.risk_score), "Launch the online services portal = 5.3");
            Shows(Chart(screen, AppResources.kpi_score), "Raise customer satisfaction to 85% = 9.4");
        }
    }
}
