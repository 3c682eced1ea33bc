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
           
            var sprimgHorizontalLayout = new Image();
            sprimgHorizontalLayout.WidthRequest = 128;
            sprimgHorizontalLayout.HeightRequest = 128;
            sprimgHorizontalLayout.Aspect = Aspect.AspectFill;
            sprimgHorizontalLayout.HorizontalOptions = LayoutOptions.Center;
            sprimgHorizontalLayout.VerticalOptions = LayoutOptions.Center;
            var spLabelHorizontalLayout = new Label();
            spLabelHorizontalLayout.HorizontalOptions = LayoutOptions.Center;
            spLabelHorizontalLayout.VerticalOptions = LayoutOptions.Center;
            spLabelHorizontalLayout.HorizontalTextAlignment = TextAlignment.Center;
            spLabelHorizontalLayout.WidthRequest = 200;
            spLabelHorizontalLayout.TextColor = Color.Black;
            spLabelHorizontalLayout.FontSize = AppUtils.GetSystemFontSize(NamedSize.Large);

            var LevelsVerticalLayout = new Image();
            LevelsVerticalLayout.WidthRequest = 128;
            LevelsVerticalLayout.HeightRequest = 128;
            LevelsVerticalLayout.Aspect = Aspect.AspectFill;
            LevelsVerticalLayout.HorizontalOptions = LayoutOptions.Center;
            LevelsVerticalLayout.VerticalOptions = LayoutOptions.Center;
            var LevelsLabelVerticalLayout = new Label();
            LevelsLabelVerticalLayout.HorizontalOptions = LayoutOptions.Center;
            LevelsLabelVerticalLayout.VerticalOptions = LayoutOptions.Center;
            LevelsLabelVerticalLayout.WidthRequest = 200;
            LevelsLabelVerticalLayout.TextColor = Color.Black;
            LevelsLabelVerticalLayout.HorizontalTextAlignment = TextAlignment.Center;
            LevelsLabelVerticalLayout.FontSize = AppUtils.GetSystemFontSize(NamedSize.Large);

            var govplanVerticalLayout = new Image();
            govplanVerticalLayout.WidthRequest = 128;
            govplanVerticalLayout.HeightRequest = 128;
            govplanVerticalLayout.Aspect = Aspect.AspectFill;
            govplanVerticalLayout.HorizontalOptions = LayoutOptions.Center;
            govplanVerticalLayout.VerticalOptions = LayoutOptions.Center;
            var govplanLabelVerticalLayout = new Label();
            govplanLabelVerticalLayout.HorizontalOptions = LayoutOptions.Center;
            govplanLabelVerticalLayout.VerticalOptions = LayoutOptions.Center;
            govplanLabelVerticalLayout.WidthRequest = 200;
            govplanLabelVerticalLayout.TextColor = Color.Black;
            govplanLabelVerticalLayout.HorizontalTextAlignment = TextAlignment.Center;
            govplanLabelVerticalLayout.FontSize = AppUtils.GetSystemFontSize(NamedSize.Large);

            sprimgHorizontalLayout.Source = ImageSource.FromResource("calronor.Resources.squareshape-128.png");
            LevelsVerticalLayout.Source = ImageSource.FromResource("calronor.Resources.flow_chart-128.png");
            govplanVerticalLayout.Source = ImageSource.FromResource("calronor.Resources.GovPlan.png");

            var levelTapGestureRec = new TapGestureRecognizer();
            levelTapGestureRec.NumberOfTapsRequired = 1;
            levelTapGestureRec.Tapped += ImgLevelsTap_Tapped;
            LevelsVerticalLayout.GestureRecognizers.Add(levelTapGestureRec);

            var bscTapGestureRec = new TapGestureRecognizer();
            bscTapGestureRec.NumberOfTapsRequired = 1;
            bscTapGestureRec.Tapped += ImgBSCTap_Tapped;
            sprimgHorizontalLayout.GestureRecognizers.Add(bscTapGestureRec);

            spLabelHorizontalLayout.Text = AppResources.strategic_plan;
            LevelsLabelVerticalLayout.Text = AppResources.balanced_scorecards;
            govplanLabelVerticalLayout.Text = AppResources.GovPlan;

            if (DataManager.IsArabic)
            {

                grdStrategicPlanLevels.Children.Add(LevelsVerticalLayout, 1, 0);
                grdStrategicPlanLevels.Children.Add(spLabelHorizontalLayout, 1, 1);
                grdStrategicPlanLevels.Children.Add(sprimgHorizontalLayout, 0, 0);
                grdStrategicPlanLevels.Children.Add(LevelsLabelVerticalLayout, 0, 1);

                grdGovPlanLevels.Children.Add(govplanVerticalLayout, 0, 0);
                grdGovPlanLevels.Children.Add(govplanLabelVerticalLayout, 0, 1);

            }
            else
            {
                grdStrategicPlanLevels.Children.Add(LevelsVerticalLayout, 0, 0);
                grdStrategicPlanLevels.Children.Add(spLabelHorizontalLayout, 0, 1);
                grdStrategicPlanLevels.Children.Add(sprimgHorizontalLayout, 1, 0);
                grdStrategicPlanLevels.Children.Add(LevelsLabelVerticalLayout, 1, 1);

                grdGovPlanLevels.Children.Add(govplanVerticalLayout, 0, 0);
                grdGovPlanLevels.Children.Add(govplanLabelVerticalLayout, 0, 1);
            }
            AppUtils.AddPageTitle(this.pageTitleStackLayout, AppResources.StrategicPlanDisplayType, this);
        }

        private void ToolBarItem_Clicked(object sender, EventArgs e)
        {
            this.Navigation.PopToRootAsync();
        }

        void ImgBSCTap_Tapped(object sender, EventArgs e)
        {
            var page = new CurrentStrategicPlanDetails();
            page.ParentItem = new StrategicPlanItemDetail() { ItemType = StrategicPlanItemTypeEnum.Plan };
            page.CurrentDisplayType=StrategicPlanDisplayTypeEnum.BSC;
            page.BindData();
            this.Navigation.PushAsync(page);
        }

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
