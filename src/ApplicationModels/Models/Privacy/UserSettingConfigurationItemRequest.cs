/*
 * Request wrapping a list of per-entry use and storage choices for a user.
 */
using System.Collections.Generic;

namespace ApplicationModels.Models.Privacy
{
    /// <summary>
    /// 隐私配置模型
    /// </summary>
    public class UserSettingConfigurationItemRequest
    {
        public IList<PrivacyItem> List { get; set; }

    }
}
