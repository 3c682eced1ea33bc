/*
 * What the app holds in memory while it runs: the signed-in account, whether the Arabic layout
 * is in use, and the discussion board whose comments are open (null when none).
 */
namespace calronor
{
    public static class DataManager
    {
        public static UserAccount CurrentUserAccount { get; set; }
        public static bool IsArabic { get; set; }
        public static int? CurrentlyOpenedDiscussionBoard { get; set; }
    }
}
