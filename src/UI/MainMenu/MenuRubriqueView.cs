/*
 * Horizontal menu row, 50 units high, showing a rubrique icon followed by a label bound to the
 * item's Name and colored with the configured selected-text color.
 */
using Xamarin.Forms;
using Sources.Backend.Manager;

namespace Sources.UI.MainMenu
{
    public class MenuRubriqueView : StackLayout
    {
        public MenuRubriqueView()
        {
            HeightRequest = 50;
            BackgroundColor = Color.Transparent;

            Orientation = StackOrientation.Horizontal;
            Padding=new Thickness(20, 0,0,0);

            var headerColor= ModuleConfigManager.Instance.ColorByKey(Backend.ConfigConst.KMenuItemSelectedTextColor);
                var headerLabel = new Label
                {
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                    TextColor = headerColor,
                BackgroundColor = Color.Transparent,
                    YAlign = TextAlignment.Center
                };

                // Because the text is bound by path, it appears only once DynamicMenuTemplate sets
                // this view's BindingContext to a MenuRubrique.
                headerLabel.SetBinding(Label.TextProperty, "Name");

            Children.Add(new Image() {Source =ImageSource.FromFile("picto_rubrique.png")});
                Children.Add(headerLabel);

        }
    }

}
