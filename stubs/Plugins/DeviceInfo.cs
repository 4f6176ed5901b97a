// Stand-in for the Xam.Plugin.DeviceInfo plug-in, which no registry serves: the device is this
// machine, seen as the Android phone that the stand-in platform is.
using System;
using DeviceInfo.Plugin.Abstractions;

namespace DeviceInfo.Plugin.Abstractions
{
    public enum Platform
    {
        Android,
        iOS,
        WindowsPhone,
        Windows
    }
}

namespace DeviceInfo.Plugin
{
    public static class CrossDeviceInfo
    {
        public static DeviceInformation Current { get; } = new DeviceInformation();
    }

    public class DeviceInformation
    {
        public Platform Platform => Platform.Android;

        public string Model => Environment.MachineName;

        public string Version => Environment.OSVersion.Version.ToString();
    }
}
