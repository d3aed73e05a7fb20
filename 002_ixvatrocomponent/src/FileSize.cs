/*
 * Turns byte counts into readable size text and defines binary size constants built from 1024.
 * Format divides by 1024 repeatedly and uses the number of divisions to pick a suffix from the
 * units table. FormatFileSize compares against the fixed thresholds and divides only once.
 */
namespace ixvatro.component
{
    /// <summary>
    /// 文件的大小单位
    /// </summary>
    public static partial class FileSize
    {
        public const int OneKB = 1024;
        public const int OneMB = OneKB * OneKB;
        public const long OneGB = OneKB * OneMB;
        public const long OneTB = OneKB * OneGB;
        public const long OnePB = OneKB * OneTB;
        public const int DefaultBufferLength = OneMB * 4;

        private static string[] units = new string[] { "B", "KB", "MB", "GB", "TB", "PB", "EB", "ZB", "YB" };

        public static string Format(long bytes)
        {
            double len = bytes;
            int order = 0;
            // Each pass moves one step along units. For example, 1536 becomes 1.5 after one pass,
            // giving "1.5KB" with no space. Exactly 1024 stays at order 0 because the test is
            // strict.
            while (len > 1024)
            {
                len = len / 1024;
                order += 1;
            }
            if (len == 0)
            {
                return "0 KB";
            }
            return len.ToString(".##") + units[order];
        }
        /// <summary>
        ///  格式化文件大小
        /// </summary>
        /// <param name="num">文件大小</param>
        public static string FormatFileSize(long num)
        {
            var text = "";
            if (num > 0)
            {
                // Thresholds are tested from largest to smallest, so the first match decides the
                // unit. For example, 1572864 is at least OneMB and becomes "1.50 MB".
                if (num >= OneTB)
                {
                    text = string.Format("{0:########0.00} TB", num / 1099511627776.0);
                }
                else if (num >= OneGB)
                {
                    text = string.Format("{0:####0.00} GB", num / 1073741824.0);
                }
                else if (num >= OneMB)
                {
                    text = string.Format("{0:####0.00} MB", num / 1048576.0);
                }
                else if (num >= OneKB)
                {
                    text = string.Format("{0:####0.00} KB", num / 1024.0);
                }
                else
                {
                    text = string.Format("{0} B", num);
                }
            }
            else
            {
                text = "0 B";
            }
            return text;
        }
    }
}
