/*
 * Wraps a list of file records as returned in a listing.
 */
using System.Collections.Generic;

namespace ixvatro.synclient.domain.model.dto
{
    /// <summary>
    /// 文件列表
    /// </summary>
    public class FilesDTO
    {
        public List<FileNewDTO> files { get; set; }
    }
}
