/*
 * Shows a splash screen as soon as the app is built, and moves to the main navigation page only
 * after the user taps continue and the module configuration is ready. OnStart and OnResume make
 * this App the config manager's delegate and start data initialization unless a download is
 * already running. The config manager then calls back here, and those callbacks update the splash
 * page or show the main page. The three fields are shared by all these paths. A server update
 * drops the cached main page and returns the user to the splash screen.
 */
using System;
using System.Threading.Tasks;

using Xamarin.Forms;

using Sources.Backend.Extension;
using Sources.Backend.Manager;
using Sources.Backend.Service.Common;
using Sources.Backend;
using Sources.UI;
using System.Collections.Generic;

namespace lorrotec
{
    public class App : Xamarin.Forms.Application, IConfigManagerDelegate, ISplashScreenDelegate {
        private SplashScreenPage _splashScreenPage;
        private MainNavigationPage _mainMasterDetailPage;
        /// <summary>
        /// Set to true only by SplashScreenDelegate_continue and never cleared afterwards.
        /// ConfigManager_localConfigLoaded reads it to choose between showing the main page and
        /// just hiding the progress view.
        /// </summary>
        private bool _hasTappedOnContinueButton;

        public App() {
            ConsoleManager.Instance.WriteLine("App Constructor ");
            this._hasTappedOnContinueButton = false;
            this._mainMasterDetailPage = null;
            this._splashScreenPage     = null;
            PushNotification.Plugin.CrossPushNotification.Current.Register ();  
            // This has to run in the constructor, because OnStart calls
            // _splashScreenPage.RefreshLogo without a null check.
            ShowSplashScreen ();
        }



        private static Application AppDelegate 
        { 
            get;
            set;
        }

        protected override async void OnStart()
        {
            ConsoleManager.Instance.WriteLine("--- App::OnStart");
            ModuleConfigManager configManager = ModuleConfigManager.Instance;
            // Local settings are awaited when missing, so DataInitializationAsync below always
            // starts after they exist.
            if (configManager.LocalSettings == null) {
                await configManager.InitLocalSettingAsync();
            }
            // The delegate is set before initialization starts, so the config manager's callbacks
            // reach this App.
            configManager.Delegate = this;

            _splashScreenPage.RefreshLogo ();

            // Skips starting a second download while one is already running.
            if (!configManager.IsConfigDownloading) {
                await configManager.DataInitializationAsync();
            }
        }

        protected override void OnSleep()
        {
            ConsoleManager.Instance.WriteLine("--- App::OnSleep");
        }

        protected override void OnResume()
        {
            ConsoleManager.Instance.WriteLine("--- App::OnResume");
            ModuleConfigManager configManager = ModuleConfigManager.Instance;
            configManager.Delegate = this;
            if(!configManager.IsConfigDownloading) {
                // OnResume is not async, so initialization is started and not awaited.
                configManager.DataInitializationAsync().Forget();
            }
        }

        private void ShowSplashScreen() {
            if (this._splashScreenPage == null) {
                if(Device.OS == TargetPlatform.iOS){
                   this._splashScreenPage = new SplashScreenPage();
                } else {
                   this._splashScreenPage = new SplashScreenPage();
                 }

                this._splashScreenPage.Delegate = this;
            }
            // The same splash instance, with its delegate, is shown again when returning from the
            // main page after a server update.
            this.MainPage = this._splashScreenPage;
        }

        private void SetMainPageInUIThread(Page mainPage) {
            Device.BeginInvokeOnMainThread(() => {
                this.MainPage = mainPage;
            });
        }

        private void ShowMainPage() {
            if (this._mainMasterDetailPage == null) {
                // The page is stored in the field before initialization starts, so a second call
                // takes the else branch instead of building another page.
                MainNavigationPage mainPage = _mainMasterDetailPage = new MainNavigationPage();
                // The continuation runs whether InitializationAsync succeeded or faulted, so the
                // page is shown in either case, unless an updated configuration dropped it meanwhile.
                mainPage.InitializationAsync().ContinueWith(initTask => 
                    {
                    ConsoleManager.Instance.WriteLine("MainNavigationPage INITIALIZATON COMPLETE");
                    if (_mainMasterDetailPage == mainPage) {
                        SetMainPageInUIThread(mainPage);
                    }
                    });
            } else if(_mainMasterDetailPage.IsReady) {
                SetMainPageInUIThread( this._mainMasterDetailPage);
            }
        }

