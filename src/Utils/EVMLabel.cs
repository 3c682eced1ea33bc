/*
 * Label that picks its font from an explicit size or, when none is given, from the stored screen
 * size setting, then sets colour and weight by label type.
 */
using Xamarin.Forms;

namespace calronor.Utils
{
    public class EVMLabel : Label
    {
        public EVMLabel(LabelTypeEnum labelType ,FontSizeEnum? fontSize = null)
        {
            // An explicit fontSize takes precedence over Settings.CurrentScreenSize.
            if (fontSize.HasValue)
            {
                switch (fontSize)
                {
                    case FontSizeEnum.SMALL:
                        Font = Font.SystemFontOfSize(NamedSize.Small);
                        break;
                    case FontSizeEnum.MEDIUM:
                        Font = Font.SystemFontOfSize(NamedSize.Medium);
                        break;
                    case FontSizeEnum.LARRGE:
                        Font = Font.SystemFontOfSize(NamedSize.Large);
                        break;
                }
            }
            else
            {
                // Any screen size value other than Normal or Big leaves the font at the Label
                // default.
                switch ((CurrentScreenSizeEnum)Settings.CurrentScreenSize)
                {
                    case CurrentScreenSizeEnum.Normal :
                        Font = Font.SystemFontOfSize(NamedSize.Medium);
                        break;
                    case CurrentScreenSizeEnum.Big :
                        Font = Font.SystemFontOfSize(NamedSize.Large);
                        break;
                }
            }

            // Captions are bold with a minimum width of 120; other types only get a colour, and
            // unlisted types keep the defaults.
            switch (labelType)
            {
                case LabelTypeEnum.CAPTION:
                    TextColor = Color.FromHex("#00b0ea");
                    FontAttributes = FontAttributes.Bold;
                    MinimumWidthRequest = 120;
                    break;
                case LabelTypeEnum.VALUE:
                    TextColor = Color.Gray;
                    break;
                case LabelTypeEnum.MENU_LABEL:
                    TextColor = Color.Black;
                    break;
                default:
                    break;
            }
        }
    }
}
