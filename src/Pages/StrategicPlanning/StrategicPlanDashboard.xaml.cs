/*
 * Shows a yearly strategic-plan dashboard with four charts (progress, budget, risk score, KPI
 * score) for one of four plan levels, chosen from a row of tappable icons. The constructor builds
 * the icon row and the caption row, then loads the Theme level. Each tap handler stores the chosen
 * level in StrategicPlanItemType, restyles the captions and calls LoadDashboard again.
 * LoadDashboard disables the page and starts four web-service calls for the current year, each
 * with its own callback that clears and redraws one panel; only the KPI callback re-enables the
 * page.
 */
using Newtonsoft.Json;
using Plugin.Settings;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.SfGauge.XForms;
using Syncfusion.SfChart.XForms;
using System.Net.Http;
using calronor.Models;
using calronor.Resx;
using Plugin.Settings.Abstractions;

namespace calronor.Pages.StrategicPlanning
{
    public partial class StrategicPlanDashboard : ContentPage
    {
        /// <summary>
        /// Selected level; it decides which set of four web-service calls LoadDashboard makes. The
        /// constructor starts it at Theme, and each tap handler overwrites it before reloading.
        /// </summary>
        StrategicPlanItemTypeEnum StrategicPlanItemType { get; set; }
        public StrategicPlanDashboard()
        {
            InitializeComponent();
            AppUtils.AddPageTitle(this.pageTitleStackLayout, AppResources.StrategicPlanDashboard, this);

            StrategicPlanItemType = StrategicPlanItemTypeEnum.Theme;

            #region header

            //first level
            var firstLevelImage = new Image();
            // Icons go in columns 0 to 3 of grdLevelImages, in the same order as the captions in
            // grdLevelTexts below, so each icon lines up with its caption.
            AdjustImage(firstLevelImage, "calronor.Resources.flow_chart-48.png");
            this.grdLevelImages.Children.Add(firstLevelImage, 0, 0);
            var firstLevelImageTGR = new TapGestureRecognizer();
            firstLevelImageTGR.NumberOfTapsRequired = 1;
            // Each icon gets its own single-tap recognizer bound to the handler for its level, in
            // the order Theme, Aim, Category, Goal.
            firstLevelImageTGR.Tapped += ImgThemeTab_Tapped;
            firstLevelImage.GestureRecognizers.Add(firstLevelImageTGR);

            //second level
            var secondLevelImage = new Image();
            AdjustImage(secondLevelImage, "calronor.Resources.flow_chart-48-Level-2.png");
            this.grdLevelImages.Children.Add(secondLevelImage, 1, 0);
            var secondLevelImageTGR = new TapGestureRecognizer();
            secondLevelImageTGR.NumberOfTapsRequired = 1;
            secondLevelImageTGR.Tapped += ImgAimTab_Tapped;
            secondLevelImage.GestureRecognizers.Add(secondLevelImageTGR);

            //category level
            var categoryImage = new Image();
            AdjustImage(categoryImage, "calronor.Resources.squareshape-128.png");
            this.grdLevelImages.Children.Add(categoryImage, 2, 0);
            var categoryImageTGR = new TapGestureRecognizer();
            categoryImageTGR.NumberOfTapsRequired = 1;
            categoryImageTGR.Tapped += ImgGoalCategoryTab_Tapped;
            categoryImage.GestureRecognizers.Add(categoryImageTGR);

            //Goal level
            var goalImage = new Image();
            AdjustImage(goalImage, "calronor.Resources.target-48.png");
            this.grdLevelImages.Children.Add(goalImage, 3, 0);
            var goalImageTGR = new TapGestureRecognizer();
            goalImageTGR.NumberOfTapsRequired = 1;
            goalImageTGR.Tapped += ImgGoalTab_Tapped;
            goalImage.GestureRecognizers.Add(goalImageTGR);

          

            // The caption fields are created by their initializers below, which run before this
            // constructor body, so they already exist when they are filled and placed here.
            this.lblTheme.Text = calronor.Resx.AppResources.Themes;
            this.lblTheme.HorizontalTextAlignment = TextAlignment.Center;
            this.grdLevelTexts.Children.Add(this.lblTheme, 0, 0);
            // Every caption starts in the unselected style here; highlighting happens only in the
            // tap handlers.
            AdjustImageLabel(lblTheme);

            this.lblAim.Text = calronor.Resx.AppResources.Aims;
            this.grdLevelTexts.Children.Add(this.lblAim, 1, 0);
            lblAim.HorizontalTextAlignment = TextAlignment.Center;
             AdjustImageLabel(lblAim);

            this.lblGoalCategory.Text = calronor.Resx.AppResources.categories;
            this.grdLevelTexts.Children.Add(this.lblGoalCategory, 2, 0);
            lblGoalCategory.HorizontalTextAlignment = TextAlignment.Center;
             AdjustImageLabel(lblGoalCategory);

            this.lblGoal.Text = calronor.Resx.AppResources.goals;
            this.grdLevelTexts.Children.Add(this.lblGoal, 3, 0);
            lblGoal.HorizontalTextAlignment = TextAlignment.Center;
             AdjustImageLabel(lblGoal);




             #endregion
            // The first load uses the Theme level set above and runs directly from the
            // constructor.
            LoadDashboard();
        }
        /// <summary>
        /// Caption fields, kept for the page's lifetime so that the tap handlers can restyle the
        /// same labels on every tap.
        /// </summary>
        Label lblTheme = new Label();
        Label lblAim = new Label();
        Label lblGoalCategory = new Label();
        Label lblGoal = new Label();

