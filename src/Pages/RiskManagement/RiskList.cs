/*
 * The risk register: GetRiskList loads the risks that match the search and lists them with their
 * priority circle, name and sector / department; a tap opens the risk's summary.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using calronor.Models;
using calronor.Resx;
using Xamarin.Forms;

namespace calronor.Pages.RiskManagement
{
    /// <summary>
    /// The constructor alone shows an empty list and keeps the no-items message hidden. A caller
    /// has to call GetRiskList to fill the page.
    /// </summary>
    public class RiskList : ContentPage
    {
        /// <summary>
        /// This collection is the ListView's ItemsSource, so Clear and Add in GetRiskList update
        /// the rows directly.
        /// </summary>
        readonly ObservableCollection<EVW_PROJECT_360> riskList = new ObservableCollection<EVW_PROJECT_360>();
        readonly ListView risksListView;
        /// <summary>
        /// This label stays hidden until a successful load returns zero risks.
        /// </summary>
        readonly Label textMessage = new Label { IsVisible = false, HorizontalTextAlignment = TextAlignment.Center, Text = AppResources.no_items_found };

        public RiskList()
        {
            var pageTitleStackLayout = new StackLayout();
            AppUtils.AddPageTitle(pageTitleStackLayout, AppResources.risk_register, this, false);

            // HasUnevenRows lets each row size itself to its two labels, which can wrap to
            // different heights.
            risksListView = new ListView
            {
                HasUnevenRows = true,
                ItemsSource = riskList,
                ItemTemplate = new DataTemplate(() => new RiskCustomCell())
            };
            risksListView.ItemTapped += (sender, e) =>
            {
                // Clearing the selection stops the tapped row from staying highlighted.
                risksListView.SelectedItem = null;
                // RiskID is a string parsed with int.Parse, so "42" opens risk 42. A value that is
                // not numeric throws a FormatException.
                Navigation.PushAsync(new RiskSummaryPage(int.Parse(((EVW_PROJECT_360)e.Item).RiskID)));
            };

            Content = new StackLayout { Children = { pageTitleStackLayout, risksListView, textMessage } };
        }

        /// <summary>
        /// On failure the response is the error text shown to the user, and the list keeps its
        /// previous rows. On success the response is a JSON array of risks.
        /// </summary>
        public void GetRiskList(RiskReportsSearchParam searchParam)
        {
            IsBusy = true;
            Webservices.getRiskList(searchParam, (isSuccess, isCachedData, response) =>
            {
                // IsBusy is cleared before the branch, so both the failure path and the success
                // path stop the busy state.
                IsBusy = false;
                if (!isSuccess)
                {
                    DisplayAlert(AppResources.error, response, AppResources.okay);
                    return;
                }

                // Clearing first makes a repeated call replace the rows instead of adding to them.
                riskList.Clear();
                foreach (var risk in response.fromJson<List<EVW_PROJECT_360>>())
                {
                    riskList.Add(risk);
                }
                // After a successful load exactly one of the message and the list is visible.
                textMessage.IsVisible = riskList.Count == 0;
                risksListView.IsVisible = riskList.Count > 0;
            });
        }

        /// <summary>
        /// ListView may reuse a cell for a different risk, so the per-risk values are set in
        /// OnBindingContextChanged, not in the constructor.
        /// </summary>
        class RiskCustomCell : ViewCell
        {
            readonly Image priorityImage = new Image { WidthRequest = 20, HeightRequest = 20, Aspect = Aspect.AspectFit, VerticalOptions = LayoutOptions.Center };
            readonly Label nameLabel = new Label { TextColor = Color.Black, FontAttributes = FontAttributes.Bold, FontSize = AppUtils.GetSystemFontSize(NamedSize.Medium), HorizontalTextAlignment = AppUtils.GetTextAlignment() };
            readonly Label sectorLabel = new Label { TextColor = Color.Gray, FontSize = AppUtils.GetSystemFontSize(NamedSize.Small), HorizontalTextAlignment = AppUtils.GetTextAlignment() };

            public RiskCustomCell()
            {
                var textLayout = new StackLayout { Spacing = 2, HorizontalOptions = LayoutOptions.FillAndExpand, Children = { nameLabel, sectorLabel } };
                var rowLayout = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = 5 };
                if (DataManager.IsArabic)
                {
                    rowLayout.Children.Add(textLayout);
                    rowLayout.Children.Add(priorityImage);
                }
                else
                {
                    rowLayout.Children.Add(priorityImage);
                    rowLayout.Children.Add(textLayout);
                }
                View = rowLayout;
            }

            protected override void OnBindingContextChanged()
            {
                base.OnBindingContextChanged();
                // The type check skips a null or foreign BindingContext, which leaves the old
                // values in place.
                if (BindingContext is EVW_PROJECT_360 risk)
                {
                    // A RiskPriorityImageSource value v loads the embedded resource
                    // "calronor.Resources.v.png".
                    priorityImage.Source = ImageSource.FromResource("calronor.Resources." + risk.RiskPriorityImageSource + ".png");
                    nameLabel.Text = risk.RiskName;
                    sectorLabel.Text = risk.SectorAndDepartment;
                }
            }
        }
    }
}
