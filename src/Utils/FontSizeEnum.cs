/*
 * Three font sizes, implicitly numbered 0 to 2, smallest first.
 */
namespace calronor.Utils
{
    public enum FontSizeEnum
    {
        SMALL,
        MEDIUM, 
        LARRGE
    }
}
