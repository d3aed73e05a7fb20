namespace ixvatro.synclient.repository.model
{
	/// <summary>
	/// 同步目录
	/// </summary>
	public class SyncFolderEntity
	{
		/// <summary>
		/// Every new instance takes a fresh SyncId, including ones made only to be filled from
		/// storage. The loaded value then has to overwrite it.
		/// </summary>
		public SyncFolderEntity()
		{
			SyncId = SyncIdGen.NextId();
		}

		/// <summary>
		/// 同步ID
		/// </summary>
		/// <value></value>
		/// <returns></returns>
		public long SyncId { get; set; }

		/// <summary>
		/// 文件夹ID
		/// </summary>
		/// <value></value>
		/// <returns></returns>
		public long FolderId { get; set; }

		/// <summary>
		/// 文件夹名称
		/// </summary>
		/// <value ></value>
		/// <returns ></returns>
		public string FolderName { get; set; }

		/// <summary>
		/// 文件夹相对路径
		/// </summary>
		/// <value ></value>
		/// <returns ></returns>
		public string FolderPath { get; set; }


		/// <summary>
		/// 创建人姓名
		/// </summary>
		/// <value ></value>
		/// <returns ></returns>
		public string CreaterName { get; set; }

		/// <summary>
		/// 创建时间
		/// </summary>
		/// <value ></value>
		/// <returns ></returns>
		public long CreaterTime { get; set; }

		/// <summary>
		/// 父目录ID
		/// </summary>
		/// <value ></value>
		/// <returns ></returns>
		public long ParentId { get; set; }

		/// <summary>
		/// 是否只下载
		/// </summary>
		/// <value ></value>
		/// <returns ></returns>
		public long DownOnly { get; set; }

		/// <summary>
		/// 同步方式
		/// </summary>
		/// <value ></value>
		/// <returns ></returns>
		public int SyncType { get; set; }


		/// <summary>
		/// 最后更新时间
		/// </summary>
		/// <value ></value>
		/// <returns ></returns>
		public long LastUpdateTime { get; set; }

		/// <summary>
		/// 是否被删除
		/// </summary>
		/// <value ></value>
		/// <returns ></returns>
		public bool IsDelete { get; set; }

        /// <summary>
        /// 共享类型 人员共享：User 部门共享：External
        /// </summary>
        public string shareOperation { get; set; }

        /// <summary>
        /// 区分(企业文件EnterpriseFile，个人文件PersonalFile)
        /// </summary>
        public FileEntityType fileType { get; set; }

        /// <summary>
        /// 企业文件 共享文件夹ID，同时使用folderId放文件夹ID
        /// </summary>
        public long shareId { get; set; }
    }
}
