/*
 * Static helpers shared by the pages: JSON, the app's language, font sizes and alignment, the
 * page title bar and small layout builders. The chart helpers are in AppUtils.Charts.cs.
 */
using System;
using System.Collections.Generic;
using calronor.Resx;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace calronor
{
    public static partial class AppUtils
    {
        public static T fromJson<T>(this string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        public static string toJson(object value)
        {
            return JsonConvert.SerializeObject(value);
        }

        /// <summary>
        /// The stored language, English until the user picks another one.
        /// </summary>
        public static string GetLocale()
        {
            return string.IsNullOrEmpty(Settings.Language) ? "en" : Settings.Language;
        }

        /// <summary>
        /// Applies the stored language; a change of language takes effect at the next start.
        /// </summary>
        public static void LoadCulture()
        {
            ApplyCulture(GetLocale());
        }

        /// <summary>
        /// Switches to Arabic or English for the running app without storing the choice.
        /// </summary>
        public static void SetCulture(bool isArabic)
        {
            ApplyCulture(isArabic ? "ar" : "en");
        }

        static void ApplyCulture(string locale)
        {
            var culture = DependencyService.Get<ILocalize>().SetLocale(locale);
            AppResources.Culture = RiskResources.Culture = culture;
            DataManager.IsArabic = culture.TwoLetterISOLanguageName == "ar";
        }

        public static double GetSystemFontSize(NamedSize size)
        {
            return Device.GetNamedSize(size, typeof(Label));
        }

        public static TextAlignment GetTextAlignment()
        {
            return DataManager.IsArabic ? TextAlignment.End : TextAlignment.Start;
        }

        /// <summary>
        /// Puts the title over the title background into the container; with showBackButton a
        /// back arrow on the leading side pops the page.
        /// </summary>
        public static void AddPageTitle(StackLayout container, string title, Page page, bool showBackButton = true)
        {
            var titleGrid = new Grid { HeightRequest = 50 };
            titleGrid.Children.Add(new Image { Source = ImageSource.FromResource(Constants.PAGE_TITLE_BACK_GROUND_IMAGE), Aspect = Aspect.Fill });
            titleGrid.Children.Add(new Label
            {
                Text = title,
                TextColor = Color.White,
                FontSize = GetSystemFontSize(NamedSize.Large),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            });

            if (showBackButton)
            {
                var backImage = new Image
                {
                    Source = ImageSource.FromResource(AppResources.ArrowImage),
                    WidthRequest = 32,
                    HorizontalOptions = DataManager.IsArabic ? LayoutOptions.End : LayoutOptions.Start
                };
                backImage.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => page.Navigation.PopAsync()) });
                titleGrid.Children.Add(backImage);
            }

            container.Children.Add(titleGrid);
        }

        /// <summary>
        /// A label of two spans, the bold title and the value; callers change Spans[1] later.
        /// </summary>
        public static Label GetFormattedLabel(string title, string value)
        {
            var formattedString = new FormattedString();
            formattedString.Spans.Add(new Span { Text = title + ": ", FontAttributes = FontAttributes.Bold, ForegroundColor = Color.FromHex("#2367a9") });
            formattedString.Spans.Add(new Span { Text = value });

            return new Label
            {
                FontSize = GetSystemFontSize(NamedSize.Medium),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = GetTextAlignment(),
                FormattedText = formattedString
            };
        }

        /// <summary>
        /// Two views side by side in equal columns, the first one on the reading side.
        /// </summary>
        public static Grid AddIntoHorizontalGrid(View first, View second)
        {
            var grid = new Grid { ColumnSpacing = 5 };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.Children.Add(first, DataManager.IsArabic ? 1 : 0, 0);
            grid.Children.Add(second, DataManager.IsArabic ? 0 : 1, 0);
            return grid;
        }

        /// <summary>
        /// Mirrors the controls for right-to-left reading: a control in a grid moves to the
        /// mirrored column, any other one to the mirrored position within the given width.
        /// </summary>
        public static void SwitchToArabicLayout(double width, List<View> controls)
        {
            foreach (var control in controls)
            {
                if (control.Parent is Grid grid && grid.ColumnDefinitions.Count > 1)
                    Grid.SetColumn(control, grid.ColumnDefinitions.Count - 1 - Grid.GetColumn(control) - (Grid.GetColumnSpan(control) - 1));
                else
                    control.TranslationX = width - control.Width - 2 * control.X;

                if (control is Label label)
                    label.HorizontalTextAlignment = TextAlignment.End;
            }
        }

        public static void OpenUrl(string url)
        {
            Device.OpenUri(new Uri(url));
        }
    }
}
