using System;

namespace Sources.Backend.Common
{
	/// <summary>
	/// Local files config.
	/// </summary>
	public static class LocalFilesConfig
	{
		/// <summary>
		/// The k setting file path.
		/// </summary>
        public static readonly String KSettingFilePath = "setting.xml";

        /// <summary>
        /// The k target directory path.
        /// </summary>
        public static readonly String KTargetDirectoryPath = "targets";

        /// <summary>
        /// The k initialization xml file.
        /// </summary>
        public static readonly String KInitializationXmlFile = "initialization.xml";

        /// <summary>
        /// The KM odule article directory.
        /// </summary>
        public static readonly String KModuleArticleDirectory = "moduleArticle";

        /// <summary>
        /// The KM odule article media directory.
        /// </summary>
        public static readonly String KModuleArticleMediaDirectory = "downloaded_media";

        /// <summary>
        /// The KM odule article initialization xml file.
        /// </summary>
        public static readonly String KModuleArticleInitializationXmlFile = "initialization.xml";

        /// <summary>
        /// The KM odule article data xml file.
        /// </summary>
        public static readonly String KModuleArticleDataXmlFile = "data.xml";
	}
}
