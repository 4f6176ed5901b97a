/*
 * Callbacks a config manager uses to report a local config load, a server update, an unchanged
 * server config or a failed fetch.
 */
using Sources.Backend.Service.Common;
using Sources.Backend.Service.Jobs;

namespace Sources.Backend.Manager
{
    public interface IConfigManagerDelegate
    {
        void ConfigManager_localConfigLoaded();
        void ConfigManager_configFromServerUpdated();
        void ConfigManager_configFromServerUnchanged();
        void ConfigManager_errorGettingConfigFromServer();
    }
}
