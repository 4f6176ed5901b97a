/*
 * Callbacks from the article data manager covering three phases: config loading, article data
 * loading from disk or server, and an article refresh from the server, whose failure hands over a
 * WSError.
 */
using Sources.Backend.Service.Common;

namespace Sources.Backend.Manager
{
	public interface IModuleArticleDataDelegate
	{
		void ModuleArticleData_localConfigLoaded();
		void ModuleArticleData_configFromServerUpdated();
		void ModuleArticleData_configFromServerUnchanged();
		void ModuleArticleData_errorGettingConfigFromServer();


		void ModuleArticleData_localDataLoaded();

		void ModuleArticleData_dataFromServerUpdated();
		void ModuleArticleData_errorGettingDataFromServer();

        void ModuleArticleData_articleServerRefreshStarted();
		void ModuleArticleData_articleServerRefreshEnded();
		void ModuleArticleData_articleServerRefreshError(WSError error);
	}  
}
