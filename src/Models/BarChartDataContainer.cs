/*
 * Holds one bar of a chart: Arabic and English labels, the shown text, a numeric value, a color
 * and a linked entity ID.
 */
namespace calronor.Models
{
	public class BarChartDataContainer
	{
		public string ArabicKey { get; set; }
		public string EnglishKey { get; set; }
		public string DisplayedValue { get; set; }
		public decimal Value { get; set; }
		
		public string Color { get; set; }
		public string EntityID { get; set; }
	}
}
