/*
 * Pairs an alert type with the number of alerts of that type.
 */
using calronor.Models;

namespace calronor.Models
{
	public class EPlanAlert
    {
        public int AlertsCount { get; set; }
		public AlertTypeEnum AlertType { get; set; }
	}
}
