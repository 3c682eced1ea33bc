/*
 * Signs a user in, then gathers their permission flags before the page is left. A sign-in tap
 * disables the page and sends the typed credentials. The reply handler re-enables it, and for a
 * positive account id it stores the account and the remember-me choice, then sends five privilege
 * queries. Each query's handler writes one flag into Settings. Saved credentials are filled back
 * in on appearing, and every layout pass records the width class.
 */
using Plugin.Settings;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace calronor
{
    public partial class LoginPage : ContentPage
    {
        public LoginPage()
        {
            InitializeComponent();

            // Tapping the label flips the switch, so either the label or the switch changes
            // remember-me.
            RememberMeLabel.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    RememberMeSwitch.IsToggled = !RememberMeSwitch.IsToggled;
                })
            });

            imgRiskManagerImage.Source = ImageSource.FromResource("calronor.Resources.apple-touch-icon.png");
            // Runs on every layout change, so a resize updates the stored width class while the
            // page is shown.
            this.LayoutChanged += LoginPage_LayoutChanged;
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the hardware back button; the page leaves only through the
            // pops in the privilege handlers.
            return true;
        }

        private void LoginPage_LayoutChanged(object sender, EventArgs e)
        {
            // Widths below 500 count as small: 480 gives smallWidth, while exactly 500 gives
            // largeWidth.
            if (this.Content.Width < 500)
            {
                Settings.CurrentScreenSize = Settings.ScreenSize.smallWidth;
            }
            else
            {
                Settings.CurrentScreenSize = Settings.ScreenSize.largeWidth;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Saved credentials are restored only when remember-me was stored; otherwise the
            // entries are left as they are.
            if (Settings.RememberMe)
            {
                UsernameEntry.Text = Settings.Username;
                PasswordEntry.Text = Settings.Password;
                RememberMeSwitch.IsToggled = true;
            }
        }

        private void ToggleLoading(bool toggle)
        {
            // Disabling the whole content blocks repeat sign-in taps while a request runs;
            // HandleResponseDelegate turns it back on before it branches.
            Content.IsEnabled = !toggle;
            mActivityIndicator.IsRunning = toggle;
        }

        /// <summary>
        /// Sets the risks-list edit flag. bool.Parse accepts only true or false text, ignoring case
        /// and surrounding spaces, and throws FormatException otherwise. On failure the raw
        /// response is shown and the page stays.
        /// </summary>
        private void HandleUserHasPrevResponseDelegate(bool isSuccess, bool isCachedData, string response)
        {
            if (isSuccess)
            {
                EText text = AppUtils.fromJson<EText>(response);
                Settings.HasShowAllForRisks = bool.Parse(text.Text);
                // The five answers come in any order; only the first one pops the login page.
                if (this.Navigation.NavigationStack.LastOrDefault() == this)
                    this.Navigation.PopAsync();
            }
            else
            {
                DisplayAlert("Error", response, "Okay");
            }
        }

        private void HandleUserHasStrategicRiskDashboardPrevResponseDelegate(bool isSuccess, bool isCachedData, string response)
        {
            if (isSuccess)
            {
                EText text = AppUtils.fromJson<EText>(response);
                Settings.HasStrategicRiskDashboard = bool.Parse(text.Text);
                if (this.Navigation.NavigationStack.LastOrDefault() == this)
                    this.Navigation.PopAsync();
            }
            else
            {
                DisplayAlert("Error", response, "Okay");
            }
        }

        private void HandleUserHasRiskManagerDashboardPrevResponseDelegate(bool isSuccess, bool isCachedData, string response)
        {
            if (isSuccess)
            {
                EText text = AppUtils.fromJson<EText>(response);
                Settings.HasRiskManagerDashboard = bool.Parse(text.Text);
                if (this.Navigation.NavigationStack.LastOrDefault() == this)
                    this.Navigation.PopAsync();
            }
            else
            {
                DisplayAlert("Error", response, "Okay");
            }
        }

        private void HandleUserHasSectorManagerDashboardPrevResponseDelegate(bool isSuccess, bool isCachedData, string response)
        {
            if (isSuccess)
            {
                EText text = AppUtils.fromJson<EText>(response);
                Settings.HasSectorManagerDashboard = bool.Parse(text.Text);
                if (this.Navigation.NavigationStack.LastOrDefault() == this)
                    this.Navigation.PopAsync();
            }
            else
            {
                DisplayAlert("Error", response, "Okay");
            }
        }

        private void HandleUserHasProjectManagerDashboardPrevResponseDelegate(bool isSuccess, bool isCachedData, string response)
        {
            if (isSuccess)
            {
                EText text = AppUtils.fromJson<EText>(response);
                Settings.HasProjectManagerDashboard = bool.Parse(text.Text);
                if (this.Navigation.NavigationStack.LastOrDefault() == this)
                    this.Navigation.PopAsync();
            }
            else
            {
                DisplayAlert("Error", response, "Okay");
            }
        }

        private void HandleResponseDelegate(bool isSuccess, bool isCachedData, string response)
        {
            ToggleLoading(false);
            // Stored before the result is checked, so the username is kept even after a refused
            // sign-in.
            Settings.Username = UsernameEntry.Text;

            if (isSuccess)
            {
                UserAccount userAccount = AppUtils.fromJson<UserAccount>(response);
                // An id of zero or less means refused credentials: UserAccountId 0 shows the
                // invalid alert and sends no privilege queries.
                if(userAccount.UserAccountId > 0)
                {
                    DataManager.CurrentUserAccount = userAccount;
                    Settings.RememberMe = RememberMeSwitch.IsToggled;
                    // With remember-me off the stored password becomes empty, so one remembered
                    // earlier is removed.
                    Settings.Password = RememberMeSwitch.IsToggled ? PasswordEntry.Text : string.Empty;

                    // The five queries are not chained, so flags from later replies may be written
                    // after the page has been popped.
                    Webservices.UserHasPrev(userAccount.UserAccountId.ToString(), OBJECT_CODES.RISKS_LIST, ELEMENT_CODES.EDIT.ToString(), HandleUserHasPrevResponseDelegate);
                    Webservices.UserHasPrev(userAccount.UserAccountId.ToString(), OBJECT_CODES.SENIOR_MGMT_RISK_MONITOR_PANEL, ELEMENT_CODES.SHOW_MONITOR_PANEL_DETAILS.ToString(), HandleUserHasStrategicRiskDashboardPrevResponseDelegate);
                    Webservices.UserHasPrev(userAccount.UserAccountId.ToString(), OBJECT_CODES.RISK_MGMT_MONITOR_PANEL, ELEMENT_CODES.SHOW_MONITOR_PANEL_DETAILS.ToString(), HandleUserHasRiskManagerDashboardPrevResponseDelegate);
                    Webservices.UserHasPrev(userAccount.UserAccountId.ToString(), OBJECT_CODES.SECTOR_RISK_MONITOR_PANEL, ELEMENT_CODES.SHOW_MONITOR_PANEL_DETAILS.ToString(), HandleUserHasSectorManagerDashboardPrevResponseDelegate);
                    Webservices.UserHasPrev(userAccount.UserAccountId.ToString(), OBJECT_CODES.PROJ_MANAGER_RISK_MONITOR_PANEL, ELEMENT_CODES.SHOW_MONITOR_PANEL_DETAILS.ToString(), HandleUserHasProjectManagerDashboardPrevResponseDelegate);
                }
                else
                {
                    DisplayAlert("Error", "Invalid Username/Password", "Okay");
                }
            }
            else
            {
                DisplayAlert("Error", response, "Okay");
            }
        }

        private void Handle_SignInButton_Clicked(object sender, EventArgs e)
        {
            ToggleLoading(true);
            Webservices.getLoginInformation(UsernameEntry.Text, PasswordEntry.Text, HandleResponseDelegate);
        }
    }
}
