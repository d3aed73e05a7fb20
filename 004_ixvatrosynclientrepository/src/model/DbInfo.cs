using System;

namespace ixvatro.synclient.repository.model
{
    /// <summary>
    /// 数据库信息实体
    /// </summary>
    public class DbInfo
    {
        /// <summary>
        /// 数据库版本
        /// </summary>
        public string Version { get; set; }
        
        /// <summary>
        /// 数据库创建时间
        /// </summary>
        public DateTime CreateTime { get; set; }
    }
}
