/*
 * Filter set for risk reports in which every criterion is nullable, so any of them can be left
 * null. TargetDate alone is a string rather than a DateTime, while FromCreationDate and
 * ToCreationDate give a creation date range.
 */
using System;

namespace calronor.Models
{
   public class RiskReportsSearchParam
    {
        public int? SWOTAnalysisID { get; set; }
        public int? GoalID { get; set; }
        public int? ProjectID { get; set; }
        public int? ProgramID { get; set; }
        public int? RiskTypeID { get; set; }
        public int? RiskManagementStrategyID { get; set; }
        public int? RiskStatusID { get; set; }
        /// <summary>
        /// A three-state flag that can be true, false or null.
        /// </summary>
        public bool? ClosedSuccessfully { get; set; }
        public int? SectorID { get; set; }
        public int? DepartmentID { get; set; }
        public int? RiskOwnerUserID { get; set; }
        public int? RiskActionOwnerUserID { get; set; }
        public int? RiskSourceID { get; set; }
        public int? CategoryID { get; set; }
        public int? RiskRankID { get; set; }
        public DateTime? FromCreationDate { get; set; }
        public DateTime? ToCreationDate { get; set; }
        public string TargetDate { get; set; }
        public DateTime? ToBeClosedBefore { get; set; }
        public bool? OverDue { get; set; }
        public bool? ShowAll { get; set; }
        public bool? HideDetails { get; set; }
        public int? CurrentUserAccountID { get; set; }
        public int? HighRisksCount { get; set; }
        public int? RiskScore { get; set; }
        /// <summary>
        /// StrategicRisksOnly and OperationRisksOnly are separate flags, so both can be set at the
        /// same time.
        /// </summary>
        public bool? StrategicRisksOnly { get; set; }
        public bool? OperationRisksOnly { get; set; }
        public int? ProjectManagerUserAccountID { get; set; }
        public bool? SectorLevelRiskOnly { get; set; }
        /// <summary>
        /// Unlike the other filters, this one and ShowAll and HideDetails are flags rather than
        /// criteria on a risk field.
        /// </summary>
        public bool? SetCurrentSWOTAnalysisID { get; set; }
    }
}
