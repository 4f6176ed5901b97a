/*
 * Builds the side menu page: a ListView of menu items themed with ModuleConfigManager colors, plus
 * a version label. The list stays bound to one observable collection, and Reinit refills that
 * collection from ModuleArticleDataManager.SubMenuRubriqueList, so rebuilding the menu never
 * recreates the ListView. Selecting a MenuRubrique forwards its UID and Name to Delegate.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;

using lorrotec;
using Sources.Backend;
using Sources.Backend.Common;
using Sources.Backend.Manager;
using Sources.Backend.Model;
using Sources.Backend.Data;
using Sources.Backend.Data.ModuleArticle;

namespace Sources.UI.MainMenu
{
    public class MenuPage : ContentPage
    {

        // My list of Rubrique...
        ObservableCollectionFast<object> _menuItemList;

        /// <summary>
        /// Must be assigned before any selection can happen; MainNavigationPage sets it right after
        /// construction.
        /// </summary>
        public IMenuDelegate Delegate { get; set; }
        public MenuPage()
        {
            _menuItemList = new ObservableCollectionFast<object>();

            Label header = new Label()
            {
                Text = "Menu Principal",
                FontSize = 30,
                HorizontalOptions = LayoutOptions.Center
            };

            // Colors are read once in the constructor, so the module config must already be
            // loaded, and later config changes do not recolor this page.
            ModuleConfigManager mgr = ModuleConfigManager.Instance;

            ConsoleManager.Instance.WriteLine ("--- MenuPage CONSTRUCTOR - chargement des couleurs depuis ModuleConfig => suppose que la config soit chargée");

            // Config Colors...
            BackgroundColor = mgr.ColorByKey(ConfigConst.KMenuItemSelectedColor);
            header.TextColor = mgr.ColorByKey(ConfigConst.KTopBarItemColor);

            // The top padding is 30 on iOS and 0 on Android and Windows Phone.
            Padding = new Thickness(0, Device.OnPlatform(30, 0, 0), 0, 0);
            Title = "Mon titre";
            Icon = Device.OS == TargetPlatform.iOS ? ((FileImageSource)"menu.png") : null;

            var menu = new ListView
            {
                ItemTemplate = new DataTemplate(typeof(DynamicMenuTemplate)),
                ItemsSource = _menuItemList,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            menu.BackgroundColor = Color.Transparent;

            menu.ItemSelected += (sender, e) => {

                // A null SelectedItem arrives when the selection is cleared; it is ignored, and so
                // are section items.
                if (e.SelectedItem == null)
                    return;

                if (e.SelectedItem is MenuRubrique)
                {
                    var menuRubrique = e.SelectedItem as MenuRubrique;
                    this.Delegate.MenuDelegate_onSelect(menuRubrique.UID, menuRubrique.Name);
                }
                    
            };

            // The version text is the fixed Info.Version, not read from the app package.
            var version = new Label{Text=Info.Version, TextColor = header.TextColor, XAlign = TextAlignment.Start, FontSize = Device.GetNamedSize (NamedSize.Micro, typeof(Label))  };

            var menuLayout = new StackLayout();
            menuLayout.VerticalOptions = LayoutOptions.FillAndExpand;
            menuLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
            menuLayout.Children.Add(menu);
            menuLayout.Children.Add(version);

            Content = menuLayout;


        }

        public void Reinit()
        {
            ModuleArticleDataManager mgr = ModuleArticleDataManager.Instance;
            List<object> subMenuList = mgr.SubMenuRubriqueList;
            // Reset replaces the whole contents with the current sub-menu list.
            _menuItemList.Reset(subMenuList);
        }
    }
}
