/*
 * Registration result holding a single phone string.
 */
using Newtonsoft.Json;

namespace ApplicationModels.Models.UserAuth
{
    public class PhoneRegisterResponse
    {
        public string phone { get; set; }
    }
}
