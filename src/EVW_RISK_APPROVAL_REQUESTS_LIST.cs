/*
 * Holds one row of a risk approval request listing as strings: risk and request ids, risk and
 * project names, and sector, department, approval type and sender names, each in English and
 * Arabic.
 */
namespace calronor
{
    public class EVW_RISK_APPROVAL_REQUESTS_LIST
    {
        public string RiskID;
        public string RiskApprovalRequestID;
        public string RiskName;
        public string EnglishProjectName;
        public string ArabicProjectName;
        public string EnglishRiskSectorName;
        public string ArabicRiskSectorName;
        public string EnglishRiskDepartmentName;
        public string ArabicRiskDepartmentName;
        public string EnglishApprovalTypeName;
        public string ArabicApprovalTypeName;
        public string PendingAt;
        public string AssignedOn;
        public string EnglishSentFromSector;
        public string ArabicSentFromSector;
        public string EnglishSentFromDepartment;
        public string ArabicSentFromDepartment;
    }
}
