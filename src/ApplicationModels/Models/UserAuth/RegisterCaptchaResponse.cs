/*
 * Response with a single url string field.
 */
using Newtonsoft.Json;

namespace ApplicationModels.Models.UserAuth
{
    public class RegisterCaptchaResponse
    {
        public string url { get; set; }
    }
}
