/*
 * Flat row of project and risk details in which almost every field is a string, so numbers, flags
 * and dates arrive as text and are parsed only where needed. Many fields come as Arabic and
 * English pairs, and SectorAndDepartment chooses between them with DataManager.IsArabic.
 * RiskPriorityImageSource turns RiskRankID into an icon name by way of RiskRankEnum.
 */
using calronor;


namespace calronor.Models
{
    public  class EVW_PROJECT_360 
    {
        public string RiskID { get; set; }
        public string IsSuccess { get; set; }
        public string EnglishProjectStatus { get; set; }
        public string ArabicProjectStatus { get; set; }
        public string EnglishProjectName { get; set; }
        public string ArabicProjectName { get; set; }
        public string ProjectManager { get; set; }
        public string OpenRisk { get; set; }
        public string ClosedRisk { get; set; }
        public string RiskName { get; set; }
        public string RiskDescription { get; set; }
        public string EnglishRiskTypeName { get; set; }
        public string ArabicRiskTypeName { get; set; }
        public string EnglishRiskCategoryName { get; set; }
        public string ArabicRiskCategoryName { get; set; }
        public string EnglishRiskRank { get; set; }
        public string ArabicRiskRank { get; set; }
        /// <summary>
        /// The three response plans, initial, contingency and fallback, each get parallel groups of
        /// fields further down: plan text, path, failure reason, progress details, result and rank
        /// id.
        /// </summary>
        public string InitialResponsePlanProgress { get; set; }
        public string ContingencyPlanProgress { get; set; }
        public string FallbackPlanProgress { get; set; }
        public string RiskOwner { get; set; }
        public string RiskActionOwner { get; set; }
        public string ArabicRiskStatus { get; set; }
        public string EnglishRiskStatus { get; set; }
        public string RiskClosedAt { get; set; }
        public string TargetDate { get; set; }
        public string EnglishRiskImpact { get; set; }
        public string ArabicRiskImpact { get; set; }
        public string EnglishRiskProbability { get; set; }
        public string ArabicRiskProbability { get; set; }
        public string IsWatchList { get; set; }
        public string ArabicRiskManagementName { get; set; }
        public string EnglishRiskManagementName { get; set; }
        public string ArabicSectorName { get; set; }
        public string EnglishSectorName { get; set; }
        public string ArabicRiskSource { get; set; }
        public string EnglishRiskSource { get; set; }
        /// <summary>
        /// Budget amounts are also text, so a caller has to parse them before doing any arithmetic.
        /// </summary>
        public string Budget { get; set; }
        public string SpentBudget { get; set; }
        public string CreationDate { get; set; }
        /// <summary>
        /// Result IDs for the three plans are text; their English and Arabic result names follow as
        /// pairs.
        /// </summary>
        public string InitialResponsePlanResultID { get; set; }
        public string ContingencyPlanResultID { get; set; }
        public string FallbackPlanResultID { get; set; }
        public string FirstRepPlanResultEn { get; set; }
        public string FirstResPlanResultAr { get; set; }
        public string ContingencyPlanResultEn { get; set; }
        public string ContingencyPlanResultAr { get; set; }
        public string FallbackPlanResultEn { get; set; }
        public string FallbackPlanResultAr { get; set; }
        public string RiskScore { get; set; }
        public string GoalName { get; set; }
        public string ArabicProgramName { get; set; }
        public string EnglishProgramName { get; set; }
        public string ArabicDepartmentName { get; set; }
        public string EnglishDepartmentName { get; set; }
        /// <summary>
        /// RiskPriorityImageSource reads this with int.Parse, so it must hold integer text at that
        /// point; null or non-numeric text throws there.
        /// </summary>
        public string RiskRankID { get; set; }
        public string RiskConsequences { get; set; }
        public string RiskTrigger { get; set; }
        public string ArabicClosingReason { get; set; }
        public string EnglishClosingReason { get; set; }
        public string RiskClosingRemarks { get; set; }
        public string ArabicRiskImpactRate { get; set; }
        public string EnglishRiskImpactRate { get; set; }
        public string ArabicRiskPropRate { get; set; }
        public string EnglishRiskPropRate { get; set; }
        public string InitialResponsePlan { get; set; }
        public string InitialResponsePlanExecutedAt { get; set; }
        public string InitialResponsePlanPath { get; set; }
        public string InitialResponsePlanFailureReason { get; set; }
        public string InitialResponsePlanProgressDetails { get; set; }
        public string ArabicInitialResponsePlanResult { get; set; }
        public string EnglishInitialResponsePlanResult { get; set; }
        public string InitialResRiskRankID { get; set; }
        public string ContingencyPlan { get; set; }
        public string ContingencyPlanPath { get; set; }
        public string ContingencyPlanFailureReason { get; set; }
        public string ContingencyPlanExecutedAt { get; set; }
        public string ContingencyPlanProgressDetails { get; set; }
        public string ArabicContingencyPlanResult { get; set; }
        public string EnglishContingencyPlanResult { get; set; }
        public string ContingencyPlanRiskRankID { get; set; }
        public string FallBackPlan { get; set; }
        public string FallBackPlanExecutedAt { get; set; }
        public string FallBackPlanPath { get; set; }
        public string FallBackPlanFailureReason { get; set; }
        public string FallBackPlanProgress { get; set; }
        public string FallBackPlanProgressDetails { get; set; }
        public string ArabicFallBackPlanResult { get; set; }
        public string EnglishFallBackPlanResult { get; set; }
        public string FallBackRiskRankID { get; set; }
        /// <summary>
        /// Achieved priorities are listed as three English fields and then three Arabic ones, not
        /// as pairs like the other fields.
        /// </summary>
        public string EnglishAchievedInitialResponseRiskPriority { get; set; }
        public string EnglishAchievedContingencyRiskPriority { get; set; }
        public string EnglishAchievedFallBackRiskPriority { get; set; }
        public string ArabicAchievedInitialResponseRiskPriority { get; set; }
        public string ArabicAchievedContingencyRiskPriority { get; set; }
        public string ArabicAchievedFallBackRiskPriority { get; set; }
        public string ToBeApprovedByUserID { get; set; }
        /// <summary>
        /// This count is a string, like the other numeric fields in this row.
        /// </summary>
        public string OpenDiscussionsCount { get; set; }
        /// <summary>
        /// Read-only, and rebuilt on each read. For example, sector "Finance" and department
        /// "Audit" give "Finance / Audit". string.Concat treats a null part as empty, so a missing
        /// department gives "Finance / ".
        /// </summary>
        public string SectorAndDepartment {
            get
            {
                // The language flag is checked on every get, so a change of language shows on the
                // next read without touching the object.
                if (DataManager.IsArabic)
                    return string.Concat(this.ArabicSectorName, " / ", this.ArabicDepartmentName );
                else
                    return string.Concat(this.EnglishSectorName , " / " , this.EnglishDepartmentName );
            }
        }
        /// <summary>
        /// Maps rank values to circle icon names: 2 red, 3 orange, 4 yellow, 5 and 6 green; any
        /// other integer also gives green.
        /// </summary>
        public string RiskPriorityImageSource
        {
            get
            {
                // Each branch parses RiskRankID again, so a value of 5 is parsed four times before
                // it matches LOW_RISK.
                if (int.Parse(this.RiskRankID) == (int)RiskRankEnum.EXTREME_RISK)
                    return "ic_red_circle";
                else if(int.Parse(this.RiskRankID) == (int)RiskRankEnum.HIGH_RISK)
                    return "ic_orange_circle";
                else if(int.Parse(this.RiskRankID) == (int)RiskRankEnum.MODERATE_RISK)
                    return "ic_yellow_circle";
                else if(int.Parse(this.RiskRankID) == (int)RiskRankEnum.LOW_RISK)
                    return "ic_green_circle";
                else if(int.Parse(this.RiskRankID) == (int)RiskRankEnum.TRIVIAL_RISK)
                    return "ic_green_circle";
                else
                    return "ic_green_circle";
            }
        }
    }
}
