using System;
using ApplicationInterfaces.Repositories;
using ObreNex.Constants;
using ObreNex.Repository.FormsPersistence;
using Xamarin.Essentials;

namespace ObreNex.Repository
{
    /// <summary>
    /// User repository.
    /// </summary>
    /// <seealso cref="ApplicationInterfaces.Repositories.IUserRepository" />
    public class UserRepository : IUserRepository
    {
        #region Constants

        /// <summary>
        /// -1 means no user is logged in. Logout writes it and IsLoggedIn compares against it.
        /// </summary>
        private const int DefaultUid = -1;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name
        {
            // Kept in Properties, so ClearPersistenceStorage removes it unless the key is listed
            // as an exception. Reads as an empty string when absent.
            get => XamFormsStorage.GetPersistentValue(StorageConstants.UserName, "");
            set => XamFormsStorage.SetPersistentValue(StorageConstants.UserName, value);
        }

        

        /// <summary>
        /// Gets or sets the access token.
        /// </summary>
        /// <value>
        /// The access token.
        /// </value>
        public string AccessToken
        {
            // Kept in Properties rather than SecureStorage, unlike Password. Reads as an empty
            // string when absent.
            get => XamFormsStorage.GetPersistentValue(StorageConstants.PrefKeyAccessToken, "");
            set => XamFormsStorage.SetPersistentValue(StorageConstants.PrefKeyAccessToken, value);
        }

        /// <summary>
        /// Gets or sets the account.
        /// </summary>
        /// <value>
        /// The account.
        /// </value>
        public string Account
        {
            get => XamFormsStorage.GetPersistentValue(StorageConstants.PrefKeyAccount, "");
            set => XamFormsStorage.SetPersistentValue(StorageConstants.PrefKeyAccount, value);
        }

        /// <summary>
        /// Gets or sets the authentication string.
        /// </summary>
        /// <value>
        /// The authentication string.
        /// </value>
        public string AuthString
        {
            get => XamFormsStorage.GetPersistentValue(StorageConstants.PrefKeyAuthCode, "");
            set => XamFormsStorage.SetPersistentValue(StorageConstants.PrefKeyAuthCode, value);
        }

        /// <summary>
        /// Gets or sets the corporate identifier.
        /// </summary>
        /// <value>
        /// The corporate identifier.
        /// </value>
        public string CorpId
        {
            get => XamFormsStorage.GetPersistentValue(StorageConstants.PrefKeyCorpId, "");
            set => XamFormsStorage.SetPersistentValue(StorageConstants.PrefKeyCorpId, value);
        }

        /// <summary>
        /// Gets or sets the token time.
        /// </summary>
        /// <value>
        /// The token time.
        /// </value>
        public int TokenTime
        {
            // Reads as 0 when never stored.
            get => XamFormsStorage.GetPersistentValue(StorageConstants.PrefTokenTime, 0);
            set => XamFormsStorage.SetPersistentValue(StorageConstants.PrefTokenTime, value);
        }

        /// <summary>
        /// Gets or sets the last login time.
        /// </summary>
        /// <value>
        /// The last login time.
        /// </value>
        public DateTime LastLogin
        {
            // When nothing is stored, this reads as the current time, so a value that was never
            // set looks like a login made just now.
            get => XamFormsStorage.GetPersistentValue(StorageConstants.PrefLastLoginTime, DateTime.Now);
            set => XamFormsStorage.SetPersistentValue(StorageConstants.PrefLastLoginTime, value);
        }

        /// <summary>
        /// V2.8 introduced Uid to distinguish from indices, which are unreliable.Gets or sets the user identifier.
        /// </summary>
        /// <value>
        /// The uid.
        /// </value>
        public int Uid
        {
            // Reads as DefaultUid when absent, which IsLoggedIn treats as logged out.
            get => XamFormsStorage.GetPersistentValue(StorageConstants.PrefKeyUserId, DefaultUid);
            set => XamFormsStorage.SetPersistentValue(StorageConstants.PrefKeyUserId, value);
        }

        /// <summary>
        /// Gets or sets the refresh token.
        /// </summary>
        /// <value>
        /// The refresh token.
        /// </value>
        public string RefreshToken
        {
            get => XamFormsStorage.GetPersistentValue(StorageConstants.PrefKeyRefreshToken, "");
            set => XamFormsStorage.SetPersistentValue(StorageConstants.PrefKeyRefreshToken, value);
        }

        /// <summary>
        /// Gets or sets the password.
        /// </summary>
        /// <value>
        /// The password.
        /// </value>
        public string Password
        {
            // The password is the only user value in SecureStorage. The getter blocks on the read,
            // and a missing entry becomes an empty string.
            get => SecureStorage.GetAsync(StorageConstants.PrefPassword).Result ?? "";
            set => SecureStorage.SetAsync(StorageConstants.PrefPassword, value);
        }

        #endregion


        /// <summary>
        /// Logut/wipe out authorization
        /// </summary>
        public void Logout()
        {
            // Only Uid and Password are reset. Name, account and tokens stay stored. The password
            // is overwritten with an empty string rather than removed.
            Uid = DefaultUid;
            Password = "";
        }

        /// <summary>
        /// Determines whether this instance is logged in.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if this instance is logged in; otherwise, <c>false</c>.
        /// </returns>
        public bool IsLoggedIn()
        {
            // Reads the stored value directly with the same default as Uid. Any value other than
            // -1 counts as logged in, including 0.
            return XamFormsStorage.GetPersistentValue(StorageConstants.PrefKeyUserId, DefaultUid) != DefaultUid;
        }

        public string CurrentEnvironment
        {
            // Reads "Main" when no environment has been stored.
            get => XamFormsStorage.GetPersistentValue(StorageConstants.CurrentEnvironment, "Main");
            set => XamFormsStorage.SetPersistentValue(StorageConstants.CurrentEnvironment, value);
        }
    }
}
