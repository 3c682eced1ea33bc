/*
 * Summarizes one strategic-plan goal within a SWOT analysis: its project and KPI counts, actual
 * versus planned progress, KPI and risk scores, and approved versus spent budget as whole numbers.
 */
namespace calronor.Models
{
    public class EStrategicPlanGoalSummary
    {
        public int SWOTAnalysisId { get; set; }

        public int SWOTAnalysisGoalId { get; set; }

        public int SWOTAnalysisGoalCategoryId { get; set; }
        
        public string Name { get; set; }

        public int ProjectsCount { get; set; }

        public int KPIsCount { get; set; }

        public decimal ActualProgress { get; set; }

        public decimal PlannedProgress { get; set; }

        public decimal KPIScore { get; set; }

        public decimal RiskScore { get; set; }

        public int ApprovedBudget { get; set; }

        public int SpentBudget { get; set; }

    }
}
