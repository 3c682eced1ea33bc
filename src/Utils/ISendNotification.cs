namespace calronor.Utils
{
    public interface ISendNotification
    {
        /// <summary>Allow apps to send notifications.</summary>
        void SendNotification(string title, string message, string extraInfo, int notificationID);
    }
}
