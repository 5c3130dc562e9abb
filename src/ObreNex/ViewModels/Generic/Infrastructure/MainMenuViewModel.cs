/*
 * Backs the side menu. The constructor copies the menu colours, the avatar and the title from
 * branding, reads the user name from the repository once, and builds six fixed menu items.
 * Selecting an item passes that MenuItem to NavigateNewRootAsync, so each choice replaces the
 * navigation stack rather than pushing onto it. Because the name is read only at construction, a
 * later change in the repository shows up only if UserName is set again.
 */
#region Using Directives

using ObreNex.Constants;
using ObreNex.ViewModels.ViewDTO;
using Prism.Commands;
using Prism.Navigation;
using System.Collections.ObjectModel;
using ApplicationInterfaces.Brandings;
using ApplicationInterfaces.Repositories;
using ApplicationModels.Translation;
using Xamarin.Forms;

#endregion

namespace ObreNex.ViewModels.Generic.Infrastructure
{
    public class MainMenuViewModel : BaseViewModel
    {
        #region Fields
        private readonly IBrandDesign _branding;
        private Color _menuBackgroundColor;
        private Color _menuButtonColor;
        private Color _menuTextColor;
        #endregion

        #region Get/Set

        private string _userName;
        public string UserName
        {
            get => _userName;
            set => SetProperty(ref _userName, value);
        }
        
        public Color MenuBackgroundColor
        {
            get => _menuBackgroundColor;
            set => SetProperty(ref _menuBackgroundColor, value);
        }

        public Color MenuButtonColor
        {
            get => _menuButtonColor;
            set => SetProperty(ref _menuButtonColor, value);
        }
        
        public Color MenuTextColor
        {
            get => _menuTextColor;
            set => SetProperty(ref _menuTextColor, value);
        }

        /// <summary>
        /// This is a plain auto-property with no change notification, so it takes effect only when
        /// assigned before the view reads it.
        /// </summary>
        public Color AvatarNameColor { get; set; }
        private ImageSource _avatarSource;
        public ImageSource AvatarSource
        {
            get => _avatarSource;
            set => SetProperty(ref _avatarSource, value);
        }
        private ObservableCollection<MenuItem> _masterItems;

        public ObservableCollection<MenuItem> MasterItems
        {
            get => _masterItems;
            set => SetProperty(ref _masterItems, value);
        }
        #endregion

        #region Commands

        public DelegateCommand<MenuItem> ItemSelectedCmd { get; set; }

        #endregion

        #region Methods

        public MainMenuViewModel(INavigationService navigationService, IUserRepository userRepository,
            IBrandDesign branding)
            : base(navigationService)
        {
            _branding = branding;
            MenuBackgroundColor = _branding.MenuBackgroundColor;
            MenuButtonColor = _branding.MenuButtonColor;
            MenuTextColor = _branding.MenuTextColor;
            AvatarNameColor = _branding.AvatarNameColor;
            GenerateMasterItems();
            // The selected MenuItem itself is the command parameter, and no conversion to a page
            // name happens here.
            ItemSelectedCmd = new DelegateCommand<MenuItem>(NavigateNewRootAsync);
            PageTitle = AppLanguage.MyGardenShed;
            UserName = userRepository.Name;
            AvatarSource = branding.DefaultAvatarImageSource;
        }

        /// <summary>
        /// The menu shows the items in this order. The titles come from MenuItemConstants, and the
        /// Developer and Logout entries pass an empty image name.
        /// </summary>
        private void GenerateMasterItems()
        {
            MasterItems = new ObservableCollection<MenuItem>
            {
                new MenuItem(MenuItemConstants.HomeTitle,"Home_b.png"),
                new MenuItem(MenuItemConstants.AccountTitle,"Account_b.png"),
                new MenuItem(MenuItemConstants.WizardTitle,"Wizard_b.png"),
                new MenuItem(MenuItemConstants.AboutTitle,"About_b.png"),
                new MenuItem(MenuItemConstants.DeveloperTitle,""),
                new MenuItem(MenuItemConstants.LogoutTitle,"")
            };
        }

        #endregion
    }
}
