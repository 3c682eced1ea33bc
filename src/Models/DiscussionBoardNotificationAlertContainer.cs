/*
 * Carries a discussion-board notification type with its count, Arabic and English messages and an
 * entity ID.
 */
namespace calronor.Models
{
	public class DiscussionBoardNotificationAlertContainer
	{
		public int DiscussionBoardNotificationTypeID { get; set; }
		public string DisplayMessageAr { get; set; }
		public string DisplayMessageEn { get; set; }
		public int NotificationsCount { get; set; }
		public int EntityID { get; set; }
	}
}
