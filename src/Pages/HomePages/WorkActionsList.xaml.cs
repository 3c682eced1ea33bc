/*
 * Shows a spinner while the user's work actions load, then replaces it with a list of them. The
 * constructor shows the spinner and starts the request. The response callback builds the list and
 * keeps it in a field so the tap handler can clear its selection. A tap opens one of two pages,
 * depending on the item's code.
 */
using System;
using System.Collections.Generic;
using calronor.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace calronor.Pages.HomePages
{
    public partial class WorkActionsList : ContentPage
    {
        /// <summary>
        /// Stays null until a successful response arrives, since only the response callback assigns
        /// it.
        /// </summary>
        ListView listView;
        public WorkActionsList()
        {
            InitializeComponent();
            var indicator = new ActivityIndicator { IsRunning = true, WidthRequest = 100, HeightRequest = 100 };

            // The spinner remains as the page content until a successful response replaces it; a
            // failed response leaves it in place.
            this.Content = new StackLayout { Children = { indicator }, HorizontalOptions = LayoutOptions.CenterAndExpand, VerticalOptions = LayoutOptions.CenterAndExpand, Orientation = StackOrientation.Vertical };
            GetWorkActions();
        }

        void GetWorkActions()
        {
            Webservices.GetWorkActions(HandleResponseDelegate);
        }

        /// <summary>
        /// isCachedData is never read, so cached and fresh data are shown the same way.
        /// </summary>
        private void HandleResponseDelegate(bool isSuccess, bool isCachedData, string response)
        {
            if (isSuccess)
            {
                listView = new ListView
                {
                    ItemsSource = response.fromJson<List<EHomePageWorkAction>>(),
                    HasUnevenRows = true,
                    ItemTemplate = new DataTemplate(() =>
                    {
                        var label = new Label();
                        label.SetBinding(Label.TextProperty, "WorkActionText");
                        label.FontSize = AppUtils.GetSystemFontSize(NamedSize.Medium);
                        label.TextColor = Color.Gray;
                        label.HorizontalOptions = DataManager.IsArabic ? LayoutOptions.EndAndExpand : LayoutOptions.StartAndExpand;
                        label.HorizontalTextAlignment = DataManager.IsArabic ? TextAlignment.End : TextAlignment.Start;
                        var viewCell = new ViewCell
                        {
                            View = new StackLayout
                            {
                                Padding = new Thickness(10, 10, 10, 10),
                                Orientation = StackOrientation.Horizontal,
                                MinimumHeightRequest = 50,
                                HorizontalOptions = LayoutOptions.Fill,
                                Children = {
                    label
                }
                            }
                        };
                        return viewCell;
                    })
                };
                listView.ItemTapped += ListView_ItemTapped;
                this.Content = new StackLayout
                {
                    Children = {
                        listView
                    }
                };
            }
        }

        private void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Clearing the selection keeps the tapped row from staying highlighted when the user
            // comes back to this page.
            listView.SelectedItem = null;
            // The item's code is compared with the enum member's name. Any other code, including
            // an unknown one, falls through to the risk list branch.
            if ((e.Item as EHomePageWorkAction).WorkActionCode == EHomePageWorkActionTypes.RISK_APPROVAL_REQUESTS.ToString())
            {
                Navigation.PushAsync(new RiskManagement.RiskApprovalRequestListPage(true));
            }
            else
            {
                var page = new RiskManagement.RiskList();
                var riskSearchParam = new RiskReportsSearchParam();
                riskSearchParam.CurrentUserAccountID = DataManager.CurrentUserAccount.UserAccountId;
                riskSearchParam.RiskStatusID = (int)RiskStatusEnum.OPEN;
                // Formats the date one month from now as day-month-year. The fixed en-US culture
                // keeps the output the same whatever the device locale is.
                riskSearchParam.TargetDate = DateTime.Now.AddMonths(1).ToString("dd-MM-yyyy", new System.Globalization.CultureInfo("en-US"));
                // The search parameters are set on the page before it is pushed.
                page.GetRiskList(riskSearchParam);
                Navigation.PushAsync(page);
            }
        }
    }
}
