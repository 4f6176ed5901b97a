using System;
using System.Collections.Generic;

namespace Sources.Backend.Service.JobsManagement
{
	/// <summary>
	/// Job queue.
	/// </summary>
	public class JobQueue : IJobDelegate, IDisposable
	{
		/// <summary>
		/// Gets the job queue.
		/// </summary>
		/// <value>The job queue.</value>
		private List<Job> _jobQueue = new List<Job>();


		/// <summary>
		/// The current job.
		/// </summary>
		private Job _currentJob;

		/// <summary>
		/// Gets or sets the current job.
		/// </summary>
		/// <value>The current job.</value>
		public Job CurrentJob
		{
			get { return _currentJob; }
			set {
				// Assigning a current job makes the queue its delegate, so the queue hears when
				// that job finishes.
				if (value != _currentJob) {
					_currentJob = value;
					if (_currentJob != null) {
						_currentJob.Delegate = this;
					}
				}
			}
		}

		/// <summary>
		/// The is paused.
		/// </summary>
		private bool _isPaused;

		/// <summary>
		/// Initializes a new instance of the <see cref="Sources.Backend.Service.JobsManagement.JobQueue"/> class.
		/// </summary>
		public JobQueue()
		{
			this.Delegate = null;
		}

		/// <summary>
		/// Gets or sets the delegate.
		/// </summary>
		/// <value>The delegate.</value>
		public IJobQueueDelegate Delegate
		{
			get; 
			set;
		}

		/// <summary>
		/// Adds the job to queue.
		/// </summary>
		/// <param name="job">Job.</param>
		public void AddJobToQueue(Job job)
		{
			this._jobQueue.Add (job);
			// Only the first job added to an empty queue triggers processing. Later jobs wait
			// until the running job finishes.
			if (this._jobQueue.Count == 1) {
				if (this.Delegate != null) 
				{
					this.Delegate.JobQueue_startProcessing (this);
				}
				this.ProcessNextJobInQueue ();
			}
		}

		/// <summary>
		/// Removes the job from queue.
		/// </summary>
		/// <param name="job">Job.</param>
		public void RemoveJobFromQueue(Job job)
		{
			this._jobQueue.Remove (job);
		}

		/// <summary>
		/// Ises the job in queue.
		/// </summary>
		/// <returns><c>true</c>, if job in queue was ised, <c>false</c> otherwise.</returns>
		/// <param name="job">Job.</param>
		public bool IsJobInQueue(Job job)
		{
			return this._jobQueue.Contains (job);
		}

		/// <summary>
		/// Removes all jobs from queue.
		/// </summary>
		public void RemoveAllJobsFromQueue()
		{
			foreach (Job job in this._jobQueue) {
				this.CancelJob (job);
			}

			// After cancelling started jobs, this clears every non-null entry from the list.
			this._jobQueue.RemoveAll (job => job != null);
		}

		/// <summary>
		/// Pause this instance.
		/// </summary>
		public void Pause()
		{
			this._isPaused = true;
		}

		/// <summary>
		/// Resume this instance.
		/// </summary>
		public void Resume()
		{
			if (this._isPaused) {
				this._isPaused = false;
				// Processing only restarts if the queue was actually paused, and only once the
				// current job has finished, so that jobs still run one at a time.
				if (this._currentJob == null || !this._currentJob.IsStarted) {
					this.ProcessNextJobInQueue ();
				}
			}
		}

		/// <summary>
		/// Processs the next job in queue.
		/// </summary>
		private void ProcessNextJobInQueue()
		{
			// While paused, nothing starts. A finishing job is still removed, but the next job
			// waits for Resume.
			if (!this._isPaused) {
				Job job = this.GetNextJobToStartInQueue ();
				if (job == null) {
					if (this.Delegate != null) {
						this.Delegate.JobQueue_endProcessing (this);
					}
				} else {
					this.CurrentJob = job;
					job.Start ();
				}
			}
		}

		/// <summary>
		/// Gets the next job to start in queue.
		/// </summary>
		/// <returns>The next job to start in queue.</returns>
		private Job GetNextJobToStartInQueue()
		{
			foreach (Job job in this._jobQueue) {
				// This picks the first ready, unstarted job in insertion order.
				if (job.IsReady && !job.IsStarted) {
					return job;
				}
			}

			return null;
		}

		/// <summary>
		/// Cancels the job.
		/// </summary>
		/// <param name="job">Job.</param>
		private void CancelJob(Job job)
		{
			// Only a started job is cancelled and cleared as current. Jobs that have not started
			// are simply dropped by the caller. A cancelled job may still finish later: it no
			// longer reports to this queue.
			if (job.IsStarted) {
				job.Cancel ();
				job.Delegate = null;
				this.CurrentJob = null;
			}
		}

		/// <summary>
		/// Jobs the delegate_job did finish.
		/// </summary>
		/// <param name="job">Job.</param>
		public void JobDelegate_jobDidFinish(Job job)
		{
			// The job is removed before processing so it cannot be picked again.
			this.RemoveJobFromQueue (job);
			this.ProcessNextJobInQueue ();
		}

		/// <summary>
		/// Dispose this instance.
		/// </summary>
		void IDisposable.Dispose()
		{
			// After disposal the list is null, so the queue cannot be used again.
			_currentJob = null;
			this.RemoveAllJobsFromQueue ();
			_jobQueue = null;
		}
	}
}
