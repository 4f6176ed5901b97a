/*
 * Menu item model carrying a rubrique UID and name, plus the fixed identifier and title of the
 * home rubrique.
 */
using PCLStorage;

namespace Sources.UI.MainMenu
{
    public class MenuRubrique
    {
        public MenuRubrique()
        {

        }

        public string UID { get; set; }

        public string Name { get; set; }

        public static string KAccueilId = "CAT_ACCUEIL_ID";

        public static string KAccueilName = "A la une";

    }
}
