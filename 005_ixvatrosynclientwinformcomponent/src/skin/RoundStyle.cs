namespace ixvatro.synclient.winform.component.skin
{
    /// <summary>
    /// 圆角样式
    /// </summary>
    public enum RoundStyle
    {
        /// <summary>
        /// 无
        /// </summary>
        None = 0,

        /// <summary>
        /// 全圆角
        /// </summary>
        All = 1,

        /// <summary>
        /// 左圆角
        /// </summary>
        Left = 2,

        /// <summary>
        /// 右圆角
        /// </summary>
        Right = 3,

        /// <summary>
        /// 上圆角
        /// </summary>
        Top = 4,

        /// <summary>
        /// 下圆角
        /// </summary>
        Bottom = 5,

        /// <summary>
        /// 下左圆角
        /// </summary>
        BottomLeft = 6,

        /// <summary>
        /// 下右
        /// </summary>
        BottomRight = 7,
    }
}
