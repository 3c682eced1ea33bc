/*
 * Contract for an object that holds a list of Xamarin.Forms views and a flag that records whether
 * it has been switched to Arabic.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace calronor.Utils
{
    public interface ISwitchtableToArabic
    {
        List<View> ControlList { get; set; }
        bool SwitchedToArabic { get; set; }
    }
}
