/*
 * Keeps the signed-in user's session data, such as name, account, password, access and refresh
 * tokens, token time, auth string, corp id, uid, last login and current environment, plus logout
 * and a logged-in check.
 */
namespace ApplicationInterfaces.Repositories
{
    using System;

    public interface IUserRepository
    {
        string Name { get; set; }

        string AccessToken { get; set; }

        string Account { get; set; }

        string Password { get; set; }

        string AuthString { get; set; }

        /// <summary>
        /// Business id
        /// </summary>
        /// <value>The corp identifier.</value>
        string CorpId { get; set; }

        int TokenTime { get; set; }

        DateTime LastLogin { get; set; }

        int Uid { get; set; }

        string RefreshToken { get; set; }

        void Logout();

        bool IsLoggedIn();

        string CurrentEnvironment { get; set; }
    }
}
