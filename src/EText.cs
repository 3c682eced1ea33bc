/*
 * Wraps a single string in its Text property.
 */
namespace calronor
{
    public class EText
    {
        public string Text { get; set; }

    }
}
