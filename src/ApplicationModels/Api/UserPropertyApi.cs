/*
 * Refit interface for key-value user properties. Create and update send a caller-built string as
 * the body, and every call returns raw text.
 */
using Refit;
using System.Threading.Tasks;

namespace ApplicationModels.Api
{
    public interface UserPropertyApi
    {
        /// <summary>
        /// The body is a string the caller has already formatted, not a typed model.
        /// </summary>
        [Post("/v2/user/{user_id}/property")]
        [Headers("Content-Type: application/json")]
        Task<string> postUserProperty([AliasAs("user_id")] int userId, [Body] string request);

        [Get("/v2/user/{user_id}/property")]
        [Headers("Content-Type: application/json")]
        Task<string> getUserProperty([AliasAs("user_id")] int userId);

        [Put("/v2/user/{user_id}/property")]
        [Headers("Content-Type: application/json")]
        Task<string> putUserProperty([AliasAs("user_id")] int userId, [Body] string request);

        /// <summary>
        /// Overload of getUserProperty: adding key narrows the read to one property.
        /// </summary>
        [Get("/v2/user/{user_id}/property/{key}")]
        [Headers("Content-Type: application/json")]
        Task<string> getUserProperty([AliasAs("user_id")] int userId, [AliasAs("key")] string key);

        [Delete("/v2/user/{user_id}/property/{key}")]
        [Headers("Content-Type: application/json")]
        Task<string> deleteUserProperty([AliasAs("user_id")] int userId, [AliasAs("key")] string key);
    }
}
