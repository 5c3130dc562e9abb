namespace ApplicationModels.Models.Device_BLE
{
    using Newtonsoft.Json;
    using System.Collections.Generic;

    /// <summary>
    /// Neither class here has JsonProperty attributes, so the PascalCase names,
    /// toolsInfoParameters, and ParamterKey and ParamterValue as written are the JSON keys.
    /// Renaming any of them changes the payload.
    /// </summary>
    public class ToolsInfoResponse
    {
        /// <summary>
        /// 标识符
        /// </summary>
		public int ID { get; set; }

        /// <summary>
        /// 型号
        /// </summary>
        public string ToolsModelNumber { get; set; }

        /// <summary>
        /// 工器具类型
        /// </summary>
        public string ToolsGroup { get; set; }

        /// <summary>
        /// 图片地址
        /// </summary>
        public string ImageUrl { get; set; }

        /// <summary>
        /// 一级标题
        /// </summary>
        public string ToolsTitle { get; set; }

        /// <summary>
        /// 描述
        /// </summary>
        public string ToolsDescription { get; set; }

        /// <summary>
        /// 工具参数
        /// </summary>
        public List<ToolsInfoParameter> toolsInfoParameters { set; get; }
    }

    /// <summary>
    /// 工具参数实体
    /// </summary>
    public class ToolsInfoParameter
    {
        /// <summary>
        /// 标识符
        /// </summary>
		public int ID { get; set; }

        /// <summary>
        /// 父级标识符
        /// </summary>
		public int ParentID { get; set; }

        /// <summary>
        /// 参数type
        /// </summary>
		public string ParamterKey { get; set; }

        /// <summary>
        /// 参数value
        /// </summary>
		public string ParamterValue { get; set; }
    }
}
