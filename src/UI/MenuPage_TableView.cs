/*
 * Builds an alternative menu page as a TableView with a fixed home section and a category section
 * holding two hard-coded entries, each an ImageCell with the rubrique icon. Colors come from
 * ModuleConfigManager at construction, so the config must be loaded first. No handler reacts to
 * taps on the rows.
 */
using Sources.Backend;
using Sources.Backend.Manager;
using Xamarin.Forms;

namespace Sources.UI
{
    public class MenuPage_TableView : ContentPage
    {

        public MenuPage_TableView()
        {
			Label header = new Label ()
			{
				Text = "Menu Principal",
				FontSize = 30,
				FontAttributes = FontAttributes.Bold,
				HorizontalOptions = LayoutOptions.Center
			};

            ModuleConfigManager mgr = ModuleConfigManager.Instance;
            // Config Colors...
            BackgroundColor = mgr.ColorByKey(ConfigConst.KMenuItemSelectedColor);
            header.TextColor = mgr.ColorByKey(ConfigConst.KTopBarItemColor);

            // The top padding is a fixed 24 units on every platform, unlike the per-platform
            // padding of the ListView menu.
            Padding = new Thickness(0, 24, 0, 0);
            Title = "Mon titre";
            Icon = Device.OS == TargetPlatform.iOS ? ((FileImageSource)"menu.png") : null;
            
            var menu = new TableView();
            var tableModel = new TableRoot();
            // The table copies the page background, which was read from the config just above.
            menu.BackgroundColor = BackgroundColor;

            menu.Root = tableModel;

            var section_articlesALaUne = new TableSection("A LA UNE");
            var section_categories = new TableSection("TOUTES LES RUBRIQUES");

            tableModel.Add(section_articlesALaUne);
            tableModel.Add(section_categories);

            var menuLayout = new StackLayout();
            menuLayout.Children.Add(header);
			menuLayout.Children.Add(menu);

            Content = menuLayout;


             section_articlesALaUne.Add(GetMenuCell ("A la Une", header.TextColor));

            section_categories.Add(GetMenuCell("Cas cliniques", header.TextColor));
            section_categories.Add(GetMenuCell("Pathologie articulaire", header.TextColor));

        }


        /// <summary>
        /// Builds one menu row with the rubrique icon and the given text and color.
        /// </summary>
        ImageCell GetMenuCell(string text, Color color)
        {
            return new ImageCell
            {
                ImageSource=ImageSource.FromFile("picto_rubrique.png"),
                Text = text,
                TextColor = color,
            };
        }

    }
}
