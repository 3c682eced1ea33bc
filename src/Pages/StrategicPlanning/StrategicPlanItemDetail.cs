/*
 * A plain data object that StrategicPlanItemCustomCell binds to; its labels, icon choice and tap
 * handlers all read these properties.
 */
using calronor.Models;

namespace calronor.Pages.StrategicPlanning
{
    public class StrategicPlanItemDetail
    {
        public StrategicPlanItemTypeEnum ItemType { get; set; }
        /// <summary>
        /// Kept as text; the dashboard tap converts it with Int32.Parse.
        /// </summary>
        public string ItemID { get; set; }
        public string ItemName { get; set; }
        public decimal ActualProgress { get; set; }
        public decimal PlannedProgress { get; set; }
        public decimal SpentBudget { get; set; }
        public decimal TotalBudget { get; set; }
        public decimal RiskScore { get; set; }
        public decimal KPIScore { get; set; }
        public int LevelInstanceOrder { get; set; }
        public int SWOTAnalysisID { get; set; }
    }
}
