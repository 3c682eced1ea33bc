/*
 * Request shapes for risk approval: remarks attached to one approval request by a user, and a
 * search filter whose ids are public string fields.
 */
namespace calronor
{
    public class ERiskRequestApprovalRemarks
    {
        public int RiskApprovalRequestID { get; set; }

        public string Remarks { get; set; }

        public int CurrentUserAccountID { get; set; }

    }
    public class ERiskApprovalRequestListSearch
    {
        public string FilterType;
        public string FilterBySectorId;
        public string FilterByDepartmentId;

        public string CurrentUserAccountID;
        public string CurrentUserSectorID;
        public string CurrentUserDepartmentID;

        public string RiskApprovalRequestTypeId;
    }
}
