/*
 * Issues one RestSharp GET to Url and then calls Delegate.EDRequest_finished. From the response
 * callback, an HTTP 200 sets Data to the raw bytes, and any other status sets Error and leaves
 * Data null. If setting up the request throws, the delegate is called at once, with Error set, on
 * the calling thread.
 */
using System;
using System.Net;

using RestSharp;

using Sources.Backend.Manager;

namespace Sources.Backend.Service.Common
{
	/// <summary>
	/// Fetches the bytes at Url and tells its delegate once, with Data set or Error set.
	/// </summary>
	public class EDDownloadRequest
	{
		public string Url { get; set; }

		public byte[] Data { get; private set; }

		public WSError Error { get; set; }

		public IEDDownloadRequestDelegate Delegate { get; set; }

		/// <summary>
		/// Delegate must be set before Start, because every path ends by calling it.
		/// </summary>
		public void Start()
		{
			ConsoleManager.Instance.WriteLine("----- EDDownloadRequest::Start GET " + Url);
			try
			{
				RestClient client = new RestClient(Url);
				RestRequest request = new RestRequest(Method.GET);
				client.ExecuteAsync(request, response => {
					// Only 200 counts as success; any other status, another 2xx included, becomes
					// an error.
					if (response.StatusCode == HttpStatusCode.OK)
					{
						Data = response.RawBytes;
					}
					else
					{
						Error = WSError.ErrorWithDomain(WSError.DomainCode.WSInternet, WSError.ErrorCode.WSInternetAccessError,
							"erreur internet à localiser");
					}
					this.Delegate.EDRequest_finished(this);
				});
			}
			catch (Exception ex)
			{
				ConsoleManager.Instance.WriteLine("----- EDDownloadRequest::EXCEPTION " + ex);
				Error = WSError.ErrorWithDomain(WSError.DomainCode.WSInternet, WSError.ErrorCode.WSInternetAccessError,
					"erreur internet à localiser");
				this.Delegate.EDRequest_finished(this);
			}
		}
	}
}
