/*
 * Reads and updates the signed-in user's profile and password through the Refit UserApi, wrapping
 * each outcome in a Result instead of letting the caught exceptions through. Address and phone
 * fields have no API fields of their own and travel as "type|value" strings in the user's tags
 * list, written by SetTag and read back by GetTag. Most calls take their token from
 * GetAccessToken, which may refresh it first; UpdateAccountSettings uses the token it is given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using ApplicationModels.Api;
using ApplicationModels.DataResult;
using ApplicationModels.Models.User;
using ApplicationModels.StorageDto;
using ApplicationModels.Translation;
using ApplicationInterfaces.Repositories;
using ApplicationInterfaces.Services;
using Newtonsoft.Json;
using Refit;
using Services.RestClient;

namespace Services
{
    public class UserService : RestClientBase, IUserService
    {
        /// <summary>
        /// Null when the environment has no base address; calls then end in their catch-all branch.
        /// </summary>
        private readonly UserApi _api;
        /// <summary>
        /// Tag type names; each tag is stored as name|value.
        /// </summary>
        private const string Street1 = "street1";
        private const string Street2 = "street2";
        private const string ZipCode = "zip";
        private const string PhoneZone = "phonezone";
        private const string MobileNumber = "mobilenumber";


        public UserService(IUserRepository userRepository, IEnvironmentStorage storage) : base(userRepository, storage)
        {
            if (!string.IsNullOrEmpty(BaseAddressApiServer))
            {
                var client = new HttpClient { BaseAddress = new Uri(BaseAddressApiServer), Timeout = new TimeSpan(0, 0, 60) };
                _api = RestService.For<UserApi>(client, ApiSettings);
            }

    

        }


        public async Task<Result<string>> UpdateAccountSettings(int userId, UserRequest request, string token)
        {
            try
            {
                var res = await _api.putUser(userId, request, token);
                return new Result<string>(res);
            }
            catch (ApiException ex)
            {
                return new Result<string>(ResultType.Error, ex.Message);
            }
            catch (TaskCanceledException)
            {
                // An HttpClient timeout surfaces as TaskCanceledException, so it is reported as a
                // connection problem rather than as an error.
                return new Result<string>(ResultType.ConnectionTimeout, AppLanguage.ConnectionProblems);
            }
            catch (Exception ex)
            {
                return new Result<string>(ResultType.Error, ex.Message);
            }
        }

        public async Task<Result<UserDto>> GetUserInfo(int userId)
        {
            try
            {
                // GetAccessToken may block here on a token refresh before the request is sent.
                var res = await _api.getUserInfo(userId, GetAccessToken());

                var user = new UserDto();
                // Without tags, the address and phone fields stay null.
                if(res.tags != null)
                {
                    // Each field takes the first tag that contains its type name. GetTag then
                    // rejects that tag unless the part before '|' equals the name exactly.
                    user.Street = GetTag(res.tags.FirstOrDefault(x=>x.Contains(Street1)), Street1);
                    user.Street2 = GetTag(res.tags.FirstOrDefault(x => x.Contains(Street2)), Street2);
                    user.Zip = GetTag(res.tags.FirstOrDefault(x => x.Contains(ZipCode)), ZipCode);
                    user.PhoneNumber = GetTag(res.tags.FirstOrDefault(x => x.Contains(MobileNumber)), MobileNumber);
                    user.PhoneZone = GetTag(res.tags.FirstOrDefault(x => x.Contains(PhoneZone)), PhoneZone);
                }
                
                user.Name = res.nickname;
                user.Email = res.email;
                user.Country = res.country;
                user.State = res.province;
                user.City = res.city;
                user.CorpId = res.corpId;

                return new Result<UserDto>(user);
            }
            catch (ApiException ex)
            {

                return new Result<UserDto>(ResultType.Error, ex.Message);
            }
            catch (TaskCanceledException)
            {
                return new Result<UserDto>(ResultType.ConnectionTimeout, AppLanguage.ConnectionProblems);
            }
            catch (Exception ee)
            {
                // Any other failure is reported as a connection timeout carrying the exception
                // message.
                return new Result<UserDto>(ResultType.ConnectionTimeout, ee.Message);
            }
        }
      

        public async Task<Result<bool>> SetUserInfoAsync(UserDto user)
        {
            try
            {
                // The nickname is always sent, even when empty. Country, state and city are sent
                // only when set and are otherwise left out of the request.
                var request = new UserRequest { nickname = user.Name };
               
                if (!string.IsNullOrEmpty(user.Country)) request.country = user.Country;
                if (!string.IsNullOrEmpty(user.State)) request.province = user.State;
                if (!string.IsNullOrEmpty(user.City)) request.city = user.City;

                var tags = new List<string>();

                
                if (!string.IsNullOrEmpty(user.Street)) tags.Add(SetTag(user.Street, Street1));
                if (!string.IsNullOrEmpty(user.Street2)) tags.Add(SetTag(user.Street2, Street2));
                if (!string.IsNullOrEmpty(user.Zip)) tags.Add(SetTag(user.Zip,ZipCode));
                if (!string.IsNullOrEmpty(user.PhoneZone)) tags.Add(SetTag(user.PhoneZone, PhoneZone));
                if (!string.IsNullOrEmpty(user.PhoneNumber)) tags.Add(SetTag(user.PhoneNumber, MobileNumber));
                

                // Tags are sent only when at least one field is set; otherwise the request's tags
                // are left unset.
                if (tags.Count > 0) request.tags = tags;

                request.gender = 1;


                var res =await _api.putUser(user.UserId, request, GetAccessToken());

                // Success means an empty response body; any other body gives Result(false).
                if (res == "") return new Result<bool>(true);
                return new Result<bool>(false);

            }
            catch (ApiException ex)
            {
                // The error message from the API's response body is passed on as the result's
                // text.
                var err = ReadError(ex);

                return new Result<bool>(ResultType.CredentialsNotValid, err.error.msg,false);
            }

            catch (TaskCanceledException)
            {
                return new Result<bool>(ResultType.ConnectionTimeout, AppLanguage.ConnectionProblems);
            }
            catch (Exception ee)
            {
                return new Result<bool>(ResultType.ConnectionTimeout, ee.ToString(), false);
            }

        }

        public async Task<Result<bool>> ChangePasswordAsync(string oldPassword, string newPassword)
        {
            try
            {
                var request = new PasswordResetRequest { NewPassword = newPassword, OldPassword = oldPassword };
                var res = await _api.putUserPasswordReset(request, GetAccessToken());
                // res is not inspected; reaching this line without an exception counts as success.
                return new Result<bool>(true);
            }
            catch (ApiException)
            {
                // Any API error or other unexpected exception yields a plain false result with no
                // message; only timeouts are told apart.
                return new Result<bool>(false);
            }
            catch (TaskCanceledException)
            {
                return new Result<bool>(ResultType.ConnectionTimeout, AppLanguage.ConnectionProblems);
            }
            catch (Exception)
            {
                return new Result<bool>(false);
            }
        }
        /// <summary>
        /// Example: "zip|12345" with type "zip" gives "12345". A value containing '|' splits into
        /// three parts and gives null, as does null or empty input.
        /// </summary>
        private string GetTag(string content, string type)
        {
            if (string.IsNullOrEmpty(content)) return null;
            var parts = content.Split('|');
            if (!parts.Length.Equals(2)) return null;
            if (parts[0] == type) return parts[1];
            return null;
        }
        private string SetTag(string content, string type)
        {
            // The inverse of GetTag: "12345" with type "zip" gives "zip|12345".
            return type + "|" + content;
        }
    }
}
