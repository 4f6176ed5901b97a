/*
 * Callback told when a request finishes, receiving the finished request.
 */
namespace Sources.Backend.Service.Common
{
	public interface IEDRequestDelegate
	{
		void EDRequest_finished(EDRequest request);
	}

}
