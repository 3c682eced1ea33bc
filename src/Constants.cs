/*
 * Shared settings for the app: list page sizes, two numeric display formats, the resource path of
 * a title background image, the labels of the approval request filters, string codes for screens
 * and an enum of element codes.
 */
namespace calronor
{
	public static class Constants
	{
		public const int PARTICIPANT_PAGE_SIZE = 5;
		public const int DISCUSSION_BOARD_PAGE_SIZE = 8;
		/// <summary>
		/// Custom .NET numeric format with group separators and at most two decimals, so in an
		/// invariant culture 1234.5 shows as "1,234.5" and 1234 as "1,234".
		/// </summary>
		public const string NumberWithTwoDecimalsFormat = "#,0.##";
		public const string NumberWithZeroDecimalsFormat = "#,0";
		public const string PAGE_TITLE_BACK_GROUND_IMAGE = "calronor.Resources.Blue_glossy_Background.jpg";
		/// <summary>
		/// This is static but not readonly, so other code can replace the array or change its
		/// entries at run time.
		/// </summary>
		public static string[] RISK_APPROVAL_REQUEST_TYPES = new string[]{
			"Pending At Me", "Pending At My Team", "Sent From Me", "Sent From My Sector",
			"Sent From My Department", "Waiting For My Sector", "Waiting For My Department",
			"All", "Managed Projects"
		};
	}

	public class OBJECT_CODES{
		public OBJECT_CODES ()
		{
		}

		public static string RISKS_LIST = "RISKS_LIST";
		public static string PROJ_MANAGER_RISK_MONITOR_PANEL = "PROJ_MANAGER_RISK_MONITOR_PANEL";
		public static string SECTOR_RISK_MONITOR_PANEL = "SECTOR_RISK_MONITOR_PANEL";
		public static string RISK_MGMT_MONITOR_PANEL = "RISK_MGMT_MONITOR_PANEL";
		public static string SENIOR_MGMT_RISK_MONITOR_PANEL = "SENIOR_MGMT_RISK_MONITOR_PANEL";
	}

	public enum ELEMENT_CODES
	{
		EDIT,
		SHOW_MONITOR_PANEL_DETAILS
	}

}
