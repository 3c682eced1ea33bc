/*
 * Contract that resolves a CultureInfo from a locale string and sets the locale, which also
 * returns a CultureInfo.
 */
using System.Globalization;

namespace calronor
{
    public interface ILocalize
    {
        CultureInfo GetCurrentCultureInfo(string locale);
        CultureInfo SetLocale(string locale); 
    }
}
