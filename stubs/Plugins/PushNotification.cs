// Stand-in for the Xam.Plugin.PushNotification plug-in, which no registry serves. Register issues
// this install a device token, kept in the local storage so that the install keeps it, and reports
// it to the listener from another thread, as the push service does. No message is ever pushed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using PushNotification.Plugin.Abstractions;

namespace PushNotification.Plugin.Abstractions
{
    public enum DeviceType
    {
        Android,
        iOS,
        WindowsPhone,
        Windows
    }

    public interface IPushNotificationListener
    {
        void OnMessage(IDictionary<string, object> Parameters, DeviceType deviceType);
        void OnRegistered(string Token, DeviceType deviceType);
        void OnUnregistered(DeviceType deviceType);
        void OnError(string message, DeviceType deviceType);
    }
}

namespace PushNotification.Plugin
{
    public class CrossPushNotification
    {
        static IPushNotificationListener _listener;

        public static CrossPushNotification Current { get; } = new CrossPushNotification();

        // A platform's start hands the app's listener in.
        public static void Initialize<T>() where T : IPushNotificationListener, new()
        {
            _listener = new T();
        }

        public void Register()
        {
            Task.Run(() =>
            {
                string tokenFile = Path.Combine(PCLStorage.FileSystem.Current.LocalStorage.Path, "push-token");
                if (!File.Exists(tokenFile))
                {
                    File.WriteAllText(tokenFile, Guid.NewGuid().ToString("N"));
                }
                _listener.OnRegistered(File.ReadAllText(tokenFile), DeviceType.Android);
            });
        }
    }
}
