namespace ixvatro.synclient.domain.status
{
    /// <summary>
    /// 日志类型
    /// </summary>
    public sealed class LogType
    {
        /// <summary>
        /// 登录
        /// </summary>
        public static readonly string Logon = "L";

        /// <summary>
        /// 上传
        /// </summary>
        public static readonly string Upload = "U";

        /// <summary>
        /// 下载
        /// </summary>
        public static readonly string Download = "D";

        /// <summary>
        /// 删除至回收站
        /// </summary>
        public static readonly string DeleteToRecycle = "DTR";

        /// <summary>
        /// 移动
        /// </summary>
        public static readonly string Move = "MV";

        /// <summary>
        /// 新建文件夹
        /// </summary>
        public static readonly string Create = "CR";

        /// <summary>
        /// 预览
        /// </summary>
        public static readonly string Preview = "PV";

        /// <summary>
        /// 重命名
        /// </summary>
        public static readonly string Rename = "RN";

        /// <summary>
        /// 编辑
        /// </summary>
        public static readonly string EditFile = "E";

        /// <summary>
        /// 设置备注
        /// </summary>
        public static readonly string SetRemark = "SR";

        /// <summary>
        /// 设置缩略图
        /// </summary>
        public static readonly string SetThumb = "ST";

        /// <summary>
        /// 从回收站删除
        /// </summary>
        public static readonly string DeleteFromRecycle = "DFR";

        /// <summary>
        /// 从回收站恢复
        /// </summary>
        public static readonly string RestoreFromRecycle = "RFR";

        /// <summary>
        /// 恢复旧版本
        /// </summary>
        public static readonly string RestoreVersion = "RV";

        /// <summary>
        /// 删除历史记录
        /// </summary>
        public static readonly string DeleteHistory = "DH";

        /// <summary>
        /// 创建链接
        /// </summary>
        public static readonly string CreateLink = "CL";

        /// <summary>
        /// 修改链接
        /// </summary>
        public static readonly string UpdateLink = "UL";

        /// <summary>
        /// 删除链接
        /// </summary>
        public static readonly string DeleteLink = "DL";
    }
}
