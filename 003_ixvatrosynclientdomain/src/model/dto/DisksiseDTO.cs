/*
 * Holds the used-space figure returned for the disk.
 */
namespace ixvatro.synclient.domain.model.dto
{
    /// <summary>
    /// 网盘空间使用
    /// </summary>
    public class DisksiseDTO
    {
        public long usedSize { get; set; }
    }
}
