/*
 * Holds a discussion board status id with Arabic and English names.
 */
namespace calronor
{
    public class DiscussionBoardStatus
    {
        public int DiscussionBoardStatusID { get; set; }
        public string NameAr { get; set; }
        public string NameEn { get; set; }
    }
}
