/*
 * Label roles for caption, value and menu label, implicitly numbered 0 to 2.
 */
namespace calronor.Utils
{
    public enum LabelTypeEnum
    {
        CAPTION, VALUE, MENU_LABEL
    }
}
