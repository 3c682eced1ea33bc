/*
 * Carries a result summary linked to one user account and one discussion board.
 */
namespace calronor
{
    public class Conclusion
    {
        public string ResultSummary { get; set; }
        public int UserAccountId { get; set; }
        public int DiscussionBoardId { get; set; }
    }
}
