/*
 * Pairs an alert title with its type, and an alert type with a count.
 */
using calronor;

namespace calronor
{
    public class NotificationItem
    {
        public string AlertTitle { get; set; }
        public AlertTypeEnum AlertType { get; set; }
    }

    public class NotificationItemCount
    {
        public AlertTypeEnum AlertType { get; set; }
        public int AlertsCount { get; set; }
    }
}
