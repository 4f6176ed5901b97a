/*
 * Splash screen page that builds one RelativeLayout holding a platform background image, a logo
 * stack, a tap hint, a status message, a full-page transparent button and a progress overlay.
 * Tapping the button calls the Delegate's continue callback unless ShowProgressView has set the
 * lock, which HideProgressView clears. The logo comes from ModuleConfigManager and is placed by
 * RefreshLogo. When the page width changes, the whole layout is rebuilt, and the message text,
 * overlay visibility and logo are carried over from the old state.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;
using Sources.Backend.Manager;
using Sources.Backend.Extension;

namespace Sources.UI
{
    public class SplashScreenPage : ContentPage
    {
        /// <summary>
        /// Single container for every child; a resize clears it and InitLayout fills it again.
        /// </summary>
        private Xamarin.Forms.RelativeLayout _relativeLayout;
        private ProgressView _progressView;
        private Label _tapLabel;
        private Label _messageLabel;
        /// <summary>
        /// True while the progress overlay is requested. It refuses taps and restores overlay
        /// visibility after a rebuild.
        /// </summary>
        private bool _lock;
        private StackLayout _imageLayout;
        /// <summary>
        /// Logo currently in _imageLayout, kept so it can be removed before a new one is added.
        /// </summary>
        private Image _image;
        /// <summary>
        /// Last width seen, truncated to int. Any first allocation whose width truncates to a
        /// nonzero value rebuilds the layout once more after the constructor's build.
        /// </summary>
        private int _pageWidth = 0;

        /// <summary>
        /// Builds the layout at once, so the label, stack and overlay fields are set before any
        /// other method runs. The logo is only added by RefreshLogo or a resize.
        /// </summary>
        public SplashScreenPage()
        {
            _relativeLayout = new Xamarin.Forms.RelativeLayout();
            Content = _relativeLayout;

            // our init layout
            InitLayout();
        }

        // SplashScreen delegate
        public ISplashScreenDelegate Delegate { set; get; }

        public void RefreshLogo()
        {
            DisplayLogoSplashScreen();
        }

        /// <summary>
        /// Unlike the progress methods, this assigns the text on the calling thread without
        /// dispatching to the main thread.
        /// </summary>
        public void SetMessage(string message)
        {
            this._messageLabel.Text = message;
        }
        /// <summary>
        /// The lock is set right away on the calling thread, so taps are refused even before the
        /// queued visibility change runs.
        /// </summary>
        public void ShowProgressView()
        {
            _lock = true;
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                {        
                    this._progressView.IsVisible = true;
                });
        }

        /// <summary>
        /// Clears the lock immediately; the overlay only disappears when the main thread runs the
        /// queued action.
        /// </summary>
        public void HideProgressView()
        {
            _lock = false;
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                {   
                    this._progressView.IsVisible = false;
                });
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // page resizing
            if(_pageWidth != (int)width)
            {
            
                // Only a change in whole-number width rebuilds. For example, 320.4 and 320.9 both
                // give 320 and are ignored, as are height-only changes.
                _pageWidth = (int)width;
                // Saved before clearing because InitLayout replaces _messageLabel with a new,
                // empty label.
                string message = _messageLabel.Text;
                // Removes every child, including the background, button and old overlay, so
                // InitLayout can add fresh ones without duplicates.
                _relativeLayout.Children.Clear();

                InitLayout();
                // The new overlay and message label take over the state of the old ones.
                _progressView.IsVisible = _lock;
                SetMessage(message);
                // The new _imageLayout starts empty, so the logo must be placed again.
                RefreshLogo();
            }
        }

        /// <summary>
        /// Children are added back to front: background, logo stack, tap label, message label,
        /// button, overlay. The button therefore lies above the labels and catches taps anywhere,
        /// and the visible overlay covers everything.
        /// </summary>
        private void InitLayout()
        {
            this.BackgroundColor = Xamarin.Forms.Color.Transparent;
            Xamarin.Forms.Image imagebackground = null;
            Xamarin.Forms.Device.OnPlatform(  
                iOS:() => 
                { 
                    // iOS keeps the image's proportions and crops it to cover the page, while
                    // Android stretches it to fill the page exactly.
                    imagebackground = new Xamarin.Forms.Image(){ Source = ImageSource.FromFile("SplashScreen/splashscreen.png"), Aspect = Aspect.AspectFill};
                },
                Android:() => 
                { 
                    imagebackground = new Xamarin.Forms.Image(){ Source = ImageSource.FromFile("splashscreen.png"), Aspect = Aspect.Fill};
                },
                WinPhone:() =>
                {    
                }
            );

            // On WinPhone imagebackground stays null, and no background is added.
            if (imagebackground != null)
                _relativeLayout.Children.Add (
                    imagebackground,
                    Constraint.Constant(0f),
                    Constraint.Constant(0f),
                    Constraint.RelativeToParent(parent => parent.Width),
                    Constraint.RelativeToParent(parent => parent.Height)
                );

            // init stacl layout
            _imageLayout = new StackLayout();

            // Spans the full page, so a logo centred inside it with CenterAndExpand ends up in the
            // page centre.
            _relativeLayout.Children.Add (
                _imageLayout,
                Constraint.Constant(0f),
                Constraint.Constant(0f),
                Constraint.RelativeToParent(parent => parent.Width),
                Constraint.RelativeToParent(parent => parent.Height)
            );
            _imageLayout.Padding = new Thickness(5.0f, 5.0f, 5.0f, 5.0f);



            // Margin on both sides: the label starts at 20 and is 40 narrower than the page, so a
            // 320-wide page gives width 280.
            int xMargin = 20;
            _tapLabel = new Label() {  Text = "Toucher l'écran pour continuer", FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)), TextColor = Xamarin.Forms.Color.Gray, VerticalOptions = LayoutOptions.CenterAndExpand, HorizontalOptions = LayoutOptions.CenterAndExpand, XAlign = TextAlignment.Center };
            // Positioned 30 units above the bottom edge. No height constraint is given, so the
            // label uses its measured height.
            _relativeLayout.Children.Add(_tapLabel,
                Constraint.Constant(xMargin),
                Constraint.RelativeToParent(parent => parent.Height - 30),
                Constraint.RelativeToParent(parent => parent.Width - (2 * xMargin))
            );

            _messageLabel = new Label() {  Text = string.Empty, FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)), TextColor = Xamarin.Forms.Color.Gray, VerticalOptions = LayoutOptions.CenterAndExpand, HorizontalOptions = LayoutOptions.CenterAndExpand, XAlign = TextAlignment.Center };
            // Inset 50 on each side and 10 from the top, so a 320-wide page gives width 220.
            _relativeLayout.Children.Add(_messageLabel,
                Constraint.Constant(50f),
                Constraint.Constant(10f),
                Constraint.RelativeToParent(parent => parent.Width - 100)
            );

            // add background button
            var button = new Button(){ BackgroundColor = Xamarin.Forms.Color.Transparent };
            _relativeLayout.Children.Add(
                button,
                Constraint.Constant(0f),
                Constraint.Constant(0f),
                Constraint.RelativeToParent(parent => parent.Width),
                Constraint.RelativeToParent(parent => parent.Height)
            );
            // Each rebuild creates and subscribes a new button; the old one leaves with the
            // cleared children.
            button.Clicked += OnSplashScreenClicked;

            // progress view initialize
            _progressView = new ProgressView();
            // Added last so that, when visible, it covers the button and absorbs taps.
            _relativeLayout.Children.Add(
                _progressView,
                Constraint.Constant(0f),
                Constraint.Constant(0f),
                Constraint.RelativeToParent(parent => parent.Width),
                Constraint.RelativeToParent(parent => parent.Height)
            );
            // Starts hidden; OnSizeAllocated sets it again from _lock after a rebuild.
            _progressView.IsVisible = false;
        }

        /// <summary>
        /// Does nothing while locked. Otherwise it calls the delegate, which must be set before the
        /// first accepted tap.
        /// </summary>
        void OnSplashScreenClicked (object sender, EventArgs e)
        {
            if (_lock)
                return;

            this.Delegate.SplashScreenDelegate_continue();
        }

        /// <summary>
        /// When the config manager's logo is null, the current logo is left in place. Otherwise the
        /// logo is styled to fit centred within the padded stack.
        /// </summary>
        private void DisplayLogoSplashScreen()
        {
            var configManager = ModuleConfigManager.Instance;

            var image = configManager.LogoSplashScreenImage;

            // Add the image to the view.
            if (image != null) 
            {
                image.HorizontalOptions = LayoutOptions.CenterAndExpand;
                image.VerticalOptions = LayoutOptions.CenterAndExpand;
                image.Aspect = Aspect.AspectFit;

                // Removing the previous logo first keeps a single logo in the stack across
                // repeated RefreshLogo calls.
                if(_image != null)
                {
                    _imageLayout.Children.Remove(_image);
                }

                _image = image;
                _imageLayout.Children.Add(_image);
            }
        }
    }
}
