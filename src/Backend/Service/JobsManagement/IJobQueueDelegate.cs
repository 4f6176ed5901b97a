/*
 * Callbacks marking when a job queue starts and ends its processing.
 */
namespace Sources.Backend.Service.JobsManagement
{
	public interface IJobQueueDelegate
	{
		void JobQueue_startProcessing(JobQueue queue);
		void JobQueue_endProcessing(JobQueue queue);
	}

}
