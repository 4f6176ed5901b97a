/*
 * Builds each menu list cell from its bound item. A MenuSection or a MenuRubrique gets its own
 * view, anything else gets a placeholder label, and the cell height follows the chosen view's
 * requested height.
 */
using Xamarin.Forms;

using Sources.Backend.Model;


namespace Sources.UI.MainMenu
{
    public class DynamicMenuTemplate : ViewCell
    {
        public DynamicMenuTemplate()
        {
        }
        

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (BindingContext is MenuSection) 
            {
                View = new MenuSectionView ();
            } 
            else if(BindingContext is MenuRubrique)
            {
				View = new MenuRubriqueView ();
             }
            else
            {
                View = new Label () { Text = "View model does not have a view."};
            }

			Height= View.HeightRequest;

            // Passing the context on lets the view's Name or Section bindings resolve.
            View.BindingContext= BindingContext;
        }

    }
}
