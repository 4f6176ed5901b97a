using System;
using System.Collections.Generic;

using Sources.Backend.Service.JobsManagement;
using Sources.Backend.Service.Common;
using Sources.Backend.Manager;

namespace Sources.Backend.Service.Jobs
{
	/// <summary>
	/// WS request job.
	/// </summary>
	public class WSRequestJob : Job, IEDRequestDelegate
	{
		/// <summary>
		/// The request.
		/// </summary>
		private EDRequest _request;

		/// <summary>
		/// The error.
		/// </summary>
		private WSError _error;

		/// <summary>
		/// The service notification.
		/// </summary>
		private ServiceNotification.WSNotification _serviceNotification;

		/// <summary>
		/// Initializes a new instance of the <see cref="Sources.Backend.Service.Jobs.WSRequestJob"/> class.
		/// </summary>
		/// <param name="notificationCallBack">Notification call back.</param>
		public WSRequestJob (ServiceNotification.WSNotification notificationCallBack)
		{
			_serviceNotification = notificationCallBack;
		}

		/// <summary>
		/// Gets or sets the request.
		/// </summary>
		/// <value>The request.</value>
		public EDRequest Request 
		{
			get { return _request; }
			set { _request = value; }
		}

		/// <summary>
		/// Gets or sets the error.
		/// </summary>
		/// <value>The error.</value>
		public WSError Error 
		{
			get { return _error; }
			set { _error = value; }
		}

		/// <summary>
		/// Start this instance.
		/// </summary>
		public override void Start()
		{
			ConsoleManager.Instance.WriteLine (">>>> Entering WSRequestJob::Start");

			base.Start ();
			// The delegate must be set before the request starts, because a synchronous failure
			// calls it back immediately.
			this._request.Delegate = this;
			this._request.Start ();

			ConsoleManager.Instance.WriteLine ("<<<< Leaving WSRequestJob::Start");
		}

		/// <summary>
		/// Jobs the terminated.
		/// </summary>
		public override void JobTerminated()
		{
			// The base call runs first. It frees the queue slot and may start the next job before
			// the error is shown and the caller is notified.
			base.JobTerminated ();

			//errors treatment by views
			if (this.Request.IsErrorToBeProcessed == true) {
				if (this._error != null) {
					ErrorManager.Instance.PresentError (this._error);
				}
			}

			//send notification to treat informations
			if (this._serviceNotification != null) {
				// The error key is always present, with a null value on success. The job itself is
				// also included so the caller can reach its request.
				Dictionary<string, object> info = new Dictionary<string, object> ();
				info.Add (ServiceNotification.ServiceErrorKey, this.Error);
				info.Add (ServiceNotification.ServiceJobKey, this);
				this._serviceNotification (info);
			}
		}

		/// <summary>
		/// Eds the request_finished.
		/// </summary>
		/// <param name="request">Request.</param>
		void IEDRequestDelegate.EDRequest_finished(EDRequest request)
		{
			// The error is copied before termination so that presentation and notification both
			// see the final error.
			Error = request.Error;
			this.JobTerminated ();
		}
	}
}
