using System;

namespace Evsavik.Interfaces
{
    /// <summary>
    /// Sends and receives messages between parts of the app that do not know each other
    /// (keys in AppConstants.MessagingCenterKeys).
    /// </summary>
    public interface IMessagingService
    {
        void Send<TSender>(TSender sender, string message) where TSender : class;
        void Send<TSender, TArgs>(TSender sender, string message, TArgs args) where TSender : class;
        void Subscribe<TSender>(object subscriber, string message, Action<TSender> callback) where TSender : class;
        void Subscribe<TSender, TArgs>(object subscriber, string message, Action<TSender, TArgs> callback) where TSender : class;
        void Unsubscribe<TSender>(object subscriber, string message) where TSender : class;
        void Unsubscribe<TSender, TArgs>(object subscriber, string message) where TSender : class;
    }
}
