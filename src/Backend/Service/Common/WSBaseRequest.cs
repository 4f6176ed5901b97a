using System;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Text;

using Sources.Backend.Manager;

namespace Sources.Backend.Service.Common
{
	/// <summary>
	/// WSUtils.
	/// </summary>
	public static class WSUtils
	{
		/// <summary>
		/// The WS protocol.
		/// </summary>
		public static readonly string WSProtocol = "http";

		/// <summary>
		/// The WS secured protocol.
		/// </summary>
		public static readonly string WSSecuredProtocol = "https";

		/// <summary>
		/// The WS key method.
		/// </summary>
		public static readonly string WSKeyMethod = "method";

		/// <summary>
		/// The WS key target.
		/// </summary>
		public static readonly string WSKeyTarget = "target";

		/// <summary>
		/// The WS key version.
		/// </summary>
		public static readonly string WSKeyVersion = "version";

		/// <summary>
		/// The WS key error code.
		/// </summary>
		public static readonly string WSKeyErrorCode = "code";

		/// <summary>
		/// The WS key error desc.
		/// </summary>
		public static readonly string WSKeyErrorDesc = "desc";

		/// <summary>
		/// The WS value no error.
		/// </summary>
		public static readonly string WSValueNoError = "WS_OK";

		/// <summary>
		/// The WS value unknown error.
		/// </summary>
		public static readonly string WSValueUnknownError = "WS_UNKNOWN_ERROR";

		/// <summary>
		/// The WS authentication error.
		/// </summary>
		public static readonly string WSValueAuthenticationError = "WS_USER_NOT_FOUND";

		/// <summary>
		/// The WS email not valid.
		/// </summary>
		public static readonly string WSValueEmailNotValid = "WS_DATA_EMAIL_NOT_VALID";

		/// <summary>
		/// The WS obsolete version error.
		/// </summary>
		public static readonly string WSObsoleteVersionError = "WS_OBSOLETE_VERSION_ERROR";

		/// <summary>
		/// The WS invalid target error.
		/// </summary>
		public static readonly string WSInvalidTargetError = "WS_TARGET_UID_UNKNOWN_ERROR";

		/// <summary>
		/// The MR WS init config.
		/// </summary>
		public static readonly string MRWSInitConfig = "WS_INIT_CONFIG";

		/// <summary>
		/// The MR WS init module article.
		/// </summary>
		public static readonly string MRWSInitModuleArticle = "WS_INIT_MODULE_ARTICLE";

		/// <summary>
		/// The MR WS init module media.
		/// </summary>
		public static readonly string MRWSInitModuleMedia = "WS_INIT_MODULE_MEDIA";
	}

	/// <summary>
	/// WS base request.
	/// </summary>
	public class WSBaseRequest : EDRequest
	{
		/// <summary>
		/// The host.
		/// </summary>
		private readonly string _host;

		/// <summary>
		/// The path.
		/// </summary>
		private string _path;

		/// <summary>
		/// The subpath.
		/// </summary>
		private string _subpath;

		/// <summary>
		/// The protocol.
		/// </summary>
		private string _protocol;

		/// <summary>
		/// Initializes a new instance of the <see cref="Sources.Backend.Service.Common.WSBaseRequest"/> class.
		/// </summary>
		public WSBaseRequest ()
		{
			// Host and protocol are fixed per instance, with HTTPS as the default.
			_host = "ws.example";
			_protocol = WSUtils.WSSecuredProtocol;
			_path = string.Empty;
			_subpath = string.Empty;

			// The WS_GATEWAY setting (such as 127.0.0.1:5080) points the requests at another host,
			// over plain http.
			string gateway = Environment.GetEnvironmentVariable("WS_GATEWAY");
			if (!string.IsNullOrEmpty(gateway)) {
				_host = gateway;
				SetSecuredProtocol(false);
			}
		}

		/// <summary>
		/// Gets or sets the subpath.
		/// </summary>
		/// <value>The subpath.</value>
		public string Subpath {
			get { return _subpath; }
			set { _subpath = value; }
		}

		/// <summary>
		/// Sets the is secured protocol.
		/// </summary>
		/// <value><c>true</c> if value; otherwise, <c>false</c>.</value>
		private void SetSecuredProtocol(bool value)
		{
			if (value == true) {
				_protocol = WSUtils.WSSecuredProtocol;
			} else {
				_protocol = WSUtils.WSProtocol;
			}
		}

