using System;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Net;
using System.Collections.Generic;

using RestSharp;

using Sources.Backend.Manager;

namespace Sources.Backend.Service.Common
{
	/// <summary>
	/// DTO class: Result.
	/// </summary>
	public class Result
	{
		public Result()
		{

		}

		public string Code { get; set; }
		public string Desc { get; set; }
		public string Data { get; set; }
	}

	/// <summary>
	/// EDRequest.
	/// </summary>
	public class EDRequest
	{
		private string _url;
		private string _baseUrl;
		private WSError _error;

		/// <summary>
		/// This handle is set while a call is in flight. Cancel aborts the call and clears the
		/// handle.
		/// </summary>
		protected RestRequestAsyncHandle _asyncHandle;

		/// <summary>
		/// Initializes a new instance of the <see cref="Sources.Backend.Service.Common.EDRequest"/> class.
		/// </summary>
		public EDRequest()
		{
			Error = null;
			// This defaults to true. WSBaseRequest.Start resets it from the silent-mode flag on
			// every start.
			IsErrorToBeProcessed = true;
		}

		/// <summary>
		/// Gets or sets the URL.
		/// </summary>
		/// <value>The URL.</value>
		public string Url
		{
			get { return _url; }
			set { _url = value; }
		}

		/// <summary>
		/// Gets or sets the base URL.
		/// </summary>
		/// <value>The base URL.</value>
		public string BaseUrl
		{
			get { return _baseUrl; }
			set { _baseUrl = value; }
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
		/// Gets or sets the query info.
		/// </summary>
		/// <value>The query info.</value>
		public Dictionary<string, string> QueryInfo {get; set;}

		/// <summary>
		/// Gets or sets the post info.
		/// </summary>
		/// <value>The post info.</value>
		public Dictionary<string, string> PostInfo {get; set;}

		/// <summary>
		/// Gets or sets the delegate.
		/// </summary>
		/// <value>The delegate.</value>
		public IEDRequestDelegate Delegate {get; set;}

		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="Sources.Backend.Service.Common.EDRequest"/> is error to be processed.
		/// </summary>
		/// <value><c>true</c> if is error to be processed; otherwise, <c>false</c>.</value>
		public bool IsErrorToBeProcessed {get;set;}

		/// <summary>
		/// Start this instance.
		/// </summary>
		public virtual void Start()
		{
			StartRequest ();
		}

		/// <summary>
		/// Starts the post.
		/// </summary>
		public void StartPost()
		{
			// POST shares one path with Start. StartRequest itself chooses GET or POST depending
			// on whether PostInfo is set.
			StartRequest ();
		}

		/// <summary>
		/// Starts the get.
		/// </summary>
		public void StartGet()
		{
			StartRequest ();
		}

		/// <summary>
		/// Cancel this instance.
		/// </summary>
		public void Cancel()
		{
			// Cancel only aborts when a call is in flight, and it does not call the delegate.
			if (_asyncHandle != null) {
				_asyncHandle.Abort ();
				_asyncHandle = null;
			}
		}

		/// <summary>
		/// Parses the response.
		/// </summary>
		/// <param name="result">Result.</param>
		public virtual void ParseResponse(Result result)
		{
			ConsoleManager.Instance.WriteLine ("----- EDRequest::ParseResponse  A SURCHARGER");
		}

		/// <summary>
		/// Parses the XML response.
		/// </summary>
		/// <param name="xdoc">Xdoc.</param>
		public virtual void ParseXMLResponse(XDocument xdoc)
		{
			ConsoleManager.Instance.WriteLine ("----- EDRequest::ParseXMLResponse  A SURCHARGER: xdoc: "+xdoc);
		}

		/// <summary>
		/// Starts the request.
		/// </summary>
		private void StartRequest()
		{
			// The query is appended onto the stored Url, so each call adds it again. For example,
			// "config/" becomes "config/?target=...&version=...".
			if (QueryInfo != null)
			{
                _url = AppendQueryToURL(_url, QueryInfo);
			}
			 
            var xbody = String.Empty;

            // This string is only used for the log line below. The body actually sent is built
            // separately. A GET has no PostInfo, and logs an empty body.
            if (PostInfo != null)
            {
                xbody = AppendQueryToURL(xbody, PostInfo);
            }

            ConsoleManager.Instance.WriteLine("----- StartRequest::_url \n   GET "+_url+"\n   POST "+xbody);

			try
			{
				RestClient client = new RestClient(BaseUrl);
				RestRequest request = new RestRequest(Url);

				// A non-null PostInfo is what selects POST, whichever Start method was called.
				if(PostInfo != null)
				{
					request.Method = Method.POST;
                    request.AddParameter("application/x-www-form-urlencoded", 
                        ParamStringFromDic(PostInfo), ParameterType.RequestBody);
				}
				else
				{
					request.Method = Method.GET;
				}

				// The callback runs when the response arrives. Every branch below ends by calling
				// the delegate once, with Error either set or cleared.
				_asyncHandle = client.ExecuteAsync (request, response => {

					try
					{
						// An empty body is treated as a connection failure, not as a parse error.
						if(response.Content != string.Empty)
						{
							XDocument xdoc = XDocument.Parse(response.Content);

							// Error is cleared before parsing so that an earlier error does not
							// carry over. The parse methods set it again if the reply carries an
							// error.
							Error = null;

							this.ParseXMLResponse(xdoc);
						}
						else
						{
							Error = WSError.ErrorWithDomain(WSError.DomainCode.WSInternet, WSError.ErrorCode.WSInternetAccessError, 
								"erreur internet à localiser");
						}

						this.Delegate.EDRequest_finished(this);
					}
					catch(XmlException ex)
					{
						// Malformed XML maps to a server-domain format error, which is kept
						// distinct from connection failures.
						ConsoleManager.Instance.WriteLine ("----- EDRequest: XmlException: "+ex);

						Error = WSError.ErrorWithDomain(WSError.DomainCode.WSZenralia, WSError.ErrorCode.WSBadXmlFormatError, 
							"erreur xml à localiser");
						
						this.Delegate.EDRequest_finished(this);
					}
					catch(Exception ex)
					{
						// Any other failure here is reported as an internet access error. This
						// includes exceptions thrown from the parse overrides or from the
						// delegate.
						ConsoleManager.Instance.WriteLine ("----- EDRequest: Exception: "+ex);

						Error = WSError.ErrorWithDomain(WSError.DomainCode.WSInternet, WSError.ErrorCode.WSInternetAccessError, 
							"erreur internet à localiser");

						this.Delegate.EDRequest_finished(this);
					}
				});
			}
			catch(Exception ex)
			{
				// This is reached when building or sending the request throws synchronously. In
				// that case the delegate is called on the calling thread.
				ConsoleManager.Instance.WriteLine ("----- StartRequest::EXCEPTION " + ex);

				Error = WSError.ErrorWithDomain (WSError.DomainCode.WSInternet, WSError.ErrorCode.WSInternetAccessError, 
					"erreur internet à localiser");

				this.Delegate.EDRequest_finished(this);
			}
		}

		/// <summary>
		/// Parames the string from dic.
		/// </summary>
		/// <returns>The string from dic.</returns>
		/// <param name="iDict">I dict.</param>
        private String ParamStringFromDic (Dictionary<String, String> iDict)
		{
            // The loop builds "k1=v1&k2=v2": each pair is prefixed with "&", and the leading "&"
            // is dropped at the end. Values are URL-encoded, while keys are written unchanged.
            StringBuilder sb = new StringBuilder ();
            foreach(String key in iDict.Keys)
            {
                String value = iDict[key];
                String encodedValue = WebUtility.UrlEncode(value);
                sb.AppendFormat("&{0}={1}", key, encodedValue);
            }

            return sb.ToString().Substring(1);
		}

		/// <summary>
		/// Appends the query to U rl.
		/// </summary>
		/// <returns>The query to U rl.</returns>
		/// <param name="iUrl">I URL.</param>
		/// <param name="iQuery">I query.</param>
        private String AppendQueryToURL (String iUrl, Dictionary<String, String> iQuery)
        {
			StringBuilder sb = new StringBuilder ();
            // A "?" is always inserted between the url and the parameters.
            sb.AppendFormat("{0}?{1}", iUrl, ParamStringFromDic (iQuery));

            return sb.ToString();
        }
	}
}
