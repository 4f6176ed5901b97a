// The app's start on the stand-in phone, as the platform's own start does it on a phone: it sets
// Xamarin.Forms going, registers the app's platform hooks, hands the push listener to the push
// plug-in and loads the app.
using System;
using lorrotec;
using PCLStorage;
using PhonePlatform;
using PushNotification.Plugin;
using Sources.Backend;
using Xamarin.Forms;

Phone.Init();
DependencyService.RegisterSingleton<IFileHelper>(new FileHelper());
DependencyService.RegisterSingleton<IConsoleHelper>(new ConsoleHelper());
CrossPushNotification.Initialize<CrossPushNotificationListener>();
Phone.Run(() => new App());

class FileHelper : IFileHelper
{
    public string DocumentsPath() => FileSystem.Current.LocalStorage.Path;
}

class ConsoleHelper : IConsoleHelper
{
    public void WriteLine(string text) => Console.Error.WriteLine(text);
}
