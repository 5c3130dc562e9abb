/*
 * Runs the account and user services inside an app session against the fake cloud. The tests check
 * that cloud login and registration errors become single translated messages, and when the access
 * token is refreshed. Expected messages are read from the resource manager by name, so they follow
 * the culture the resources resolve to.
 */
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using ApplicationInterfaces.Repositories;
using ApplicationInterfaces.Services;
using ApplicationModels.DataResult;
using ApplicationModels.Models.UserAuth;
using ApplicationModels.StorageDto;
using ApplicationModels.Translation;
using ObreNex.Tests.Jobs;
using XlinkCloud;
using Xunit;

namespace ObreNex.Tests.Services
{
    public class AccountServiceTests
    {
        /// <summary>
        /// Only one user exists. A wrong password, an unknown e-mail and an unknown corp id each
        /// produce exactly one message.
        /// </summary>
        [Theory]
        [InlineData("anna@example.com", "Wrong1234", "10e34650623ef60d", nameof(AppLanguage.WrongPassword))]
        [InlineData("bo@example.com", "Secret12", "10e34650623ef60d", nameof(AppLanguage.UserNotExist))]
        [InlineData("anna@example.com", "Secret12", "ffff", nameof(AppLanguage.CompanyNotExist))]
        public async Task LoginErrorsFromTheCloudBecomeTheirMessages(string email, string password, string corpId, string message)
        {
            await using (var cloud = await CloudServer.StartAsync(AccountTests.CloudUrl))
            using (var app = new AppSession())
            {
                cloud.State.AddUser("anna@example.com", "Secret12", new JsonObject());
                var res = await app.Resolve<IAccountService>().LoginAsync(new UserAuthRequest { email = email, password = password, corpId = corpId });
                Assert.Equal(AppLanguage.ResourceManager.GetString(message), Assert.Single(res.Errors));
            }
        }

        [Fact]
        public async Task RegisteringATakenEmailIsReportedAsAlreadyExisting()
        {
            await using (var cloud = await CloudServer.StartAsync(AccountTests.CloudUrl))
            using (var app = new AppSession())
            {
                cloud.State.AddUser("anna@example.com", "Secret12", new JsonObject());
                var res = await app.Resolve<IAccountService>().RegisterUserAsync(new RegistrationDto { Email = "anna@example.com", Password = "Secret12", Name = "Anna" });
                // The taken e-mail gives both a distinct result type and exactly one message.
                Assert.Equal(ResultType.AlreadyExists, res.Type);
                Assert.Equal(AppLanguage.EmailAlreadyExist, Assert.Single(res.Errors));
            }
        }

        [Fact]
        public async Task TheAccessTokenIsRefreshedOnlyWhenItExpiresWithinTwoMinutes()
        {
            await using (var cloud = await CloudServer.StartAsync(AccountTests.CloudUrl))
            using (var app = new AppSession())
            {
                cloud.State.AddUser("anna@example.com", "Secret12", new JsonObject { ["nickname"] = "Anna" });
                app.SignIn("anna@example.com", "Secret12");
                var user = app.Resolve<IUserRepository>();
                var token = user.AccessToken;

                // 200 is beyond the two-minute (120) margin, so the existing token is reused. 100
                // is within it, so the call first refreshes the token, and the new one comes with
                // a TokenTime of 7200. These cases show only that the threshold lies between 100
                // and 200.
                user.TokenTime = 200;
                Assert.Equal("Anna", (await app.Resolve<IUserService>().GetUserInfo(user.Uid)).Data.Name);
                Assert.Equal(token, user.AccessToken);

                user.TokenTime = 100;
                Assert.Equal("Anna", (await app.Resolve<IUserService>().GetUserInfo(user.Uid)).Data.Name);
                Assert.NotEqual(token, user.AccessToken);
                Assert.Equal(7200, user.TokenTime);

                // a refresh the cloud refuses keeps the token, which holds for its last two minutes
                token = user.AccessToken;
                user.TokenTime = 100;
                // An unknown refresh token makes the cloud refuse the refresh, yet the user info
                // call still succeeds.
                user.RefreshToken = "refused";
                Assert.Equal("Anna", (await app.Resolve<IUserService>().GetUserInfo(user.Uid)).Data.Name);
                Assert.Equal(token, user.AccessToken);
            }
        }
    }
}
