using System.Collections.Generic;

using Xamarin.Forms;

using Sources.Backend;
using Sources.Backend.Data.ModuleArticle;
using Sources.Backend.Manager;
using Sources.UI.MainMenu;

namespace Sources.UI
{
    /// <summary>
    /// The article list of one category, or of the front page. Pulling it refreshes the articles
    /// from the server; tapping an article opens its page.
    /// </summary>
    public class ArticleCollectionPage : ContentPage
    {
        /// <summary>
        /// The page's height, from its last size allocation; the front-page cell is sized from it.
        /// </summary>
        public static double GlobalHeight { get; private set; }

        ListView _listView;
        string _menuId;

        public ArticleCollectionPage()
        {
            _listView = new ListView
            {
                ItemTemplate = new DataTemplate(typeof(DynamicDataTemplate)),
                HasUnevenRows = true,
                IsPullToRefreshEnabled = true
            };
            _listView.Refreshing += (sender, e) => ModuleArticleDataManager.Instance.RefreshArticlesFromServer();
            _listView.ItemTapped += (sender, e) => ShowArticle(e.Item as Article);

            Content = _listView;
        }

        /// <summary>
        /// Set by the refresh callbacks, which may arrive on a background thread. When a refresh
        /// ends, the manager's lists are new ones, so the category is listed again.
        /// </summary>
        public bool IsLoadingArticles
        {
            get { return _listView.IsRefreshing; }
            set
            {
                Device.BeginInvokeOnMainThread(() => _listView.IsRefreshing = value);
                if (!value)
                {
                    Reload();
                }
            }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            GlobalHeight = height;
        }

        public void InitAppearance()
        {
            BackgroundColor = ModuleArticleDataManager.Instance.ColorByKey(ConfigConst.KArticleViewBGColor);
        }

        /// <summary>
        /// Lists the front page for MenuRubrique.KAccueilId, else the articles of that category.
        /// </summary>
        public void RefreshArticles(string menuId)
        {
            _menuId = menuId;

            ModuleArticleDataManager mgr = ModuleArticleDataManager.Instance;
            List<Article> articles = null;
            if (menuId == MenuRubrique.KAccueilId)
            {
                articles = mgr.ArticleAccueilList;
            }
            else if (mgr.ArticleRubriqueMap != null)
            {
                mgr.ArticleRubriqueMap.TryGetValue(menuId, out articles);
            }
            _listView.ItemsSource = articles;
        }

        /// <summary>
        /// Lists the current category again from the manager's current lists.
        /// </summary>
        public void Reload()
        {
            Device.BeginInvokeOnMainThread(() => RefreshArticles(_menuId));
        }

        async void ShowArticle(Article article)
        {
            ModuleArticleDataManager mgr = ModuleArticleDataManager.Instance;

            var page = new ArticleDetailPage();
            page.SetArticle(article);
            page.CustomBackgroundColor = mgr.ColorByKey(ConfigConst.KArticleDetailViewBGColor);
            page.CustomTitleColor = mgr.ColorByKey(ConfigConst.KArticleTitleColor);

            await Navigation.PushAsync(page);
        }
    }
}
