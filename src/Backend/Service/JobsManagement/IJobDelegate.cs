/*
 * Callback receiving a job once that job has finished.
 */
namespace Sources.Backend.Service.JobsManagement
{
    public interface IJobDelegate
    {
        void JobDelegate_jobDidFinish(Job job);
    }
}
