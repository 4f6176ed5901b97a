using System;

namespace Sources.Backend.Service.JobsManagement
{
	/// <summary>
	/// Job.
	/// </summary>
	public class Job
	{
		/// <summary>
		/// The is started.
		/// </summary>
		private bool _isStarted;

		/// <summary>
		/// The is ready.
		/// </summary>
		private bool _isReady;

		/// <summary>
		/// The delegate.
		/// </summary>
		private IJobDelegate _delegate;

		/// <summary>
		/// Initializes a new instance of the <see cref="Sources.Backend.Service.JobsManagement.Job"/> class.
		/// </summary>
		public Job()
		{
			// Jobs are ready from creation, and nothing shown clears this flag. In practice only
			// IsStarted decides whether the queue selects a job.
			_isReady = true;
		}

		/// <summary>
		/// Gets a value indicating whether this instance is ready.
		/// </summary>
		/// <value><c>true</c> if this instance is ready; otherwise, <c>false</c>.</value>
		public bool IsReady {
			get { return _isReady; }
		}

		/// <summary>
		/// Gets a value indicating whether this instance is started.
		/// </summary>
		/// <value><c>true</c> if this instance is started; otherwise, <c>false</c>.</value>
		public bool IsStarted {
			get { return _isStarted; }
		}

		/// <summary>
		/// Gets or sets the delegate.
		/// </summary>
		/// <value>The delegate.</value>
		public IJobDelegate Delegate {
			get { return _delegate;}
			set { _delegate = value; }
		}

		/// <summary>
		/// Start this instance.
		/// </summary>
		public virtual void Start()
		{
			// This flag stops the queue from picking the job again while it runs.
			this._isStarted = true;
		}

		/// <summary>
		/// Cancel this instance.
		/// </summary>
		public virtual void Cancel()
		{
			CleanRunningJobState ();
		}

		/// <summary>
		/// Jobs the terminated.
		/// </summary>
		public virtual void JobTerminated()
		{
			// The started flag is cleared before the queue is notified. The queue then removes
			// this job and starts the next one.
			CleanRunningJobState ();

			if (_delegate != null) {
				_delegate.JobDelegate_jobDidFinish (this);
			}
		}

		/// <summary>
		/// Cleans the running job state.
		/// </summary>
		private void CleanRunningJobState()
		{
			_isStarted = false;
		}
	}
}
