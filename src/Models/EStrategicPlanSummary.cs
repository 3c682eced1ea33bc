/*
 * Plain data holders for strategic plan dashboards at four levels of detail: the whole plan, a
 * goal category, a project and a last-level instance. They hold only auto-properties and no logic,
 * so whatever fills them decides any link between actual and planned progress or between approved
 * and spent budget. Budgets are int, while progress and scores are decimal.
 */
namespace calronor.Models
{
  /// <summary>
  /// Summary of one plan, keyed by SWOTAnalysisID and covering FromYear to ToYear, with counts of
  /// goals and projects.
  /// </summary>
  public  class EStrategicPlanSummary
    {
        public int SWOTAnalysisID { get; set; }
        public string Name { get; set; }
        public int FromYear { get; set; }
        public int ToYear { get; set; }
        public int GoalsCount { get; set; }
        public int ProjectsCount { get; set; }
        public decimal ActualProgress { get; set; }
        public decimal PlannedProgress { get; set; }
        public decimal KPIScore { get; set; }
        public decimal RiskScore { get; set; }
        public int ApprovedBudget { get; set; }
        public int SpentBudget { get; set; }
        public int LevelConfiguration { get; set; }
    }
    /// <summary>
    /// Summary of one goal category in a plan, linked to the plan by SWOTAnalysisId, with names in
    /// both Arabic and English.
    /// </summary>
    public class EStrategicPlanCategorySummary 
    {
        public int SWOTAnalysisId { get; set; }
        public int SWOTAnalysisGoalCategoryId { get; set; }
        public string NameAr { get; set; }
        public string NameEn { get; set; }
        public int GoalsCount { get; set; }
        public int KPIsCount { get; set; }
        public decimal ActualProgress { get; set; }
        public decimal PlannedProgress { get; set; }
        public decimal KPIScore { get; set; }
        public decimal RiskScore { get; set; }
        public int ApprovedBudget { get; set; }
        public int SpentBudget { get; set; }
    }
    /// <summary>
    /// Summary of one project, linked to its goal by SWOTAnalysisGoalId; unlike the other summaries
    /// it counts tasks and has no KPI score.
    /// </summary>
    public class EstrategicPlanProjectSummary 
    {
        public int ProjectId { get; set; }
        public int SWOTAnalysisGoalId { get; set; }
        public string NameAr { get; set; }
        public string NameEn { get; set; }
        public decimal ActualProgress { get; set; }
        public decimal PlannedProgress { get; set; }
        public decimal RiskScore { get; set; }
        public int TasksCount { get; set; }
        public int ApprovedBudget { get; set; }
        public int SpentBudget { get; set; }
    }
    /// <summary>
    /// Summary of one instance of the plan's last level; it has a LevelOrder and a single Name
    /// instead of Arabic and English names.
    /// </summary>
    public class EStrategicPlanLevelInstanceSummary
    {
        public int SWOTAnalysisId { get; set; }
        public int SWOTAnalysisLastLevelInstanceID { get; set; }
        public int SWOTAnalysisLastLevelID { get; set; }
        public int LevelOrder { get; set; }
        public string Name { get; set; }
        public int KPIsCount { get; set; }
        public decimal ActualProgress { get; set; }
        public decimal PlannedProgress { get; set; }
        public decimal KPIScore { get; set; }
        public decimal RiskScore { get; set; }
        public int ApprovedBudget { get; set; }
        public int SpentBudget { get; set; }
    }
}