        private void ReinitModules() {
            ModuleConfigManager configManager = ModuleConfigManager.Instance;
            List<string> modules = configManager.Modules;
            // Only the article module's data manager is reinitialized, started without awaiting.
            foreach (string module in modules) {
                if (ConfigConst.KModuleArticleID == module) {
                    ModuleArticleDataManager.Instance.ForceReinitAsync().Forget();
                } else if (ConfigConst.KModuleMediaID == module) {
                }
            }
        }

        // MARK: ConfigManagerDelegate

        public void ConfigManager_localConfigLoaded() {
            ConsoleManager.Instance.WriteLine("--- App::ConfigManager_localConfigLoaded : _hasTappedOnContinueButton : "+_hasTappedOnContinueButton+" _splashscreen: "+_splashScreenPage);
            Device.BeginInvokeOnMainThread(() => {
                _splashScreenPage.RefreshLogo();
                _splashScreenPage.SetMessage(string.Empty);

                // If the user already tapped continue, the configuration they were waiting for is
                // now loaded. Otherwise only the progress view is hidden and the splash waits for
                // the tap.
                if (this._hasTappedOnContinueButton) {
                    ShowMainPage();
                } else { // user not tapped yet on continue button
                    _splashScreenPage.HideProgressView();
                }
            });
        }

        public void ConfigManager_configFromServerUpdated() {
            ConsoleManager.Instance.WriteLine("--- App::ConfigManager_configFromServerUpdated");

            // invalidate data caches for each module
            ReinitModules();

            // Clearing this makes a pending continuation in ShowMainPage skip the stale page, and
            // the next ShowMainPage builds a new one.
            _mainMasterDetailPage = null;

            Device.BeginInvokeOnMainThread(() => {
                ShowSplashScreen();
                _splashScreenPage.HideProgressView();
                _splashScreenPage.SetMessage( "Une mise à jour a été effectuée");
                _splashScreenPage.RefreshLogo();
            });
        }

        public void ConfigManager_configFromServerUnchanged() {
            ConsoleManager.Instance.WriteLine("--- App::ConfigManager_configFromServerUnchanged");

            Device.BeginInvokeOnMainThread(() => {
                // This is null until a main page has been built, and again after a server update.
                if (_mainMasterDetailPage != null) {
                    _mainMasterDetailPage.RefreshModuleConfigFromServer();
                }
            });
        }

        public void ConfigManager_errorGettingConfigFromServer() {
            ConsoleManager.Instance.WriteLine("--- App::ConfigManager_errorGettingConfigFromServer");
            // Only the progress view is hidden, so the splash page stays shown.
            _splashScreenPage.HideProgressView();
        }

        // MARK: SplashScreenDelegate

        public void SplashScreenDelegate_continue() {
            ConsoleManager.Instance.WriteLine("--- App::SplashScreenDelegate_continue");
            this._hasTappedOnContinueButton = true;
            this._splashScreenPage.ShowProgressView();
            var configManager = ModuleConfigManager.Instance;
            Task<bool> configReadyTask = configManager.IsConfigReadyAsync();
            configReadyTask.ContinueWith(delegate(Task<bool>  isConfigReadyTask) {
                // Result rethrows, wrapped in an AggregateException, if IsConfigReadyAsync
                // faulted.
                bool isConfigReady = isConfigReadyTask.Result;
                // This covers three cases. If the config is not ready and nothing is downloading,
                // initialization starts, and ConfigManager_localConfigLoaded later shows the main
                // page because the flag is now true. If it is ready, the main page is shown now.
                // If a download is running, the app waits for that callback.
                if (!configManager.IsConfigDownloading && !isConfigReady) {
                   
                    configManager.Delegate =this;
                    configManager.DataInitializationAsync().Forget();
                } else if (isConfigReady) {
                    ConsoleManager.Instance.WriteLine("--- App::SplashScreenDelegate_continue => ShowMainPage");
                    // On the main thread, as from ConfigManager_localConfigLoaded, so that only
                    // one main page is built.
                    Device.BeginInvokeOnMainThread(ShowMainPage);
                } else {
                    // do nothing, we wait for conf to be downloaded
                }
            });

            
        }
    }
}
