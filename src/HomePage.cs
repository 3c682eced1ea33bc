/*
 * The app's root page: one entry for each part of the app, the language choice and sign out.
 * While nobody is signed in, the login page is pushed over it each time it appears.
 */
using System;
using calronor.Models;
using calronor.Pages.HomePages;
using calronor.Pages.RiskDashboards;
using calronor.Pages.RiskManagement;
using calronor.Pages.StrategicPlanning;
using calronor.Resx;
using Xamarin.Forms;

namespace calronor
{
    /// <summary>
    /// Every menu entry is built once, here in the constructor, so the label and icon order follows
    /// DataManager.IsArabic as it is at construction. A later language change does not rebuild the
    /// menu.
    /// </summary>
    public class HomePage : ContentPage
    {
        /// <summary>
        /// AddMenuItem fills this in call order, which sets the order of the entries on screen. The
        /// ScrollView wraps it so a long menu can scroll.
        /// </summary>
        readonly StackLayout menuLayout = new StackLayout { Padding = 10, Spacing = 10 };

        public HomePage()
        {
            var pageTitleStackLayout = new StackLayout();
            // The last argument, false, leaves out the back arrow, since nothing sits below this
            // page to go back to.
            AppUtils.AddPageTitle(pageTitleStackLayout, AppResources.home, this, false);

            // Each lambda runs only when its entry is tapped, so every tap builds a fresh page.
            AddMenuItem(AppResources.StrategicPlanning, "ic_strategic_plan.png", () => new StrategicPlanningHomePage());
            AddMenuItem(RiskResources.RiskDashboard, "ic_dashboard.png", () => new RiskDashboardHomePage());
            AddMenuItem(RiskResources.RiskApprovalListMenuItem, "ic_list.png", () => new RiskApprovalRequestListPage());
            // OpenRiskRegister matches the Func<Page> overload because it returns a Page.
            // ChooseLanguage and Logout below return nothing, so they take the Action overload.
            AddMenuItem(AppResources.risk_register, "ic_risks.png", OpenRiskRegister);
            AddMenuItem(AppResources.RiskWorkActionMenuItem, "ic_goal.png", () => new WorkActionsList());
            AddMenuItem(AppResources.search_discussion_page_title, "ic_discussion.png", () => new SearchDiscussionBoardPage());
            AddMenuItem(AppResources.new_discussion_page_title, "ic_edit_24.png", () => new NewDiscussionPage());
            AddMenuItem(AppResources.system_notifications, "ic_notification_48.png", () => new SystemNotificationsPage());
            AddMenuItem(AppResources.language, "GovPlan.png", ChooseLanguage);
            AddMenuItem(AppResources.logout, "ic_checked.png", Logout);

            Content = new StackLayout { Children = { pageTitleStackLayout, new ScrollView { Content = menuLayout } } };
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The PushAsync is not awaited. After Logout clears the account, this check pushes the
            // login page again whenever the home page comes back into view.
            if (DataManager.CurrentUserAccount == null)
            {
                Navigation.PushAsync(new LoginPage());
            }
        }

        /// <summary>
        /// Wraps the page factory in an action that pushes whatever page the factory returns at tap
        /// time.
        /// </summary>
        void AddMenuItem(string title, string image, Func<Page> createPage)
        {
            AddMenuItem(title, image, () => { Navigation.PushAsync(createPage()); });
        }

        void AddMenuItem(string title, string image, Action onTapped)
        {
            // The image name is joined to "calronor.Resources.", so "ic_list.png" loads the
            // embedded resource "calronor.Resources.ic_list.png".
            var itemImage = new Image { Source = ImageSource.FromResource("calronor.Resources." + image), WidthRequest = 32, HeightRequest = 32, Aspect = Aspect.AspectFit };
            var itemLabel = new Label
            {
                Text = title,
                TextColor = Color.Black,
                FontSize = AppUtils.GetSystemFontSize(NamedSize.Medium),
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = AppUtils.GetTextAlignment()
            };

            var item = new StackLayout { Orientation = StackOrientation.Horizontal };
            // In Arabic the label goes first and the icon trails, mirroring the English order.
            if (DataManager.IsArabic)
            {
                item.Children.Add(itemLabel);
                item.Children.Add(itemImage);
            }
            else
            {
                item.Children.Add(itemImage);
                item.Children.Add(itemLabel);
            }

            item.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(onTapped) });
            menuLayout.Children.Add(item);
        }

        /// <summary>
        /// This needs a signed-in account, because reading UserAccountId from a null
        /// CurrentUserAccount throws. The load starts before the page is pushed, and the list fills
        /// in when the web service answers.
        /// </summary>
        Page OpenRiskRegister()
        {
            var page = new RiskList();
            page.GetRiskList(new RiskReportsSearchParam
            {
                CurrentUserAccountID = DataManager.CurrentUserAccount.UserAccountId,
                ShowAll = Settings.HasShowAllForRisks
            });
            return page;
        }

        async void ChooseLanguage()
        {
            // Cancelling returns the close text, and dismissing may return null. Both fail the
            // check below, so nothing is stored.
            var choice = await DisplayActionSheet(AppResources.language, AppResources.close, null, AppResources.english, AppResources.arabic);
            if (choice != AppResources.english && choice != AppResources.arabic)
                return;

            // Only the stored setting changes. The running culture and IsArabic stay as they are
            // until AppUtils.LoadCulture runs again.
            Settings.Language = choice == AppResources.arabic ? "ar" : "en";
            await DisplayAlert(AppResources.language, AppResources.language_selection_message, AppResources.okay);
        }

        void Logout()
        {
            // With the account cleared, OnAppearing keeps pushing the login page. The two
            // notification markers go back to empty, their default.
            DataManager.CurrentUserAccount = null;
            Settings.LastSendNotification = string.Empty;
            Settings.LastRiskApprovalNotification = string.Empty;
            Navigation.PushAsync(new LoginPage());
        }
    }
}
