/*
 * Deletes by id for one user, with files and folders in separate lists.
 */
using System.Collections.Generic;

namespace ixvatro.synclient.domain.model.param
{
    /// <summary>
    /// 按编号列表删除文件和文件夹的参数
    /// </summary>
    public class FileDeleteParam
    {
        public long entId { get; set; }
        public long userId { get; set; }
        public List<long> fileList { get; set; }
        public List<long> folderList { get; set; }
    }
}
