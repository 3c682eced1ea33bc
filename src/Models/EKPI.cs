/*
 * Holds a KPI's ID and name, plus the IDs of its aggregation method and calculation frequency.
 */
using calronor.Models;

namespace calronor.Models
{
    public class EKPI
    {
        public int KPIID { get; set; }
        public string Name { get; set; }
        public int KPIAggregationMethodID { get; set; }
        public int KPICalculationFrequencyTypeID { get; set; }
    }
}
