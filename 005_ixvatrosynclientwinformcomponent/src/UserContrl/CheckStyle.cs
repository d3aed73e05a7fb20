namespace ixvatro.synclient.winform.component.UserContrl
{
    /// <summary>
    /// CheckBox状态
    /// </summary>
    public enum CheckBoxState
    {
        /// <summary>
        /// 无一个选中 (在Style3不可运行)
        /// </summary>
        None = 0,

        /// <summary>
        /// 单选未选中
        /// </summary>
        Unchecked = 1,

        /// <summary>
        /// 单选选中
        /// </summary>
        Checked = 2,

        /// <summary>
        /// 处于不确定状态(在Style3不可运行)
        /// </summary>
        Indeterminate = 3,
    }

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
