/*
 * Base contract: refreshes a token from a TokenRefreshRequest plus the current token, wrapped in a
 * Result.
 */
namespace ApplicationInterfaces.Services
{
    using System.Threading.Tasks;

    using ApplicationModels.DataResult;
    using ApplicationModels.Models.User;

    public interface IBaseService
    {
        Task<Result<TokenRefreshResponse>> GetRefreshToken(TokenRefreshRequest request, string token);
    }
}
