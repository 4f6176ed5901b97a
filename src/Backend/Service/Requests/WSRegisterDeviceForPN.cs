/*
 * Builds the request that registers a push-notification token under the server's
 * restmessagebroker/pns subpath. The constructor sets the subpath; Start reads device details from
 * CrossDeviceInfo, fills PostInfo with the method name and four positional arguments, and then
 * hands over to the base request. Responses get only the base parsing.
 */
using Sources.Backend.Common;
using Sources.Backend.Manager;
using Sources.Backend.Service.Common;
using DeviceInfo.Plugin;
using DeviceInfo.Plugin.Abstractions;
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Sources.Backend.Service.Requests
{
    public class WSRegisterDeviceForPN : WSBaseRequest
    {
        const string WSRegisterDeviceSubPath  = "restmessagebroker/pns";
        const string WSRegisterDeviceFunction = "registerDevice";

        public WSRegisterDeviceForPN()
        {
			Subpath = WSRegisterDeviceSubPath;
        }
        
		public string DeviceToken { get; set; }
        public override void Start()
        {
            ConsoleManager.Instance.WriteLine(">>>> Entering WSRegisterDeviceForPN::Start");

			// Construct post arguments in Dictionary
			var postInfo = new Dictionary<string, string>();

			// Get Info device
			var deviceInfo = CrossDeviceInfo.Current;

			string devicePlateform = DevicePlateformeToString(deviceInfo.Platform);

			// Positional arguments: arg1 is the token, arg2 the device model, arg3 the platform
			// name and arg4 the OS version, so DeviceToken has to be set before Start.
			postInfo.Add(WSUtils.WSKeyMethod, WSRegisterDeviceFunction);
			postInfo.Add("arg1", DeviceToken);
			postInfo.Add("arg2", deviceInfo.Model);
			postInfo.Add("arg3", devicePlateform);
			postInfo.Add("arg4", deviceInfo.Version);

			PostInfo = postInfo;

			base.Start();
            ConsoleManager.Instance.WriteLine("<<<< Leaving WSRegisterDeviceForPN::Start");
		}

        public override void ParseXMLResponse(XDocument xdoc)
        {
            base.ParseXMLResponse(xdoc);
            
        }

		/// <summary>
		/// Maps the platform enum to the name sent as arg3; any value outside the four listed cases
		/// is sent as "Undefined".
		/// </summary>
		string DevicePlateformeToString(Platform platform)
		{
			string devicePlateform = "Undefined";

			switch (platform)
			{
				case Platform.Android:
					devicePlateform = "Android";
					break;
				case Platform.iOS:
					devicePlateform = "iOS";
					break;
				case Platform.Windows:
					devicePlateform = "Windows";
					break;
				case Platform.WindowsPhone:
					devicePlateform = "WindowsPhone";
					break;
				default:
					break;
			}

			return devicePlateform;
		}
    }
}
