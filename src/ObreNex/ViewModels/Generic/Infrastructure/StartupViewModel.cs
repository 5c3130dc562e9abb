/*
 * Backs the first screen, whose create-account, login and forgot-password commands each navigate
 * to their page. On every arrival it can load the environment list and select the stored
 * environment. Unless a GoBack parameter is present, it then jumps to LoginPage when the
 * repository reports a logged-in user, where that page's automatic login can take over. Picking an
 * environment here only updates the repository. LoginPage reads CurrentEnvironment from there and
 * builds its request with it.
 */
#region Using Directives

using System.Collections.ObjectModel;
using System.Linq;
using ApplicationInterfaces.Brandings;
using ApplicationInterfaces.Repositories;
using Prism.Commands;
using Prism.Navigation;
using Xamarin.Essentials;
using Xamarin.Forms;

#endregion

namespace ObreNex.ViewModels.Generic.Infrastructure
{
    public class StartupViewModel : BaseViewModel, INavigatedAware
    {
        private readonly IUserRepository _userRepository;
        private readonly IEnvironmentStorage _envStorage;

        public StartupViewModel(INavigationService navigationService, IUserRepository userRepository, IBrandDesign branding
        , IEnvironmentStorage envStorage) : base(navigationService)
        {
            _userRepository = userRepository;
            _envStorage = envStorage;
            BackgroundColor = branding.BackgroundColor;

            CreateAccountCommand = new DelegateCommand(CreateAccount);
            LoginCommand = new DelegateCommand(GoToLogin);
            ForgotPasswordCommand = new DelegateCommand(ForgotPassword);
            EnvironmentPickerIsVisible = false;
        }

        #region Fields

        private DelegateCommand _createAccountCommand;
        private DelegateCommand _loginCommand;
        private DelegateCommand _forgotPasswordCommand;
        private ObservableCollection<string> _environments;
        private string _pickedEnvironment;
        #endregion

        #region Get/Set

        public DelegateCommand CreateAccountCommand
        {
            get => _createAccountCommand;
            set => SetProperty(ref _createAccountCommand, value);
        }

        public DelegateCommand LoginCommand
        {
            get => _loginCommand;
            set => SetProperty(ref _loginCommand, value);
        }

        public DelegateCommand ForgotPasswordCommand
        {
            get => _forgotPasswordCommand;
            set => SetProperty(ref _forgotPasswordCommand, value);
        }

        /// <summary>
        /// A null value updates the backing field but not the repository, so the previous
        /// CurrentEnvironment stays in force.
        /// </summary>
        public string PickedEnvironment
        {
            get => _pickedEnvironment;
            set
            {
                SetProperty(ref _pickedEnvironment, value);
                if (value == null) return;
                _userRepository.CurrentEnvironment = value;
                _pickedEnvironment = value;
            }
        }

        /// <summary>
        /// Set to false in the constructor, and OnNavigatedTo loads the list only while it is true.
        /// </summary>
        public bool EnvironmentPickerIsVisible { get; set; }
        public ObservableCollection<string> Environments
        {
            get => _environments;
            set => SetProperty(ref _environments, value);
        }

        #endregion

        #region Methods

        private bool CheckIfAlreadyLoggedIn()
        {
            return _userRepository.IsLoggedIn();
        }

        private void ForgotPassword()
        {
            NavigateAsync("ForgotPasswordPage");
        }

        private void GoToLogin()
        {
            NavigateAsync("LoginPage");
        }

        private void CreateAccount()
        {
            NavigateAsync("RegistrationPage");
        }

        #endregion
        public void OnNavigatedFrom(INavigationParameters parameters)
        {
        }
        public void OnNavigatedTo(INavigationParameters parameters)
        {
            if (EnvironmentPickerIsVisible)
            {
                Environments = new ObservableCollection<string>(_envStorage.EnvironmentList());
                // SingleOrDefault yields null when the stored environment is not in the list, and
                // it throws when the environment appears twice.
                PickedEnvironment = Environments.SingleOrDefault(x => x == _userRepository.CurrentEnvironment);
            }

            // LoginPageViewModel adds GoBack when leaving through a modal navigation path, so
            // coming back that way does not bounce the user straight to LoginPage again.
            if (!parameters.ContainsKey("GoBack"))
            {
                // The redirect happens on each non-GoBack arrival, as long as IsLoggedIn stays
                // true.
                if (CheckIfAlreadyLoggedIn())
                {
                    GoToLogin();
                }
            }
        }
    }
}
