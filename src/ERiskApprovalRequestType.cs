/*
 * Holds a risk approval request type's string id with English and Arabic names.
 */
namespace calronor
{
    public class ERiskApprovalRequestType
    {
        public string RiskApprovalRequestTypeID { get; set; }
        public string NameEn { get; set; }
        public string NameAr { get; set; }
    }
}
