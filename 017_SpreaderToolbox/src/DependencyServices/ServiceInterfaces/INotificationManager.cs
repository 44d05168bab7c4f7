/*
 * Notification contract with initialization, scheduling by title and message that returns an int,
 * receiving, and a NotificationReceived event.
 */
using System;

namespace SpreaderToolbox.DependencyServices.ServiceInterfaces
{
    public interface INotificationManager
    {
        event EventHandler NotificationReceived;
        void Initialize();
        int ScheduleNotification(string title, string message);

        void ReceiveNotification(string title, string message);
    }
}
