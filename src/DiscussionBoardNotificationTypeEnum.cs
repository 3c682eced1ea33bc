/*
 * Discussion board notification kinds for a new thread, a new part and a closed thread, numbered 1
 * to 3.
 */
namespace calronor
{
    public enum DiscussionBoardNotificationTypeEnum
    {
        NEW_THREAD = 1,
        NEW_PART = 2,
        CLOSED_THREAD = 3
    }
}
