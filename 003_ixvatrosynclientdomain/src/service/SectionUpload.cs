/*
 * Data record for one chunk of an upload session: an id, an offset and an expiry text, with
 * ExpiresDate parsing that text on each read.
 */
using System;

namespace ixvatro.synclient.domain.service
{
    /// <summary>
    /// 文件分块数据结构
    /// </summary>
    public class SectionUpload
    {

        /// <summary>
        /// 上传事件编号
        /// </summary>
        public string UploadId
        {
            get;
            set;
        }

        /// <summary>
        /// 文件分块偏移量
        /// </summary>
        public Int64 Offset
        {
            get;
            set;
        }

        /// <summary>
        /// 文件上传请求过期时间
        /// </summary>
        public string  Expires
        {
            get;
            set;
        }

        /// <summary>
        /// 过期时间
        /// </summary>
        public DateTime ExpiresDate
        {
            get
            {
                // Parses on every read with DateTime.Parse under the current culture; a null
                // Expires gives DateTime.MinValue, and an unparsable string throws
                // FormatException.
                if (Expires != null)
                {
                    return DateTime.Parse(Expires);
                }
                else
                {
                    return DateTime.MinValue;
                }
            }
        }
    }
}
