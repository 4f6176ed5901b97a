/*
 * Menu model holding only the text of a section heading.
 */
namespace Sources.UI.MainMenu
{
	public class MenuSection
	{
		public MenuSection ()
		{
		}

		public string Section { get; set; }	
	}
}
