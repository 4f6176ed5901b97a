/*
 * Picks a cell layout for each list item when its binding context changes. Articles flagged
 * IsALaUne get the taller header view, and other articles get the standard cell view.
 */
using Xamarin.Forms;

using Sources.Backend.Data.ModuleArticle;

namespace Sources.UI
{
    public class DynamicDataTemplate : ViewCell
    {
        public DynamicDataTemplate()
        {
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Any binding context other than an Article leaves View as it was.
            if (BindingContext is Article)
            {
                Article article = BindingContext as Article;

                if (article.IsALaUne)
                {
                    View = new ArticleHeaderCellXAMLContentView();

                    const double kRatio = 0.75;

                    // The header height is three quarters of ArticleCollectionPage.GlobalHeight,
                    // so 800 gives 600.
                    View.HeightRequest = ArticleCollectionPage.GlobalHeight * kRatio;
                }
                else
                {
					View = new ArticleCellXAMLContentView();
                }
            }
        }
    }
}
