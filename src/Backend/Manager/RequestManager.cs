using Sources.Backend.Manager;
using Sources.Backend.Service.Common;
using Sources.Backend.Service.Jobs;
using Sources.Backend.Service.JobsManagement;

namespace Sources.Backend.Manager
{
	/// <summary>
	/// Request manager.
	/// </summary>
	public sealed class RequestManager
	{
		/// <summary>
		/// The instance.
		/// </summary>
		private static readonly RequestManager _instance = new RequestManager();

		/// <summary>
		/// When true, WSBaseRequest.Start turns off error presentation for the requests it starts.
		/// An obsolete-version reply still turns presentation back on.
		/// </summary>
		public static bool IsSilentMode = false;

		/// <summary>
		/// The job queue.
		/// </summary>
		private JobQueue _jobQueue;

		/// <summary>
		/// Initializes a new instance of the <see cref="Sources.Backend.Manager.RequestManager"/> class.
		/// </summary>
		public RequestManager()
		{
			// Every Perform call goes through this single queue, so jobs run one at a time in the
			// order they were added.
			_jobQueue = new JobQueue();
		}
		
		/// <summary>
		/// Gets the instance.
		/// </summary>
		/// <value>The instance.</value>
		public static RequestManager Instance {
			get { return _instance; }
		}

		/// <summary>
		/// Performs the get article.
		/// </summary>
		/// <param name="serviceNotification">Service notification.</param>
		public void PerformGetArticle(ServiceNotification.WSNotification serviceNotification)
		{
			WSGetArticleJob job = new WSGetArticleJob (serviceNotification);
			_jobQueue.AddJobToQueue (job);
		}

		/// <summary>
		/// Performs the initialization.
		/// </summary>
		/// <param name="initConst">Init const.</param>
		/// <param name="serviceNotification">Service notification.</param>
		public void PerformInitialization(string initConst, ServiceNotification.WSNotification serviceNotification)
		{
			WSInitializationJob job = new WSInitializationJob (initConst, serviceNotification);
			_jobQueue.AddJobToQueue (job);
		}

		/// <summary>
		/// Performs the register device for PN.
		/// </summary>
		/// <param name="deviceToken">Device token.</param>
		public void PerformRegisterDeviceForPN(string deviceToken)
		{
			// No notification callback is passed, so no caller is told when this job ends. Errors
			// can still be presented by the job itself.
			WSRegisterDeviceForPNJob job = new WSRegisterDeviceForPNJob (deviceToken, null);
			_jobQueue.AddJobToQueue (job);
		}
	}
}
