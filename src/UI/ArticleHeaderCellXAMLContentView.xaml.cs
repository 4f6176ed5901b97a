using Xamarin.Forms;

namespace Sources.UI
{
    /// <summary>
    /// The large front-page cell: the title and the resume over the whole image.
    /// </summary>
    public partial class ArticleHeaderCellXAMLContentView : ContentView
    {
        public ArticleHeaderCellXAMLContentView()
        {
            InitializeComponent();
        }
    }
}
