/*
 * One KPI reading for a dashboard, holding the raw decimal value, target and score beside
 * preformatted text, labels and a CSS class for display. ReadingStartDate is a DateTime, while
 * ReadingDate is already text; ReadingsCount is a plain int.
 */
using System;

namespace calronor.Models
{
   public class KPIReadingsDashboardResult
    {
        public DateTime ReadingStartDate { get; set; }
        public string ReadingDate { get; set; }
        public decimal ReadingValue { get; set; }
        public decimal ReadingTarget { get; set; }
        public decimal ReadingScore { get; set; }
        public string FormattedReadingValue { get; set; }
        public string FormattedReadingTarget { get; set; }
        public decimal CompareToTargetPer { get; set; }
        public string Css { get; set; }
        public string ReadingValueLabel { get; set; }
        public string TargetValueLabel { get; set; }
        public string ScoreValueLabel { get; set; }
        public int ReadingsCount { get; set; }
    }
}
