/*
 * Reads and updates a user's info, updates account settings for a user id, and changes the
 * password from old to new; UpdateAccountSettings alone takes an explicit token argument.
 */
namespace ApplicationInterfaces.Services
{
    using System.Threading.Tasks;

    using ApplicationModels.DataResult;
    using ApplicationModels.Models.User;
    using ApplicationModels.StorageDto;

    public interface IUserService
    {
        // Business user AccountService

        Task<Result<string>> UpdateAccountSettings(int userId, UserRequest request, string token);

        Task<Result<UserDto>> GetUserInfo(int userId);

        Task<Result<bool>> SetUserInfoAsync(UserDto user);

        // UserService

        Task<Result<bool>> ChangePasswordAsync(string oldPassword, string newPassword);
    }
}
