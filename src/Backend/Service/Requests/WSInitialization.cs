using System;
using System.Text;
using System.Xml.Linq;
using System.Collections.Generic;

using Sources.Backend.Manager;
using Sources.Backend.Service.Common;

namespace Sources.Backend.Service.Requests
{
	/// <summary>
	/// WS initialization.
	/// </summary>
	public class WSInitialization : WSBaseRequest
	{
		/// <summary>
		/// The WS initialization sub path.
		/// </summary>
		private const string WSInitializationSubPath = "restmessagebroker/config";

		/// <summary>
		/// The WS initialization function.
		/// </summary>
		private const string WSInitializationFunction = "initialization";

		/// <summary>
		/// Initializes a new instance of the <see cref="Sources.Backend.Service.Requests.WSInitialization"/> class.
		/// </summary>
		public WSInitialization ()
		{
			Subpath = WSInitializationSubPath;
		}

		/// <summary>
		/// Gets or sets the const init.
		/// </summary>
		/// <value>The const init.</value>
		public string ConstInit{ get; set;}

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
			ConsoleManager.Instance.WriteLine (">>>> Entering WSInitialization::Start");

			var data = new Dictionary<string, string>();

			data.Add(WSUtils.WSKeyMethod, WSInitializationFunction);
			// ConstInit is posted as arg1 after the method name. The job sets it before Start is
			// called.
			data.Add("arg1", ConstInit);

			// PostInfo must be set before base.Start, because a non-null PostInfo is what makes
			// StartRequest send a POST.
			this.PostInfo = data;
			base.Start ();

			ConsoleManager.Instance.WriteLine ("<<<< Leaving WSInitialization::Start");
		}

		/// <summary>
		/// Parses the XML response.
		/// </summary>
		/// <param name="xdoc">Xdoc.</param>
		public override void ParseXMLResponse(XDocument xdoc)
		{
			// The payload is read only if the server code left Error null. Any other code skips
			// decoding entirely.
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
					// The Base64 text in dataxml is decoded to UTF-8 XML. A decoding failure
					// surfaces through the request callback as an internet access error.
					var bytes = System.Convert.FromBase64String(rawdata);

					this.Dataxml = System.Text.Encoding.UTF8.GetString (bytes, 0, bytes.Length);
				} 
				else {

                    // When either node is absent, this sets a format error instead of leaving
                    // Dataxml null without one.
                    this.Error = WSError.ErrorWithDomain(WSError.DomainCode.WSZenralia, WSError.ErrorCode.WSBadXmlFormatError,
						"Pas de noeud data ou dataxml dans le flux");
				}
			}
		}
	}
}
