using System;

namespace RegServerControl
{
    /// <summary>
    /// 注册信息返回
    /// </summary>
    [Serializable]
    public class DataInfo
    {
        /// <summary>
        /// 模块编号
        /// </summary>
        public string Mkbh { get; set; }
        /// <summary>
        /// 模块名称
        /// </summary>
        public string Mkmch { get; set; }
        /// <summary>
        /// 购买状态
        /// </summary>
        public string State { get; set; }
        /// <summary>
        /// 许可数量
        /// </summary>
        public string AllowNum { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// 开始日期
        /// </summary>
        public string Out_regDate { get; set; }
        /// <summary>
        /// 结束日期
        /// </summary>
        public string Out_endDate { get; set; }
        /// <summary>
        /// 授权天数
        /// </summary>
        public int Out_days { get; set; }
        /// <summary>
        /// 长期试用
        /// </summary>
        public bool Out_isRegForever { get; set; }
        /// <summary>
        /// 授权code
        /// </summary>
        public string KeyVerson { get; set; }

    }

    /// <summary>
    /// 产品编码
    /// </summary>
   public class DataInfoF:DataInfo
    {
        /// <summary>
        /// Carries the product code on each module row, under the same name as
        /// RegStrInfo.In_chanph. The Out_days, Out_endDate and Out_isRegForever values inherited
        /// from DataInfo are not set by either GetDataInfo method.
        /// </summary>
        public string In_chanph { get; set; }
    }
}