        /// <summary>
        /// Unselected caption style: medium system font, centred, black text. DeselectAllLabels
        /// applies it to all four captions.
        /// </summary>
        void AdjustImageLabel(Label lbl)
        {
            lbl.FontSize = AppUtils.GetSystemFontSize(NamedSize.Medium);
            lbl.HorizontalOptions = LayoutOptions.Center;
            lbl.TextColor = Color.Black;
        }
        /// <summary>
        /// Selected caption style: large font and red text with the same centring, so the tapped
        /// level stands out from the other three.
        /// </summary>
        void SelectImageLabel(Label lbl)
        {
            lbl.FontSize = AppUtils.GetSystemFontSize(NamedSize.Large);
            lbl.HorizontalOptions = LayoutOptions.Center;
            lbl.TextColor = Color.Red;
        }
        /// <summary>
        /// Resets every caption before one is highlighted, so after any tap at most one caption
        /// shows the selected style.
        /// </summary>
        void DeselectAllLabels()
        {
            AdjustImageLabel(lblTheme);
            AdjustImageLabel(lblAim);
            AdjustImageLabel(lblGoalCategory);
            AdjustImageLabel(lblGoal);


        }
        /// <summary>
        /// All four tap handlers follow one pattern: set the level, reset the captions, highlight
        /// the tapped caption, reload. The level must be set before LoadDashboard, because
        /// LoadDashboard reads it to pick its endpoints.
        /// </summary>
        void ImgGoalTab_Tapped(object sender, EventArgs e)
        {
            StrategicPlanItemType = StrategicPlanItemTypeEnum.Goal;
            DeselectAllLabels();
            SelectImageLabel(lblGoal);

            LoadDashboard();
        }

        void ImgGoalCategoryTab_Tapped(object sender, EventArgs e)
        {
            StrategicPlanItemType = StrategicPlanItemTypeEnum.Category;
            DeselectAllLabels();
            SelectImageLabel(lblGoalCategory);

            LoadDashboard();
        }

        void ImgAimTab_Tapped(object sender, EventArgs e)
        {
            StrategicPlanItemType = StrategicPlanItemTypeEnum.Aim;
            DeselectAllLabels();
            SelectImageLabel(lblAim);
            LoadDashboard();
        }

