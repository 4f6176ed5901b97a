using Sources.Backend.Service.Common;
using Sources.Backend.Service.Requests;
using Sources.Backend.Manager;

namespace Sources.Backend.Service.Jobs
{
	/// <summary>
	/// WS get article job.
	/// </summary>
	public class WSGetArticleJob : WSRequestJob
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="Sources.Backend.Service.Jobs.WSGetArticleJob"/> class.
		/// </summary>
		/// <param name="serviceNotification">Service notification.</param>
		public WSGetArticleJob (ServiceNotification.WSNotification serviceNotification) : base(serviceNotification)
		{
			
		}

		/// <summary>
		/// Start this instance.
		/// </summary>
		public override void Start()
		{
			ConsoleManager.Instance.WriteLine (">>>> Entering WSGetArticleJob::Start");

			// The request must be assigned before base.Start, because that call wires up the
			// delegate and starts the request.
			Request = new WSGetArticle ();
			base.Start ();

			ConsoleManager.Instance.WriteLine ("<<<< Leaving WSGetArticleJob::Start");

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
