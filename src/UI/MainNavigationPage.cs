/*
 * Hosts the app's master/detail shell and reacts to events from the article data manager.
 * InitializationAsync reinitializes ModuleArticleDataManager, registers this page as its delegate,
 * builds the menu master and a placeholder detail, then starts article config loading for each
 * configured article module. When the config is loaded or updated,
 * InitModuleArticleMasterAndDetail rebuilds the rubrique menu and swaps the detail for an
 * ArticleCollectionPage on the home rubrique, and data loading then starts. Later data and refresh
 * events reload that page or toggle its loading flag, and menu selections come back through
 * MenuDelegate_onSelect.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Xamarin.Forms;

using Sources.Backend;
using Sources.Backend.Common;
using Sources.Backend.Service;
using Sources.Backend.Service.Common;
using Sources.Backend.Data.ModuleArticle;
using Sources.Backend.Manager;

using Sources.UI.MainMenu;

namespace Sources.UI
{

    public class MainNavigationPage : MasterDetailPage, IModuleArticleDataDelegate, IMenuDelegate
    {
        MenuPage _menuPage;

        ArticleCollectionPage _articleCollectionPage;
        NavigationPage _detailNavigationPage;

        /// <summary>
        /// Becomes true only at the end of InitializationAsync, once the menu exists.
        /// </summary>
        public bool IsReady { get; set; }

        public MainNavigationPage()
        {
            IsReady = false;
        }


        /// <summary>
        /// Walks the configured module names and relaunches article config loading when the article
        /// module ID is present; the results arrive through the ModuleArticleData callbacks.
        /// </summary>
        void ReinitModules()
        {
            ModuleConfigManager mgr = ModuleConfigManager.Instance;
            List<string> moduleList = mgr.Modules;
            foreach(string moduleName in moduleList)
            {
                if (ConfigConst.KModuleArticleID == moduleName)
                {
                    ModuleArticleDataManager.Instance.LaunchInitializationConfigModuleArticle();
                }
                else if (ConfigConst.KModuleMediaID == moduleName)
                {
                }
            }
        }

        public void RefreshModuleConfigFromServer()
        {
            ReinitModules();
        }

        /// <summary>
        /// The reinit is awaited before the delegate is assigned, so events raised during it do not
        /// reach this page.
        /// </summary>
        public async Task InitializationAsync()
        {
            ConsoleManager.Instance.WriteLine("MainNavigationPage::InitializationAsync BEGIN");

            ModuleArticleDataManager articleDataManager = ModuleArticleDataManager.Instance;
            await articleDataManager.ReInitAsync();
            // The delegate is set before CreateMenu launches config loading, so the config
            // callbacks below reach this page.
            articleDataManager.Delegate = this;

            CreateMenu();

            IsReady = true;

            ConsoleManager.Instance.WriteLine("MainNavigationPage::InitializationAsync END");
        }


        /// <summary>
        /// Must run after the data manager has its delegate, because the module loop at the end can
        /// lead to the config callbacks that replace Detail.
        /// </summary>
        private void CreateMenu()
        {
            ModuleConfigManager mgr = ModuleConfigManager.Instance;
            
            _menuPage = new MenuPage();
            _menuPage.Delegate = this;
            Master = _menuPage;
            Master.Icon = "burger3.png";

            // Au départ, on n'affiche que la page d'init
            var dataInitPage = new DataInitializationPage();
            var dataInitNavigationPage = new NavigationPage(dataInitPage);
            Detail = dataInitNavigationPage;
            dataInitPage.Title = "...                      ";

            dataInitNavigationPage.BarBackgroundColor = mgr.ColorByKey(ConfigConst.KTopBarBGColor);
            dataInitNavigationPage.BarTextColor = mgr.ColorByKey(ConfigConst.KTopBarItemColor);

            // Init / refresh les modules
            List<string> moduleList = mgr.Modules;
            foreach (string moduleName in moduleList)
            {
                if (ConfigConst.KModuleArticleID == moduleName)
                {
                    ModuleArticleDataManager.Instance.LaunchInitializationConfigModuleArticle();
                }
                else if (ConfigConst.KModuleMediaID == moduleName)
                {
                }
            }


            ConsoleManager.Instance.WriteLine("MainNavigationPage::Master And Detail positionné !");
        }

        /// <summary>
        /// Rebuilds the menu data on the calling thread, then creates the article page and its
        /// navigation page in a block queued to the main thread. _articleCollectionPage is
        /// therefore set only once that block runs, and callbacks arriving earlier see the previous
        /// page or null.
        /// </summary>
        private void InitModuleArticleMasterAndDetail()
        {
            ModuleArticleDataManager articleDataManager = ModuleArticleDataManager.Instance;

            // refresh rubriques
            articleDataManager.CreateRubriqueDataSourceMenu();
            // Refills the menu list from the data manager's SubMenuRubriqueList, replacing any
            // previous entries.
            _menuPage.Reinit();

            Device.BeginInvokeOnMainThread(() => {

                _articleCollectionPage = new ArticleCollectionPage();

                _detailNavigationPage = new NavigationPage(_articleCollectionPage);
                Detail = _detailNavigationPage;

                _articleCollectionPage.InitAppearance();

                // Each rebuild opens on the home rubrique, identified by MenuRubrique.KAccueilId,
                // whatever rubrique was selected before.
                _articleCollectionPage.RefreshArticles(MenuRubrique.KAccueilId);

                // Le titre...
                _articleCollectionPage.Title = MenuRubrique.KAccueilName;

                // Appearance du NavigationPAge
                ModuleConfigManager mgr = ModuleConfigManager.Instance;
                
                _detailNavigationPage.BarBackgroundColor = mgr.ColorByKey(ConfigConst.KTopBarBGColor);
                _detailNavigationPage.BarTextColor = mgr.ColorByKey(ConfigConst.KTopBarItemColor);


                // Empêcher le back sur la racine...
                NavigationPage.SetHasBackButton(this, false);
            });

        }


        #region Menu Delegate

        /// <summary>
        /// Closes the menu, reloads the existing article page for the chosen rubrique and shows its
        /// name as the title; it needs the page created by InitModuleArticleMasterAndDetail.
        /// </summary>
        public void MenuDelegate_onSelect(string menuId, string menuName)
        {
            ConsoleManager.Instance.WriteLine("--- App::MainNavigationPage::MenuDelegate_onSelect:  " + menuId);

            // Hide Master
            IsPresented = false;

            _articleCollectionPage.RefreshArticles(menuId);

            _articleCollectionPage.Title = menuName;
        }
        #endregion


        #region ModuleArticleData Delegate

            /// <summary>
            /// Both config-ready callbacks rebuild menu and detail before starting data loading,
            /// while an unchanged server config skips the rebuild and only reloads data.
            /// </summary>
            public void ModuleArticleData_localConfigLoaded()
            {
                ConsoleManager.Instance.WriteLine("--- App::MainNavigationPage::ModuleArticleData_localConfigLoaded");

                InitModuleArticleMasterAndDetail();


                // Après avoir initialisé Master and Detail, on suppose que l'on peut afficher le contenu...
            ModuleArticleDataManager.Instance.LaunchInitializationDataModuleArticle();
        }

            public void ModuleArticleData_configFromServerUpdated()
            {
                ConsoleManager.Instance.WriteLine("--- App::MainNavigationPage::ModuleArticleData_configFromServerUpdated");

                InitModuleArticleMasterAndDetail();

            // Après avoir récupérer les données serveur, on suppose que l'on peut refresh les data du module...
            ModuleArticleDataManager.Instance.LaunchInitializationDataModuleArticle();
        }

        public void ModuleArticleData_configFromServerUnchanged()
        {
            ConsoleManager.Instance.WriteLine("--- App::MainNavigationPage::ModuleArticleData_configFromServerUnchanged");

            // Après avoir récupérer les données serveur, on suppose que l'on peut refresh les data du module...
            ModuleArticleDataManager.Instance.LaunchInitializationDataModuleArticle();
        }

        /// <summary>
        /// Config errors are only logged, and the current menu and detail stay as they are.
        /// </summary>
        public void ModuleArticleData_errorGettingConfigFromServer()
        {
            ConsoleManager.Instance.WriteLine("--- App::MainNavigationPage::ModuleArticleData_errorGettingConfigFromServer");
        }

        /// <summary>
        /// Guarded because local data can arrive before the queued page creation has run.
        /// </summary>
        public void ModuleArticleData_localDataLoaded()
        {
            ConsoleManager.Instance.WriteLine("--- App::MainNavigationPage::ModuleArticleData_localDataLoaded");

            // On reload les articles en local...
            if (_articleCollectionPage != null)
            {
                _articleCollectionPage.Reload();
            }
        }

        /// <summary>
        /// Reloads the article page from the refreshed data; the page must already exist here.
        /// </summary>
        public void ModuleArticleData_dataFromServerUpdated()
        {
            ConsoleManager.Instance.WriteLine("--- App::MainNavigationPage::ModuleArticleData_dataFromServerUpdated");

            _articleCollectionPage.Reload();
        }

        public void ModuleArticleData_errorGettingDataFromServer()
        {
            ConsoleManager.Instance.WriteLine("--- App::MainNavigationPage::ModuleArticleData_errorGettingDataFromServer");

            // en cas d'erreur, on ne touche à rien...
        }




        /// <summary>
        /// The start, end and error events only toggle the page's IsLoadingArticles flag, and the
        /// error details are not shown.
        /// </summary>
        public void ModuleArticleData_articleServerRefreshStarted()
        {
            ConsoleManager.Instance.WriteLine("--- App::MainNavigationPage::ModuleArticleData_articleServerRefreshStarted");

            
            _articleCollectionPage.IsLoadingArticles = true;
            
        }
        public void ModuleArticleData_articleServerRefreshEnded()
        {
            ConsoleManager.Instance.WriteLine("--- App::MainNavigationPage::ModuleArticleData_articleServerRefreshEnded");

            _articleCollectionPage.IsLoadingArticles = false;
        }
        public void ModuleArticleData_articleServerRefreshError(WSError error)
        {
            ConsoleManager.Instance.WriteLine("--- App::MainNavigationPage::ModuleArticleData_articleServerRefreshError");

            _articleCollectionPage.IsLoadingArticles = false;

        }
        #endregion
    }

}
