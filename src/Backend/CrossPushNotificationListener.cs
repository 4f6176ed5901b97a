/*
 * Receives the push-notification plugin's callbacks. A newly issued registration token is passed
 * straight to RequestManager so the device can be registered with the server; incoming messages
 * are ignored, and unregistration and errors are only written to the console.
 */
using PushNotification.Plugin;
using PushNotification.Plugin.Abstractions;
using Sources.Backend;
using Sources.Backend.Manager;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Sources.Backend
{
	public class CrossPushNotificationListener : IPushNotificationListener
	{
		public CrossPushNotificationListener()
		{
		}

		// PushNotification messages

		public void OnMessage(IDictionary<string, object> Parameters, DeviceType deviceType)
		{
		}

		public void OnRegistered(string Token, DeviceType deviceType)
		{
			RequestManager.Instance.PerformRegisterDeviceForPN(Token);
		}

		public async void OnUnregistered(DeviceType deviceType)
		{
			ConsoleManager.Instance.WriteLine("CrossPushNotificationListener::OnUnregistered");
		}

		public void OnError(string message, DeviceType deviceType)
		{
			ConsoleManager.Instance.WriteLine("CrossPushNotificationListener::OnError: " + message);
		}
	}
}
