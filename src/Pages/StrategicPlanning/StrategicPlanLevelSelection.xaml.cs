/*
 * Shows a choice screen for viewing the strategic plan either as levels or as balanced scorecards,
 * with a government-plan entry beside them. The constructor builds three image-and-caption pairs
 * in code, places them in two grids and swaps the two strategic-plan columns when
 * DataManager.IsArabic is set. Tapping the levels image or the scorecard image opens a
 * CurrentStrategicPlanDetails page at the plan root, using the matching display type.
 */
using Newtonsoft.Json;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using System;
using calronor.Models;
using calronor.Resx;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace calronor.Pages.StrategicPlanning
{
    public partial class StrategicPlanLevelSelection : ContentPage
    {
        public StrategicPlanLevelSelection()
        {
            InitializeComponent();
           
            // Images are 128 by 128 with AspectFill, so a non-square source fills the whole box
            // and is cropped rather than letterboxed.
            var bscImage = new Image();
            bscImage.WidthRequest = 128;
            bscImage.HeightRequest = 128;
            bscImage.Aspect = Aspect.AspectFill;
            bscImage.HorizontalOptions = LayoutOptions.Center;
            bscImage.VerticalOptions = LayoutOptions.Center;
            // Captions have a fixed width of 200, centred text, black colour and the large system
            // font.
            var levelsLabel = new Label();
            levelsLabel.HorizontalOptions = LayoutOptions.Center;
            levelsLabel.VerticalOptions = LayoutOptions.Center;
            levelsLabel.HorizontalTextAlignment = TextAlignment.Center;
            levelsLabel.WidthRequest = 200;
            levelsLabel.TextColor = Color.Black;
            levelsLabel.FontSize = AppUtils.GetSystemFontSize(NamedSize.Large);

            var levelsImage = new Image();
            levelsImage.WidthRequest = 128;
            levelsImage.HeightRequest = 128;
            levelsImage.Aspect = Aspect.AspectFill;
            levelsImage.HorizontalOptions = LayoutOptions.Center;
            levelsImage.VerticalOptions = LayoutOptions.Center;
            var bscLabel = new Label();
            bscLabel.HorizontalOptions = LayoutOptions.Center;
            bscLabel.VerticalOptions = LayoutOptions.Center;
            bscLabel.WidthRequest = 200;
            bscLabel.TextColor = Color.Black;
            bscLabel.HorizontalTextAlignment = TextAlignment.Center;
            bscLabel.FontSize = AppUtils.GetSystemFontSize(NamedSize.Large);

            var govPlanImage = new Image();
            govPlanImage.WidthRequest = 128;
            govPlanImage.HeightRequest = 128;
            govPlanImage.Aspect = Aspect.AspectFill;
            govPlanImage.HorizontalOptions = LayoutOptions.Center;
            govPlanImage.VerticalOptions = LayoutOptions.Center;
            var govPlanLabel = new Label();
            govPlanLabel.HorizontalOptions = LayoutOptions.Center;
            govPlanLabel.VerticalOptions = LayoutOptions.Center;
            govPlanLabel.WidthRequest = 200;
            govPlanLabel.TextColor = Color.Black;
            govPlanLabel.HorizontalTextAlignment = TextAlignment.Center;
            govPlanLabel.FontSize = AppUtils.GetSystemFontSize(NamedSize.Large);

            // Images load from embedded resources named by their full resource path.
            bscImage.Source = ImageSource.FromResource("calronor.Resources.squareshape-128.png");
            levelsImage.Source = ImageSource.FromResource("calronor.Resources.flow_chart-128.png");
            govPlanImage.Source = ImageSource.FromResource("calronor.Resources.GovPlan.png");

            // Only the levels image and the scorecard image get tap recognizers.
            var levelTapGestureRec = new TapGestureRecognizer();
            levelTapGestureRec.NumberOfTapsRequired = 1;
            levelTapGestureRec.Tapped += ImgLevelsTap_Tapped;
            levelsImage.GestureRecognizers.Add(levelTapGestureRec);

            var bscTapGestureRec = new TapGestureRecognizer();
            bscTapGestureRec.NumberOfTapsRequired = 1;
            bscTapGestureRec.Tapped += ImgBSCTap_Tapped;
            bscImage.GestureRecognizers.Add(bscTapGestureRec);

            levelsLabel.Text = AppResources.strategic_plan;
            bscLabel.Text = AppResources.balanced_scorecards;
            govPlanLabel.Text = AppResources.GovPlan;

            // In Arabic, the strategic-plan pair goes to column 1 and the scorecard pair to column
            // 0, reversing their left-to-right order. Row 0 holds the images and row 1 the
            // captions in both branches, and the government-plan pair goes to the same cells
            // either way.
            if (DataManager.IsArabic)
            {

                grdStrategicPlanLevels.Children.Add(levelsImage, 1, 0);
                grdStrategicPlanLevels.Children.Add(levelsLabel, 1, 1);
                grdStrategicPlanLevels.Children.Add(bscImage, 0, 0);
                grdStrategicPlanLevels.Children.Add(bscLabel, 0, 1);

                grdGovPlanLevels.Children.Add(govPlanImage, 0, 0);
                grdGovPlanLevels.Children.Add(govPlanLabel, 0, 1);

            }
            else
            {
                grdStrategicPlanLevels.Children.Add(levelsImage, 0, 0);
                grdStrategicPlanLevels.Children.Add(levelsLabel, 0, 1);
                grdStrategicPlanLevels.Children.Add(bscImage, 1, 0);
                grdStrategicPlanLevels.Children.Add(bscLabel, 1, 1);

                grdGovPlanLevels.Children.Add(govPlanImage, 0, 0);
                grdGovPlanLevels.Children.Add(govPlanLabel, 0, 1);
            }
            AppUtils.AddPageTitle(this.pageTitleStackLayout, AppResources.StrategicPlanDisplayType, this);
        }

        /// <summary>
        /// Returns to the navigation root; the returned task is not awaited, so the handler
        /// finishes without waiting for the pop.
        /// </summary>
        private void ToolBarItem_Clicked(object sender, EventArgs e)
        {
            this.Navigation.PopToRootAsync();
        }

        /// <summary>
        /// Builds the details page with a parent item of type Plan as its starting point and sets
        /// the BSC display type. BindData is called only after both properties are set, so both
        /// values are in place when it runs, and the page is pushed last.
        /// </summary>
        void ImgBSCTap_Tapped(object sender, EventArgs e)
        {
            var page = new CurrentStrategicPlanDetails();
            page.ParentItem = new StrategicPlanItemDetail() { ItemType = StrategicPlanItemTypeEnum.Plan };
            page.CurrentDisplayType=StrategicPlanDisplayTypeEnum.BSC;
            page.BindData();
            this.Navigation.PushAsync(page);
        }

        /// <summary>
        /// Same steps as the scorecard handler, but with the Levels display type.
        /// </summary>
        void ImgLevelsTap_Tapped(object sender, EventArgs e)
        {
            var page = new CurrentStrategicPlanDetails();
            page.ParentItem = new StrategicPlanItemDetail() { ItemType = StrategicPlanItemTypeEnum.Plan };
            page.CurrentDisplayType = StrategicPlanDisplayTypeEnum.Levels;
            page.BindData();
            this.Navigation.PushAsync(page);
        }
    }
}
