/*
 * Holds the string keys shared by configuration and UI. Module IDs are compared with the entries
 * of ModuleConfigManager.Modules to choose which module to initialize, and color keys are passed
 * to ModuleConfigManager.ColorByKey to theme the bars, the menu and the article views.
 */
namespace Sources.Backend
{
    public class ConfigConst
    {

        public ConfigConst()
        {
        }

        /// <summary>
        /// When a configured module name equals this ID, MainNavigationPage launches article config
        /// loading.
        /// </summary>
        public static readonly string KModuleArticleID = "M_ARTICLE_ID";
        public static readonly string KModuleMediaID = "M_MEDIA_ID";

        public static readonly string KTopBarBGColor = "TOP_BAR_BG_COLOR";
        public static readonly string KTopBarItemColor = "TOP_BAR_ITEM_COLOR";
        public static readonly string KMenuBarBGColor = "MENU_BAR_BG_COLOR";
        public static readonly string KMenuItemBGColor = "MENU_ITEM_BG_COLOR";
        public static readonly string KMenuItemSelectedColor = "MENU_ITEM_SELECTED_COLOR";
        public static readonly string KMenuItemSelectedTextColor = "MENU_ITEM_SELECTED_TEXT_COLOR";
        public static readonly string KMenuItemNormalTextColor = "MENU_ITEM_NORMAL_TEXT_COLOR";
        public static readonly string KArticleViewBGColor = "ARTICLE_VIEW_BG_COLOR";
        public static readonly string KArticleDetailViewBGColor = "ARTICLE_DETAIL_VIEW_BG_COLOR";
        public static readonly string KArticleEncartViewBGColor = "ARTICLE_ENCART_VIEW_BG_COLOR";
        public static readonly string KArticleTitleColor = "ARTICLE_TITLE_COLOR";

    }

}