        void ImgThemeTab_Tapped(object sender, EventArgs e)
        {
            StrategicPlanItemType = StrategicPlanItemTypeEnum.Theme;
            DeselectAllLabels();
            SelectImageLabel(lblTheme);
            LoadDashboard();
        }
        /// <summary>
        /// Loads the embedded resource image and sizes it by device idiom: tablets get 32 by 32 and
        /// every other idiom gets 48 by 48. AspectFit keeps the icon's proportions inside that box.
        /// </summary>
        void AdjustImage(Image img, string source)
        {
            img.Source = ImageSource.FromResource(source);
            if (Device.Idiom==TargetIdiom.Tablet)
            {
                img.HeightRequest = 32;
                img.WidthRequest = 32;
            }
            else
            {
                img.HeightRequest = 48;
                img.WidthRequest = 48;
            }
            
            img.Aspect = Aspect.AspectFit;
            img.HorizontalOptions = LayoutOptions.Center;
            img.VerticalOptions = LayoutOptions.Center;

        }
        /// <summary>
        /// Marks the page busy and disabled, then requests four datasets for DateTime.Now.Year from
        /// the endpoints of the selected level. Every level passes the same four callbacks, so the
        /// charts are built the same way whatever level is chosen; only the data source differs.
        /// </summary>
        void LoadDashboard()
        {
           

            this.IsBusy = true;
            this.IsEnabled = false;
            switch (StrategicPlanItemType)
            {
                case StrategicPlanItemTypeEnum.Theme:
                    Webservices.GetSecondLevelSPIDashboard(DateTime.Now.Year, HandleGetSPIDashboardResponse);
                    Webservices.GetSecondLevelBudgetDashboard(DateTime.Now.Year, HandleGetBudgetDashboardResponse);
                    Webservices.GetSecondLevelRiskScoreDashboard(DateTime.Now.Year, HandleGetRiskScoreDashboardResponse);
                    Webservices.GetSecondLevelKPIScoreDashboard(DateTime.Now.Year, HandleGetKPIScoreDashboardResponse);

                    break;
                case StrategicPlanItemTypeEnum.Aim:
                    Webservices.GetLastLevelSPIDashboard(DateTime.Now.Year, HandleGetSPIDashboardResponse);
                    Webservices.GetLastLevelBudgetDashboard(DateTime.Now.Year, HandleGetBudgetDashboardResponse);
                    Webservices.GetLastLevelRiskScoreDashboard(DateTime.Now.Year, HandleGetRiskScoreDashboardResponse);
                    Webservices.GetLastLevelKPIScoreDashboard(DateTime.Now.Year, HandleGetKPIScoreDashboardResponse);
                    break;
                case StrategicPlanItemTypeEnum.Category:
                    Webservices.GetGoalCategorySPIDashboard(DateTime.Now.Year, HandleGetSPIDashboardResponse);
                    Webservices.GetGoalCategoryBudgetDashboard(DateTime.Now.Year, HandleGetBudgetDashboardResponse);
                    Webservices.GetGoalCategoryRiskScoreDashboard(DateTime.Now.Year, HandleGetRiskScoreDashboardResponse);
                    Webservices.GetGoalCategoryKPIScoreDashboard(DateTime.Now.Year, HandleGetKPIScoreDashboardResponse);
                    break;
                case StrategicPlanItemTypeEnum.Goal:
                    Webservices.GetGoalSPIDashboard(DateTime.Now.Year, HandleGetSPIDashboardResponse);
                    Webservices.GetGoalBudgetDashboard(DateTime.Now.Year, HandleGetBudgetDashboardResponse);
                    Webservices.GetGoalRiskScoreDashboard(DateTime.Now.Year, HandleGetRiskScoreDashboardResponse);
                    Webservices.GetGoalKPIScoreDashboard(DateTime.Now.Year, HandleGetKPIScoreDashboardResponse);
                    break;
                // A value outside the four cases makes no request, and IsEnabled stays false
                // because only the KPI callback sets it back.
                default:
                    break;
            }
        }
        /// <summary>
        /// On success, parses the response into a two-series bar chart container, names the series
        /// actual and target progress, and redraws spiPanel. On failure nothing is changed, so
        /// whatever chart the panel already holds stays.
        /// </summary>
        private void HandleGetSPIDashboardResponse(bool isSuccess, bool isCachedData, string response)
        {
            if (isSuccess)
            {
                var data = AppUtils.fromJson<DoubleBarChartDataContainer>(response);
                data.Series1Label = AppResources.actual_progress;
                data.Series2Label = AppResources.target_progress;
                // Each series gets a one-entry colour list, so each series is drawn in a single
                // colour.
                List<Color> series1Colors = new List<Color>() { Color.FromHex("#b94a48") };
                List<Color> series2Colors = new List<Color>() { Color.FromHex("#5cb85c") };
                // Clearing first removes the chart from an earlier load before the new one is
                // added to the panel.
                this.spiPanel.Children.Clear();
                AppUtils.PerformLoadDoubleBarChart(spiPanel, AppResources.actual_progress + " / " + AppResources.target_progress, data, series1Colors, series2Colors, false);
            }

        }
        /// <summary>
        /// Follows the same steps as the progress chart but draws into budgetPanel, naming the
        /// series spent and total budget; the chart title uses the approved-budget text instead.
        /// </summary>
        private void HandleGetBudgetDashboardResponse(bool isSuccess, bool isCachedData, string response)
        {
            if (isSuccess)
            {
                var data = AppUtils.fromJson<DoubleBarChartDataContainer>(response);
                data.Series1Label = AppResources.spent_budget;
                data.Series2Label = AppResources.TotalBudget;
                List<Color> series1Colors = new List<Color>() { Color.FromHex("#b94a48") };
                List<Color> series2Colors = new List<Color>() { Color.FromHex("#5cb85c") };
                this.budgetPanel.Children.Clear();
                AppUtils.PerformLoadDoubleBarChart(budgetPanel, AppResources.spent_budget + " / " + AppResources.approved_budget, data, series1Colors, series2Colors, false);
            }

        }

