/*
 * Start, sign in, language and sign out, then what happens when signing in or a call to the web
 * service fails.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using calronor.Resx;
using Xamarin.Forms;
using Xunit;

namespace calronor.Tests
{
    /// <summary>
    /// Drives the app through the phone device against the stub server that AppTest starts for each
    /// test: it checks the first screen, signs in or fails to, and checks pages, alerts, stored
    /// settings and DataManager's static account. A restart is a new Phone assigned from
    /// Device.Phone.Start, which reads the settings file the earlier phone wrote, so remembered
    /// credentials and the chosen language carry over only through that restart. The failure tests
    /// point the phone at a closed port or a wrong path, or stop the server after sign-in, and
    /// expect the resource message in an alert.
    /// </summary>
    public class AccountTests : AppTest
    {
        [Fact]
        public void Start_ShowsHomeInANavigationPageWithTheLoginPageOverIt()
        {
            var navigation = Assert.IsType<NavigationPage>(Phone.App.MainPage);
            Assert.IsType<HomePage>(navigation.RootPage);
            Assert.IsType<LoginPage>(Phone.CurrentPage);
            Shows(Screen, "(HomePage > LoginPage)");
            Assert.False(DataManager.IsArabic);
            Assert.Equal("en", CultureInfo.CurrentUICulture.TwoLetterISOLanguageName);
        }

        [Fact]
        public void SignIn_StoresTheAccountAndItsPrivileges_AndRemembersTheCredentials()
        {
            SignIn("manager", remember: true);

            Assert.IsType<HomePage>(Phone.CurrentPage);
            // 3 is the manager's account id in the stub server's data; the privilege flags below
            // are stored in Settings at sign-in.
            Assert.Equal(3, DataManager.CurrentUserAccount.UserAccountId);
            // The manager may see the project manager and sector dashboards only.
            Assert.True(Settings.HasProjectManagerDashboard);
            Assert.True(Settings.HasSectorManagerDashboard);
            Assert.False(Settings.HasRiskManagerDashboard);
            Assert.False(Settings.HasStrategicRiskDashboard);
            Assert.False(Settings.HasShowAllForRisks);

            // The app starts again with nobody signed in: the login page shows what was remembered.
            DataManager.CurrentUserAccount = null;
            // The static account is cleared first because DataManager outlives the phone; the new
            // phone reads the same settings file, so the login page shows the remembered name, the
            // password SignIn built as user plus "123", and the switch on.
            Phone = Device.Phone.Start(Address + "/api");
            var login = Assert.IsType<LoginPage>(Phone.CurrentPage);
            Shows(Screen, "entry \"manager\"");
            Assert.Equal("manager123", login.FindByName<Entry>("PasswordEntry").Text);
            Shows(Screen, "switch on");
        }

        [Fact]
        public void Language_IsStoredAndAppliedAtTheNextStart_WithMirroredLayoutsAndArabicTextsAndNames()
        {
            // Open signs in as admin and taps the language item, which answers with an action
            // sheet of languages rather than a new page.
            Open(AppResources.language);
            Assert.True(Phone.Alert.IsActionSheet);
            Assert.Equal(AppResources.language, Phone.Alert.Title);
            Assert.Contains(AppResources.english, Phone.Alert.Buttons);
            Run("answer " + AppResources.arabic);
            // The choice is stored at once, but IsArabic stays false until the next start applies
            // it.
            Answer(AppResources.language_selection_message);
            Assert.Equal("ar", Settings.Language);
            Assert.False(DataManager.IsArabic);

            Phone = Device.Phone.Start(Address + "/api");
            Assert.True(DataManager.IsArabic);
            var home = Screen;
            Assert.IsType<HomePage>(Phone.CurrentPage);
            // In the mirrored layout the menu label comes before its icon, so its screen line
            // number is lower; the screen is passed as the failure message.
            Assert.True(Find(home, $"label \"{AppResources.risk_register}\"") < Find(home, "ic_risks.png"), home);
            // Texts of both resource files: AppResources.risk_register and RiskResources.RiskDashboard.
            Shows(home, "label \"سجل المخاطر\"", "label \"لوحة معلومات المخاطر\"");

            var risks = Tap($"label \"{AppResources.risk_register}\"");
            Shows(risks, "label \"التخطيط والتطوير / مكتب الاستراتيجية\"");
            // The same mirroring puts the risk's text before its red circle image in the row.
            Assert.True(Find(risks, "Portal vendor delivers late") < Find(risks, "ic_red_circle.png"), risks);

            // The web service answers in the app's language: a goal's name.
            Run("back");
            // Four taps lead to a page whose goal name the web service sends in Arabic, so the
            // language reaches the service as well as the resources.
            Tap($"label \"{AppResources.StrategicPlanning}\"");
            Tap("ic_strategic_plan.png [tap]");
            Tap("squareshape-128.png [tap]");
            Shows(Tap("label \"المالي\""), "label \"خفض تكاليف التشغيل بنسبة 10%\"");
        }

        [Fact]
        public void SignOut_ForgetsTheAccountAndItsNotifications_AndShowsTheLoginPage()
        {
            SignIn();
            // Ten seconds of device time let the background checks run while the admin is signed
            // in, so there is something to forget at sign-out.
            Phone.AdvanceTime(TimeSpan.FromSeconds(10));
            Tap($"label \"{AppResources.logout}\"");

            Assert.IsType<LoginPage>(Phone.CurrentPage);
            Assert.Null(DataManager.CurrentUserAccount);
            // Nobody is signed in, so the background checks neither run nor store anything.
            int before = Phone.Notifications.Count;
            Phone.AdvanceTime(TimeSpan.FromSeconds(10));
            Assert.Equal(before, Phone.Notifications.Count);
            // Both last-notification settings are joined so that one comparison proves each one is
            // empty.
            Assert.Equal("", Settings.LastSendNotification + Settings.LastRiskApprovalNotification);

            // The next user's alerts are not compared with the admin's: the manager's board alert comes.
            SignIn("manager");
            Phone.AdvanceTime(TimeSpan.FromSeconds(10));
            // Sign-out cleared the stored alerts, so the manager's board alert counts as new and
            // appears among the notifications added after before.
            Assert.Contains("Hi, you have 1 new discussion notifications", Phone.Notifications.Skip(before).Select(n => n.Message));
        }

        /// <summary>
        /// Binding port 0 on loopback makes the system choose a free port; the port is read from
        /// the endpoint and then released by Stop, so a connection to it is refused.
        /// </summary>
        static int ClosedPort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [Fact]
        public void SignIn_WrongPassword_IsRefused()
        {
            // The admin's password from SignIn's default would be "admin123"; one character short
            // is refused by the service.
            SignIn("admin", "admin12");

            Assert.Equal("Error", Phone.Alert.Title);
            Answer("Invalid Username/Password");
            Assert.IsType<LoginPage>(Phone.CurrentPage);
            Assert.Null(DataManager.CurrentUserAccount);
            // After the refusal no control on the login page is left disabled, so the user can
            // sign in again.
            Hides(Screen, "(disabled)");
        }

        [Fact]
        public void SignIn_ServerDown_OrWrongAddress_ShowsTheResourceMessage()
        {
            // A refused connection is shown with the generic server-down text.
            Phone = Device.Phone.Start($"http://127.0.0.1:{ClosedPort()}/api");
            SignIn();
            Answer(AppResources.generic_server_down);
            Assert.IsType<LoginPage>(Phone.CurrentPage);
            Hides(Screen, "(disabled)");

            // A running server with an unknown path is shown with the wrong-endpoint text instead.
            Phone = Device.Phone.Start(Address + "/no-such-service");
            SignIn();
            Answer(AppResources.wrong_endpoint);
            Assert.Null(DataManager.CurrentUserAccount);
        }

        [Fact]
        public void FailedCall_AfterSignIn_ThePageShowsTheResourceMessage()
        {
            SignIn();
            // The server stops after sign-in, so every later call fails; the risk register shows
            // the error alert and an empty list.
            Server.StopAsync().GetAwaiter().GetResult();

            Tap($"label \"{AppResources.risk_register}\"");
            Assert.Equal(AppResources.error, Phone.Alert.Title);
            Answer(AppResources.generic_server_down);
            Shows(Screen, "list (0 rows)");

            Run("back");
            Tap($"label \"{AppResources.search_discussion_page_title}\"");
            // The discussion search fails with the same resource message through its own alert.
            Run("search 1");
            Answer(AppResources.generic_server_down);
        }
    }
}
