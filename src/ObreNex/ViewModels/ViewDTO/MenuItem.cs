/*
 * Menu entry holding a title and an icon string, both set in the constructor and still settable
 * afterwards.
 */
namespace ObreNex.ViewModels.ViewDTO
{
    public class MenuItem
    {
        public MenuItem(string menuTitle, string icon)
        {
            MenuTitle = menuTitle;
            Icon = icon;
        }

        public string MenuTitle { get; set; }
        public string Icon { get; set; }
    }
}