		/// <summary>
		/// Start this instance.
		/// </summary>
		public override void Start ()
		{
			ConsoleManager.Instance.WriteLine (">>>> Entering WSBaseRequest::Start");

			// This is reset on every start, so each request reflects the silent-mode flag at the
			// moment it starts.
			this.IsErrorToBeProcessed = true;

			if (RequestManager.IsSilentMode == true)
			{
				this.IsErrorToBeProcessed = false;
			}

            var sb = new StringBuilder();
			if (_path.Length > 0) {
                sb.AppendFormat("{0}://{1}/", _protocol, _host);
                this.BaseUrl = sb.ToString();
                sb.Clear();
                sb.AppendFormat("{0}/{1}/", _path,_subpath);
                this.Url = sb.ToString();
			} else {
                sb.AppendFormat("{0}://{1}/", _protocol, _host);
				this.BaseUrl = sb.ToString();
                sb.Clear();
                sb.AppendFormat("{0}/", _subpath);
				this.Url = sb.ToString();
			}

			// This is replaced on every start, so target and version go out as query parameters
			// with every request.
			this.QueryInfo = new Dictionary<string, string>
			{
				{ WSUtils.WSKeyTarget, "ZENRALIA_VOT" },
				{ WSUtils.WSKeyVersion, "AVOT 1.2.8" }
			};

			// The request classes shown set PostInfo before calling this, so they take the POST
			// branch.
			if(this.PostInfo == null)
			{
				this.StartGet ();
			}
			else
			{
				this.StartPost ();
			}

			ConsoleManager.Instance.WriteLine ("<<<< Leaving WSBaseRequest::Start");
		}

		/// <summary>
		/// Parses the response.
		/// </summary>
		/// <param name="result">Result.</param>
		public override void ParseResponse(Result result)
		{
			ConsoleManager.Instance.WriteLine ("----- WSBaseRequest::ParseResponse: code: "+result.Code);

			this.ParseError (result.Code, result.Desc);
		}

		/// <summary>
		/// Parses the XML response.
		/// </summary>
		/// <param name="xdoc">Xdoc.</param>
		public override void ParseXMLResponse(XDocument xdoc)
		{
			// The reply root must contain a code element. The desc element is optional and
			// defaults to empty.
			XElement xelem = xdoc.Root.Element (WSUtils.WSKeyErrorCode);
			string code = xelem.Value;
			xelem = xdoc.Root.Element (WSUtils.WSKeyErrorDesc);
			string desc = string.Empty;
			if (xelem != null)
			{
				desc = xelem.Value;
			}
			this.ParseError (code, desc);
		}

		/// <summary>
		/// Parses the error.
		/// </summary>
		/// <param name="codeWS">Code WS.</param>
		/// <param name="descWS">Desc WS.</param>
		private void ParseError(string codeWS,string descWS)
		{
			// Codes are compared as exact strings. WS_OK leaves Error unchanged.
			if (WSUtils.WSValueNoError == codeWS) {
				return;
			}

			// Any code not matched below sets no error.
			if (WSUtils.WSValueUnknownError == codeWS) {
				this.Error = WSError.WebServicesErrorWithCode (WSError.ErrorCode.WSUnknownServerError, "erreur à localiser");
				return;
			}

			if (WSUtils.WSValueAuthenticationError == codeWS) {
				this.Error = WSError.WebServicesErrorWithCode (WSError.ErrorCode.WSAuthentificationError, "utilisateur inconnu, à localiser");
				return;
			}

			if (WSUtils.WSValueEmailNotValid == codeWS) {
				this.Error = WSError.WebServicesErrorWithCode (WSError.ErrorCode.WSDataEmailNotValid, "email non valide, à localiser");
				return;
			}

			if (WSUtils.WSInvalidTargetError == codeWS) {
				this.Error = WSError.WebServicesErrorWithCode (WSError.ErrorCode.WSInvalidTargetError, 
					"target erreur, à localiser");
				return;
			}

			if (WSUtils.WSObsoleteVersionError == codeWS) {
				this.Error = WSError.WebServicesErrorWithCode (WSError.ErrorCode.WSObsoleteVersionError, "Version obsolète");
				// This forces presentation even in silent mode, so an obsolete version is always
				// shown.
				this.IsErrorToBeProcessed = true;
				return;
			}
		}
	}
}
