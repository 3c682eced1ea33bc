/*
 * Discussion board status, with OPEN as 1 and CLOSED as 2; zero has no name.
 */
namespace calronor
{
    public enum DiscussionBoardStatusEnum
    {
        OPEN = 1,
        CLOSED = 2
    }
}
