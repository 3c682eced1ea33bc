/*
 * Collects a KPI's totals for value, target and score, together with the results of its individual
 * readings, for a dashboard.
 */
using System.Collections.Generic;
using calronor.Models;

namespace calronor.Models
{
    public class KPIDashboardResult
    {
        public int KPIID { get; set; }
        public decimal TotalValue { get; set; }
        public decimal TotalTarget { get; set; }
        public decimal TotalScore { get; set; }
        public List<KPIReadingsDashboardResult> ReadingsResults { get; set; }
    }
}
