namespace ixvatro.synclient.winform.component.UserContrl
{
    /// <summary>
    /// CheckBox样式
    /// </summary>
    public enum CheckStyle
    {
        /// <summary>
        /// padding box
        /// </summary>
        style1 = 0,

        /// <summary>
        /// padding box
        /// </summary>
        style2 = 1,

        /// <summary>
        /// padding box
        /// </summary>
        style3 = 2,

        /// <summary>
        /// logo left ,单段文字
        /// </summary>
        style4 = 3,

        /// <summary>
        /// logo top,单段文字
        /// </summary>
        style5 = 4,

        /// <summary>
        /// logo top,双段文影
        /// </summary>
        style6 = 5
    }
}
