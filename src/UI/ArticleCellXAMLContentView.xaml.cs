using Xamarin.Forms;

namespace Sources.UI
{
    /// <summary>
    /// The standard article cell: the small image beside the title and the resume.
    /// </summary>
    public partial class ArticleCellXAMLContentView : ContentView
    {
        public ArticleCellXAMLContentView()
        {
            InitializeComponent();
        }
    }
}
