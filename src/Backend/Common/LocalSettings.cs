using System;

namespace Sources.Backend.Common
{
	/// <summary>
	/// Local setting.
	/// </summary>
	public class LocalSettings
	{
		public LocalSettings ()
		{
		}

        /// <summary>
        /// Gets or sets the target.
        /// </summary>
        /// <value>The target.</value>
        public String TargetId
		{
			// TargetId is null until it is assigned.
			get;
			set;
		}
	}
}
