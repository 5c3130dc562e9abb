/*
 * Response holding a single verifycode string.
 */
using Newtonsoft.Json;

namespace ApplicationModels.Models.UserAuth
{
    public class VerifyCodeVerifyResponse
    {
        public string verifycode { get; set; }
    }
}
