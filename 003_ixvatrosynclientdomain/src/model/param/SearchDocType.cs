/*
 * Document categories a search can filter by, with all as value 0.
 */
namespace ixvatro.synclient.domain.model.param
{
    /// <summary>
    /// 搜索文档类型
    /// </summary>
    public enum SearchDocType
    {
        all,
        folder,
        doc,
        ppt,
        pdf,
        xls,
        txt,
        other
    };
}
