/*
 * Holds the sync folder list, whose entries are FileNewDTO records.
 */
using System.Collections.Generic;

namespace ixvatro.synclient.domain.model.dto
{
    /// <summary>
    /// 机构同步文件夹列表的返回结构
    /// </summary>
    public class SyncFoldersDTO
    {
        public List<FileNewDTO> folders { get; set; }
    }
}
