using System;

namespace Sources.Backend.Service.Common
{
	/// <summary>
	/// WS error.
	/// </summary>
	public class WSError
	{
		public WSError ()
		{
			
		}

		/// <summary>
		/// Gets or sets the domain.
		/// </summary>
		/// <value>The domain.</value>
		public DomainCode Domain { get; set; }

		/// <summary>
		/// Gets or sets the code.
		/// </summary>
		/// <value>The code.</value>
		public ErrorCode Code { get; set; }

		/// <summary>
		/// Gets or sets the description.
		/// </summary>
		/// <value>The description.</value>
		public String Description { get; set; }

		/// <summary>
		/// The unknown error.
		/// </summary>
		private const string WSUnknownError = "";

		/// <summary>
		/// Errors the with domain.
		/// </summary>
		/// <returns>The with domain.</returns>
		/// <param name="domain">Domain.</param>
		/// <param name="code">Code.</param>
		/// <param name="desc">Desc.</param>
		public static WSError ErrorWithDomain(DomainCode domain, ErrorCode code, string desc)
		{
			// This is the factory for every error built in this layer. Description holds free
			// text.
			WSError error = new WSError ();
			error.Domain = domain;
			error.Code = code;
			error.Description = desc;
			return error;
		}

		/// <summary>
		/// Errors the with code.
		/// </summary>
		/// <returns>The with code.</returns>
		/// <param name="code">Code.</param>
		/// <param name="desc">Desc.</param>
		public static WSError WebServicesErrorWithCode(ErrorCode code, string desc)
		{
			// Errors reported by the server always use the WSZenralia domain.
			return ErrorWithDomain (DomainCode.WSZenralia, code, desc);
		}

		/// <summary>
		/// Domain code.
		/// </summary>
		public enum DomainCode : int 
		{
			/// <summary>
			/// WSInternet is used for transport failures and empty responses. WSZenralia is used
			/// for replies that carry an error code or are malformed.
			/// </summary>
			WSInternet,
			WSZenralia
		}

		/// <summary>
		/// Error code.
		/// </summary>
		public enum ErrorCode : int 
		{
			/// <summary>
			/// Values are numbered implicitly from 0 in declaration order, so inserting a member
			/// renumbers every member after it.
			/// </summary>
			WSInternetAccessError,
			WSUnknownError,
			WSUnknownServerError,			
			WSBadXmlFormatError,
			WSAuthentificationError,
			WSDataEmailNotValid,
			WSObsoleteVersionError,
			WSInvalidTargetError
		}
	}
}
