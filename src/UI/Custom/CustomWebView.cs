/*
 * A WebView with a bindable ScrollToY, defaulting to 0 and bound one-way, plus a plain SaveScrollY
 * value; neither is read inside this class.
 */
using Xamarin.Forms;

namespace Sources.UI.Custom
{
	public class CustomWebView : Xamarin.Forms.WebView
	{
		public CustomWebView()
		{
		}

		public int ScrollToY
		{
			get { return (int)GetValue(ScrollToYProperty); }
			set { SetValue(ScrollToYProperty, value); }
		}

		public int SaveScrollY { get; set; }

		public static readonly BindableProperty ScrollToYProperty = BindableProperty.Create<CustomWebView, int>(p => p.ScrollToY, 0, BindingMode.OneWay);
	}
}
