/*
 * Copies one stream into another in chunks through a reusable byte buffer. The copy starts at the
 * source's current position and ends when Read returns zero. The target is neither flushed nor
 * rewound.
 */
using System;
using System.Linq;
using System.IO;

namespace ixvatro.synclient.domain.service
{
    /// <summary>
    /// 流数据操作帮助
    /// </summary>
    public static class StreamUtils
    {
        /// <summary>
        /// 1024 * 256 gives a 262144-byte (256 KB) default chunk.
        /// </summary>
        const int STREAM_BUFFER_SIZE = 1024 * 256;

        /// <summary>
        /// 拷贝一个流（注意流长度设置为0的情况）
        /// </summary>
        public static void CopyStream(Stream source, Stream target)
        {
            CopyStream(source, target, new byte[STREAM_BUFFER_SIZE]);
        }
        /// <summary>
        /// Copy bytes from one stream to another
        /// </summary>
        /// <param name="source"></param>
        /// <param name="target"></param>
        public static void CopyStream(Stream source, Stream target, byte[] buffer)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }
            // A null buffer is replaced with a 256 KB one. A zero-length buffer makes the first
            // Read return 0, so nothing is copied.
            if (buffer == null)
            {
                buffer = new byte[STREAM_BUFFER_SIZE];
            }
            int count = buffer.Length;
            // Read may return fewer bytes than count, so only the read bytes are written each
            // time.
            for (int read = source.Read(buffer, 0, count); read > 0; read = source.Read(buffer, 0, count))
            {
                target.Write(buffer, 0, read);
            }
        }
    }
}
