/*
 * Request body naming the new folder and the parent it is created under.
 */
namespace ixvatro.synclient.domain.model.param
{
    /// <summary>
    /// 新建文件夹参数
    /// </summary>
    public class CreateFolderParam
    {
        public long parentId { get; set; }
        public string name { get; set; }
        public string type { get; set; }
        public long shareId { get; set; }
    }
}
