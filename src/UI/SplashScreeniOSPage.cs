/*
 * Content page whose empty constructor sets no content.
 */
using Xamarin.Forms;

namespace Sources.UI
{
	public class SplashScreeniOSPage : ContentPage
	{
		public SplashScreeniOSPage()
		{
			
		}
	}
}
