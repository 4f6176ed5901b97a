/*
 * Callback told when a download request finishes, receiving that request.
 */
namespace Sources.Backend.Service.Common
{
	public interface IEDDownloadRequestDelegate
	{
		void EDRequest_finished(EDDownloadRequest request);
	}

}
