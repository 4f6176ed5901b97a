/*
 * Wraps the device-registration request in a job. The token given at construction is kept until
 * Start, which builds a WSRegisterDeviceForPN with it and stores it in Request before calling
 * base.Start. Termination adds nothing to the base behaviour.
 */
using Sources.Backend.Manager;
using Sources.Backend.Service.Common;
using Sources.Backend.Service.Requests;

namespace Sources.Backend.Service.Jobs
{
    public class WSRegisterDeviceForPNJob : WSRequestJob
    {
		string _deviceToken;

		public WSRegisterDeviceForPNJob(string deviceToken, ServiceNotification.WSNotification serviceNotification) : base(serviceNotification)
		{
			_deviceToken = deviceToken;
		}

		public override void Start()
		{
			ConsoleManager.Instance.WriteLine(">>>> Entering WSRegisterDeviceForPNJob::Start");
            WSRegisterDeviceForPN request = new WSRegisterDeviceForPN();
			request.DeviceToken = _deviceToken;
			Request = request;
			base.Start();
			ConsoleManager.Instance.WriteLine("<<<< Leaving WSRegisterDeviceForPNJob::Start");
		}

		public override void JobTerminated()
		{
			base.JobTerminated();
		}
	}
}
