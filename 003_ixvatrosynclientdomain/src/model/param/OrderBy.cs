namespace ixvatro.synclient.domain.model.param
{
    /// <summary>
    /// 排序字段
    /// 
    /// 支持：
    /// 文件名：name 
    /// 文件类型：type
    /// 文件大小：size
    /// 编辑时间：updateTime
    /// 创建时间：createTime
    /// 上传者：account
    /// 磁盘：disk
    /// </summary>
    public enum OrderBy
    {
        /// <summary>
        /// The member names match the sort field names given in the summary, so renaming one
        /// changes the field requested.
        /// </summary>
        name,
        type,
        size,
        updateTime,
        createTime,
        account,
        disk,
    };
}
