/*
 * Bind request for a third-party account made of the open id, access token and user source, plus
 * OAuth fields for version, consumer key, signature method, timestamp, nonce and signature, each
 * sent under its snake_case JSON name. The timestamp, nonce and signature are plain strings, so
 * their format is whatever the caller supplies.
 */
using Newtonsoft.Json;
using static XLinkHttpModels.XLinkRestfulEnum;

namespace ApplicationModels.Models.ThirdParty
{
    public class BindThirdForeignRequest
    {
        [JsonProperty(PropertyName = "open_id")]
        public string openId { get; set; }
        [JsonProperty(PropertyName = "access_token")]
        public string accessToken { get; set; }
        public UserSource source { get; set; }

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
