/*
 * An Article that also carries an HTML web source for its header; the setter raises a property
 * change so bound views pick up a new source.
 */
using Sources.Backend.Manager;
using Xamarin.Forms;

namespace Sources.Backend.Data.ModuleArticle
{
    public class ArticleHeader : Article
    {
        HtmlWebViewSource _headerHtmlWebSource;

        public ArticleHeader()
        {
        }

		public HtmlWebViewSource HeaderHtmlWebSource
		{
			get { return _headerHtmlWebSource; }
			set
			{
				_headerHtmlWebSource = value;
				OnPropertyChanged("HeaderHtmlWebSource");
			}
		}
    }
}
