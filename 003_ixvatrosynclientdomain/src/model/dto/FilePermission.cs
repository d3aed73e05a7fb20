namespace ixvatro.synclient.domain.model.dto
{
    /// <summary>
    /// 权限点 
    /// visible, //可见
    /// read,//查看
    /// write,//编辑
    /// upload,//上传
    /// download,//下载
    /// delete,//删除
    /// share,//分享
    /// local,//本地编辑
    /// Manage //管理
    /// </summary>
   public enum FilePermission
   {
       /// <summary>
       /// Values start at 0 and follow declaration order, so reordering them changes the numbers
       /// sent or stored.
       /// </summary>
       Visible=0,
       Read,
       Write,
       Upload,
       Download,
       Delete,
       Share,
       Local,
       Manage
   }
}
