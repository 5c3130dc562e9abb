/*
 * Request body wrapping the list of user privacy data items to report.
 */
using System.Collections.Generic;

namespace ApplicationModels.Models.Privacy
{
    /// <summary>
    /// 厂商的用户隐私数据模型
    /// </summary>
    public class ReportUserPrivacyDataRequest
    {
        public IList<UserPrivacyItem> List { get; set; }
    }
}