        /// <summary>
        /// Risk data is a plain list of bars rather than a two-series container. Null is passed for
        /// the colours, so this call supplies no per-bar colours.
        /// </summary>
        private void HandleGetRiskScoreDashboardResponse(bool isSuccess, bool isCachedData, string response)
        {
            if (isSuccess)
            {
                var data = AppUtils.fromJson<List<BarChartDataContainer>>(response);
                this.riskPanel.Children.Clear();
                AppUtils.PerformLoadBarChart(riskPanel, AppResources.risk_score, data, null, false, 4);
            }

        }

        /// <summary>
        /// Gives each bar a colour from its own Value via GetKPIScoreColor, added in the same order
        /// as data, so colours and bars match by index.
        /// </summary>
        private void HandleGetKPIScoreDashboardResponse(bool isSuccess, bool isCachedData, string response)
        {
            if (isSuccess)
            {
                var data = AppUtils.fromJson<List<BarChartDataContainer>>(response);
                this.kpiPanel.Children.Clear();
                List<Color> colors = new List<Color>();
                foreach (var item in data)
                {
                    colors.Add(AppUtils.GetKPIScoreColor(item.Value));
                }
                AppUtils.PerformLoadBarChart(kpiPanel, AppResources.kpi_score, data, colors, false, 4);
            }

            // Runs whether the request succeeded or failed, ending the busy state that
            // LoadDashboard started; none of the other three callbacks resets it.
            this.IsEnabled = true;
            this.IsBusy = false;
        }

       
    }
}
