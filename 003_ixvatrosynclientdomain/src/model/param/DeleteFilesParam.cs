/*
 * Request body listing the files to delete, each with its version.
 */
using System.Collections.Generic;

namespace ixvatro.synclient.domain.model.param
{
    /// <summary>
    /// 删除文件参数
    /// </summary>
    public class DeleteFilesParam
    {
        public string type { get; set; }
        public List<FileParam> files { get; set; }
        public long shareId { get; set; }
    }
}
