/*
 * TextCell subclass with no members beyond an empty constructor.
 */
using Xamarin.Forms;
using Sources.Backend.Manager;

namespace Sources.UI
{
    public class MenuTableCell : TextCell
    {
        public MenuTableCell()
        {

        }
    }
}
