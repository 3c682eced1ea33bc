/*
 * The app's stored preferences, each a static property over CrossSettings.Current. Strings
 * default to empty, flags to false.
 */
using Plugin.Settings;
using Plugin.Settings.Abstractions;

namespace calronor
{
    /// <summary>
    /// Each getter reads through CrossSettings.Current at the time of the call, so nothing is
    /// cached here. Each key is the property's own name through nameof, so renaming a property
    /// changes its key and loses the value stored under the old name.
    /// </summary>
    public static class Settings
    {
        /// <summary>
        /// These are the values meant for CurrentScreenSize.
        /// </summary>
        public static class ScreenSize
        {
            public const int smallWidth = 1;
            public const int largeWidth = 2;
        }

        /// <summary>
        /// This expression-bodied property fetches CrossSettings.Current on every access.
        /// </summary>
        static ISettings AppSettings => CrossSettings.Current;

        public static int CurrentScreenSize
        {
            // The default 0 matches neither ScreenSize constant, so 0 means no size has been
            // stored.
            get => AppSettings.GetValueOrDefault(nameof(CurrentScreenSize), 0);
            set => AppSettings.AddOrUpdateValue(nameof(CurrentScreenSize), value);
        }

        public static string WebServiceAddress
        {
            get => AppSettings.GetValueOrDefault(nameof(WebServiceAddress), string.Empty);
            set => AppSettings.AddOrUpdateValue(nameof(WebServiceAddress), value);
        }

        /// <summary>
        /// HomePage stores "ar" or "en" here. While it is empty, AppUtils.GetLocale falls back to
        /// "en".
        /// </summary>
        public static string Language
        {
            get => AppSettings.GetValueOrDefault(nameof(Language), string.Empty);
            set => AppSettings.AddOrUpdateValue(nameof(Language), value);
        }

        public static string Username
        {
            get => AppSettings.GetValueOrDefault(nameof(Username), string.Empty);
            set => AppSettings.AddOrUpdateValue(nameof(Username), value);
        }

        public static string Password
        {
            get => AppSettings.GetValueOrDefault(nameof(Password), string.Empty);
            set => AppSettings.AddOrUpdateValue(nameof(Password), value);
        }

        public static bool RememberMe
        {
            get => AppSettings.GetValueOrDefault(nameof(RememberMe), false);
            set => AppSettings.AddOrUpdateValue(nameof(RememberMe), value);
        }

        /// <summary>
        /// Logout resets this and LastRiskApprovalNotification to empty.
        /// </summary>
        public static string LastSendNotification
        {
            get => AppSettings.GetValueOrDefault(nameof(LastSendNotification), string.Empty);
            set => AppSettings.AddOrUpdateValue(nameof(LastSendNotification), value);
        }

        public static string LastRiskApprovalNotification
        {
            get => AppSettings.GetValueOrDefault(nameof(LastRiskApprovalNotification), string.Empty);
            set => AppSettings.AddOrUpdateValue(nameof(LastRiskApprovalNotification), value);
        }

        /// <summary>
        /// HomePage passes this as ShowAll in the risk register search.
        /// </summary>
        public static bool HasShowAllForRisks
        {
            get => AppSettings.GetValueOrDefault(nameof(HasShowAllForRisks), false);
            set => AppSettings.AddOrUpdateValue(nameof(HasShowAllForRisks), value);
        }

        /// <summary>
        /// These four dashboard flags, like every flag here, read false until something stores
        /// true.
        /// </summary>
        public static bool HasStrategicRiskDashboard
        {
            get => AppSettings.GetValueOrDefault(nameof(HasStrategicRiskDashboard), false);
            set => AppSettings.AddOrUpdateValue(nameof(HasStrategicRiskDashboard), value);
        }

        public static bool HasRiskManagerDashboard
        {
            get => AppSettings.GetValueOrDefault(nameof(HasRiskManagerDashboard), false);
            set => AppSettings.AddOrUpdateValue(nameof(HasRiskManagerDashboard), value);
        }

        public static bool HasSectorManagerDashboard
        {
            get => AppSettings.GetValueOrDefault(nameof(HasSectorManagerDashboard), false);
            set => AppSettings.AddOrUpdateValue(nameof(HasSectorManagerDashboard), value);
        }

        public static bool HasProjectManagerDashboard
        {
            get => AppSettings.GetValueOrDefault(nameof(HasProjectManagerDashboard), false);
            set => AppSettings.AddOrUpdateValue(nameof(HasProjectManagerDashboard), value);
        }
    }
}
