using Sources.Backend.Service.Requests;
using Sources.Backend.Service.Common;
using Sources.Backend.Manager;

namespace Sources.Backend.Service.Jobs
{
	/// <summary>
	/// WS initialization job.
	/// </summary>
	public class WSInitializationJob : WSRequestJob
	{
		/// <summary>
		/// The const init.
		/// </summary>
		private string _constInit;

		/// <summary>
		/// Initializes a new instance of the <see cref="Sources.Backend.Service.Jobs.WSInitializationJob"/> class.
		/// </summary>
		/// <param name="constInit">Const init.</param>
		/// <param name="serviceNotification">Service notification.</param>
		public WSInitializationJob (string constInit, ServiceNotification.WSNotification serviceNotification) : base(serviceNotification)
		{
			_constInit = constInit;
		}

		/// <summary>
		/// Start this instance.
		/// </summary>
		public override void Start()
		{
			ConsoleManager.Instance.WriteLine (">>>> Entering WSInitializationJob::Start");

			WSInitialization request = new WSInitialization ();
			// ConstInit is copied onto a fresh request at every start, and that request posts it
			// as arg1.
			request.ConstInit = _constInit;
			Request = request;
			// As in the other jobs, Request must be set first because WSRequestJob.Start uses it.
			base.Start ();

			ConsoleManager.Instance.WriteLine ("<<<< Leaving WSInitializationJob::Start");
		}

		/// <summary>
		/// Jobs the terminated.
		/// </summary>
		public override void JobTerminated()
		{
			base.JobTerminated ();
		}
	}
}
