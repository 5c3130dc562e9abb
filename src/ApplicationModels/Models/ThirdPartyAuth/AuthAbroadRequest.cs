/*
 * Third-party login request with corporation id, open id, access token, source, name, resource and
 * plugin id, followed by the OAuth signing fields. It repeats every AuthRequest field under the
 * same JSON names, so keeping the two classes in step keeps their shared JSON shape identical. The
 * OAuth timestamp, nonce and signature are plain strings that the caller fills in.
 */
using Newtonsoft.Json;
using static XLinkHttpModels.XLinkRestfulEnum;

namespace ApplicationModels.Models.ThirdPartyAuth
{
    public class AuthAbroadRequest
    {
        [JsonProperty(PropertyName = "corp_id")]
        public string corpId { set; get; }
        [JsonProperty(PropertyName = "open_id")]
        public string openId { set; get; }
        [JsonProperty(PropertyName = "access_token")]
        public string accessToken { set; get; }
        public UserSource source { set; get; }
        public string name { set; get; }
        public string resource { set; get; }
        [JsonProperty(PropertyName = "plugin_id")]
        public string pluginId { set; get; }

        [JsonProperty(PropertyName = "oauth_version")]
        public OauthVersion oauthVersion { set; get; }

        [JsonProperty(PropertyName = "oauth_consumer_key")]
        public string oauthConsumerKey { set; get; }

        [JsonProperty(PropertyName = "oauth_signature_method")]
        public string oauthSignatureMethod { set; get; }

        [JsonProperty(PropertyName = "oauth_timestamp")]
        public string oauthTimestamp { set; get; }

        [JsonProperty(PropertyName = "oauth_nonce")]
        public string oauthNonce { set; get; }

        [JsonProperty(PropertyName = "oauth_signature")]
        public string oauthSignature { set; get; }
    }
}
