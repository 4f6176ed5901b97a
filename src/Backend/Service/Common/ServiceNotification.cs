using System.Collections.Generic;

namespace Sources.Backend.Service.Common
{
	/// <summary>
	/// The keys of the dictionary that a job hands its notification when it ends: the error (null
	/// on success) and the job itself.
	/// </summary>
	public static class ServiceNotification
	{
		public static readonly string ServiceErrorKey = "ServiceErrorKey";
		public static readonly string ServiceJobKey = "ServiceJobKey";

		public delegate void WSNotification(Dictionary<string, object> userInfo);
	}
}
