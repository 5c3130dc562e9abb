using System.Collections.Generic;
using ApplicationModels.Models.Privacy;

namespace ApplicationModels.Api
{
    /// <summary>
    /// 删除个人Privacy数据
    /// </summary>
    public class DeleteUserDataRequest
    {
        /// <summary>
        /// 要删除的所有数据列表
        /// </summary>
        public IList<PrivacyDeleteItem> List { get; set; }
    }
}
