/*
 * Builds the section heading row for the menu: a 150-unit RelativeLayout holding a label bound to
 * Section, with a transparent button of the same size laid over it.
 */
using Xamarin.Forms;

namespace Sources.UI.MainMenu
{
    public class MenuSectionView : RelativeLayout
    {
        public MenuSectionView()
        {
            HeightRequest = 150;
            BackgroundColor = Color.Transparent;

            var headerColor = Backend.Manager.ModuleConfigManager.Instance.ColorByKey(Backend.ConfigConst.KMenuItemSelectedTextColor);

            var headerLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                TextColor = headerColor, 
                BackgroundColor = Color.Transparent,
                HeightRequest = this.HeightRequest,
                YAlign = TextAlignment.Center
            };



            headerLabel.SetBinding(Label.TextProperty, "Section");

            Children.Add(headerLabel,
                xConstraint: Constraint.Constant(5),
                yConstraint: Constraint.Constant(0),
                heightConstraint: Constraint.RelativeToParent((parent) => { return parent.Height; }),
                widthConstraint: Constraint.RelativeToParent((parent) => { return parent.Width; }));


            // Appuyer sur la section enleve le bouton selected dans menu principal
            // Use transparent button for that !!!!
            Button headerButton = new Button()
            {
                BackgroundColor = Color.Transparent
            };

            // The button is added after the label, so it is drawn above the label and covers the
            // full row.
            Children.Add(headerButton,
                xConstraint: Constraint.Constant(0),
                yConstraint: Constraint.Constant(0),
                heightConstraint: Constraint.RelativeToParent((parent) => { return parent.Height; }),
                widthConstraint: Constraint.RelativeToParent((parent) => { return parent.Width; }));


        }
    }

}
