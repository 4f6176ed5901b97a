/*
 * Content view whose only content is a fixed placeholder label.
 */
using Xamarin.Forms;

namespace Sources.UI
{
    public class NavigationBarView : ContentView
    {
        public NavigationBarView()
        {
            Content = new Label { Text = "Hello ContentView" };
        }
    }
}
