/*
 * XAML markup extension that turns the resource key given as Text into a localized string. The
 * constructor resolves the culture once through the platform ILocalize service. ProvideValue looks
 * the key up in the AppResources resource set for that culture. It returns an empty string for a
 * null key and the key itself when no entry exists.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Resources;
using System.Reflection;
using calronor.Resx;

namespace calronor
{
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        const string ResourceId = "calronor.Resx.AppResources";

        readonly System.Globalization.CultureInfo ci;

        public TranslateExtension()
        {
            var localize = DependencyService.Get<ILocalize>();
            ci = localize.GetCurrentCultureInfo(AppUtils.GetLocale());
        }

        public string Text { set; get; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Text == null)
            {
                return "";
            }

            string translation = new ResourceManager(ResourceId, typeof(TranslateExtension).GetTypeInfo().Assembly).GetString(Text, ci);

            if (translation == null)
            {
                translation = Text;
            }

            return translation;
        }
    }
}
