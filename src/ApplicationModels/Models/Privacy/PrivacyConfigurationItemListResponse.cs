/*
 * List result pairing a count with the privacy configuration items it returns.
 */
using System.Collections.Generic;

namespace ApplicationModels.Models.Privacy
{
    public class PrivacyConfigurationItemListResponse
    {
        public int Count { get; set; }
        public IList<PrivacyConfigurationItemResponse> List { get; set; }
    }
}
