/*
 * Unbind request identified only by the user source.
 */
using static XLinkHttpModels.XLinkRestfulEnum;

namespace ApplicationModels.Models.ThirdParty
{
    public class UnbindThirdRequest
    {
        public UserSource source { get; set; }
    }
}
