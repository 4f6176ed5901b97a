/*
 * Page shown during data initialization: it binds to itself, shows a fixed message and starts
 * white, and setting CustomBackgroundColor raises a change so bound XAML updates.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Sources.UI
{
	public partial class DataInitializationPage : ContentPage
	{
		private Color _customBackgroundColor;

		public DataInitializationPage()
		{
			InitializeComponent();

			BindingContext = this;

			messageLabel.Text = "Initialisation...";
			CustomBackgroundColor = Color.White;
		}

		public Color CustomBackgroundColor
		{
			get { return _customBackgroundColor; }
			set
			{
				_customBackgroundColor = value;
				OnPropertyChanged("CustomBackgroundColor");
			}
		}
	}
}
