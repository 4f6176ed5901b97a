/*
 * Callback receiving the id and name of the selected menu entry.
 */
namespace Sources.UI.MainMenu
{
	public interface IMenuDelegate
	{
		void MenuDelegate_onSelect(string menuId, string menuName);
	}
}
