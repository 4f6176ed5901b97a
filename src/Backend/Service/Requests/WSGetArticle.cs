using System;
using System.Text;
using System.Xml.Linq;
using System.Collections.Generic;

using Sources.Backend.Manager;
using Sources.Backend.Service.Common;

namespace Sources.Backend.Service.Requests
{
	/// <summary>
	/// WS get article.
	/// </summary>
	public class WSGetArticle : WSBaseRequest
	{
		/// <summary>
		/// The WS get article sub path.
		/// </summary>
		private const string WSGetArticleSubPath = "restmessagebroker/articlemodule";

		/// <summary>
		/// The WS get article function.
		/// </summary>
		private const string WSGetArticleFunction = "getArticleWithMediaDirectory";

		/// <summary>
		/// Initializes a new instance of the <see cref="Sources.Backend.Service.Requests.WSGetArticle"/> class.
		/// </summary>
		public WSGetArticle ()
		{
			this.Subpath = WSGetArticleSubPath;
		}

		/// <summary>
		/// Gets the dataxml.
		/// </summary>
		/// <value>The dataxml.</value>
		public string Dataxml { get; private set; }

		/// <summary>
		/// Start this instance.
		/// </summary>
		public override void Start()
		{
			ConsoleManager.Instance.WriteLine (">>>> Entering WSGetArticle::Start");

			var data = new Dictionary<string, string>();
			// The local media directory string is posted as arg1, alongside the method name.
			var mediaDirectory = ModuleArticleDataManager.Instance.ModuleArticleMediaDirectoryString;

			data.Add(WSUtils.WSKeyMethod, WSGetArticleFunction);
			data.Add("arg1", mediaDirectory);

			// PostInfo must be set before base.Start so that the request goes out as POST.
			this.PostInfo = data;
			base.Start ();

			ConsoleManager.Instance.WriteLine ("<<<< Leaving WSGetArticle::Start");
		}

		/// <summary>
		/// Parses the XML response.
		/// </summary>
		/// <param name="xdoc">Xdoc.</param>
		public override void ParseXMLResponse(XDocument xdoc)
		{
			// Base parsing sets Error from the server code. The payload is read only when no error
			// was set.
			base.ParseXMLResponse (xdoc);

			if (this.Error == null) 
			{
				string rawdata = null;
				var xelement = xdoc.Root.Element("data");
				if (xelement != null)
				{
					xelement = xelement.Element("dataxml");
					if (xelement != null)
					{
						rawdata = xelement.Value;
					}
				}

				if (rawdata != null) 
				{
					// dataxml holds Base64 text that is decoded as UTF-8. Invalid Base64 throws,
					// and the request callback reports that as an internet access error.
					var bytes = System.Convert.FromBase64String(rawdata);

					this.Dataxml = System.Text.Encoding.UTF8.GetString (bytes, 0, bytes.Length);
				} 
				else {

                    // A missing data or dataxml node is reported as a format error, and Dataxml
                    // stays unset.
                    this.Error = WSError.ErrorWithDomain(WSError.DomainCode.WSZenralia, WSError.ErrorCode.WSBadXmlFormatError,
						"Pas de noeud data ou dataxml dans le flux");
				}
			}
		}
	}
}
