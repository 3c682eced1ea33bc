/*
 * Builds a page with two tappable image-and-label tiles in a two-column grid. One tile opens the
 * plan details flow and the other opens the dashboard. The constructor creates the controls, wires
 * each image's tap to its handler and places both tiles. The DataManager.IsArabic flag decides
 * which tile sits in which column. Each handler pushes a fresh page onto the navigation stack.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using calronor.Resx;
using Newtonsoft.Json;
using System.Net.Http;
 


namespace calronor.Pages.StrategicPlanning
{
    public partial class StrategicPlanningHomePage : ContentPage
    {
        public StrategicPlanningHomePage()
        {
            // This must run first because it creates the XAML-named elements, pageTitleStackLayout
            // and grdStrategicPlanningActions, that the following lines use.
            InitializeComponent();
            AppUtils.AddPageTitle(pageTitleStackLayout, AppResources.StrategicPlanning, this,false);

            // An image and its label form one tile. The image fits a 128 by 128 box without
            // cropping, and the label is capped at 200 wide so long titles wrap under it.
            Image imgStrategicPlanDetails = new Image()
            {
                WidthRequest = 128,
                HeightRequest = 128,
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };

            var lblImgStrategicPlanDetailsTitle = new Label()
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                WidthRequest = 200,
                TextColor = Color.Black,
                FontSize = AppUtils.GetSystemFontSize(NamedSize.Medium)
            };


            Image imgStrategicPlanDashboard = new Image()
            {
                WidthRequest = 128,
                HeightRequest = 128,
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };

            var lblImgStrategicPlanDashboardTitle = new Label()
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                WidthRequest = 200,
                TextColor = Color.Black,
                FontSize = AppUtils.GetSystemFontSize(NamedSize.Medium)
            };

            // Only the image carries the recognizer, so tapping the label text does nothing. A
            // single tap is enough to fire the handler.
            TapGestureRecognizer tapImgStrategicPlanDetails = new TapGestureRecognizer();
            tapImgStrategicPlanDetails.NumberOfTapsRequired = 1;
            tapImgStrategicPlanDetails.Tapped += ImgStrategicPlanDetailsTap_Tapped;
            imgStrategicPlanDetails.GestureRecognizers.Add(tapImgStrategicPlanDetails);
            // The embedded-resource name has to match the assembly's manifest resource name
            // exactly, or no picture appears.
            imgStrategicPlanDetails.Source = ImageSource.FromResource("calronor.Resources.ic_strategic_plan.png");
            lblImgStrategicPlanDetailsTitle.Text = AppResources.strategic_plan;

            TapGestureRecognizer tapImgStrategicPlanDashboard = new TapGestureRecognizer();
            tapImgStrategicPlanDashboard.NumberOfTapsRequired = 1;
            tapImgStrategicPlanDashboard.Tapped += ImgStrategicPlanDashboardTap_Tapped;
            imgStrategicPlanDashboard.GestureRecognizers.Add(tapImgStrategicPlanDashboard);
            imgStrategicPlanDashboard.Source = ImageSource.FromResource("calronor.Resources.ic_dashboard.png");
            lblImgStrategicPlanDashboardTitle.Text = AppResources.StrategicPlanDashboard;


            // Children.Add takes the column first and then the row. Row 0 holds images and row 1
            // holds their labels. When IsArabic is true the columns swap, putting the details tile
            // in column 1 and the dashboard tile in column 0.
            if (DataManager.IsArabic)
            {
                grdStrategicPlanningActions.Children.Add(imgStrategicPlanDetails, 1, 0);
                grdStrategicPlanningActions.Children.Add(lblImgStrategicPlanDetailsTitle, 1, 1);

                grdStrategicPlanningActions.Children.Add(imgStrategicPlanDashboard, 0, 0);
                grdStrategicPlanningActions.Children.Add(lblImgStrategicPlanDashboardTitle, 0, 1);
            }
            else
            {
                grdStrategicPlanningActions.Children.Add(imgStrategicPlanDetails, 0, 0);
                grdStrategicPlanningActions.Children.Add(lblImgStrategicPlanDetailsTitle, 0, 1);
                
                grdStrategicPlanningActions.Children.Add(imgStrategicPlanDashboard, 1, 0);
                grdStrategicPlanningActions.Children.Add(lblImgStrategicPlanDashboardTitle, 1, 1);
            }
        }


        /// <summary>
        /// Each tap builds a new StrategicPlanDashboard instance and pushes it.
        /// </summary>
        void ImgStrategicPlanDashboardTap_Tapped(object sender, EventArgs e)
        {
            Navigation.PushAsync(new StrategicPlanDashboard());
        }
        /// <summary>
        /// Details start at level selection. Each tap pushes a new StrategicPlanLevelSelection
        /// page.
        /// </summary>
        void ImgStrategicPlanDetailsTap_Tapped(object sender, EventArgs e)
        {
            Navigation.PushAsync(new StrategicPlanLevelSelection());
        }

    }
}
