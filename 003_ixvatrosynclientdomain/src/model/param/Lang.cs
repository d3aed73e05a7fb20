namespace ixvatro.synclient.domain.model.param
{
    /// <summary>
    /// 语言
    /// 
    /// zh:简体中文zh_CN
    /// tw:繁体中文zh_HK
    /// en:英语en
    /// 
    /// </summary>
    public enum Lang
    {
        /// <summary>
        /// The member names are used as language codes, so renaming one changes the value.
        /// </summary>
        zh,
        tw,
        en
    };
}
