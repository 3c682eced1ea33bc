/*
 * Two screen size modes, Normal as 1 and Big as 2, so the default value zero matches neither.
 */
namespace calronor
{
    public enum CurrentScreenSizeEnum
    {
      Normal = 1, Big = 2
    }
}
