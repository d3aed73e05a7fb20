using System;

namespace ixvatro.component
{
	public static class FileSize
	{
		public const int OneKB = 1024;
		public const int OneMB = OneKB * OneKB;
		/// <summary>
		/// This is int multiplication: 2^30 still fits before widening to long.
		/// </summary>
		public const long OneGB = OneKB * OneMB;
		public const long OneTB = OneKB * OneGB; 
		public const long OnePB = OneKB * OneTB;
		public const int DefaultBufferLength = 1024;

		/// <summary>
		/// 将文件大小格式化为带单位的字符串
		/// </summary>
		/// <param name="bytes">传入的文件大小(byte)</param>
		public static string Format(long bytes)
		{
			double sz = bytes;
			int i = 0;
			// The loop stops at exactly 1024, so 1024 prints "1024B" while 1536 prints "1.5KB".
			while (sz > 1024)
			{
				sz /= 1024;
				++i;
			}
			if (sz == 0)
				return "0 KB";
			return sz.ToString(".##") + units[i];
		}

		public static string FormatEx(long bytes)
		{
			double sz = bytes;
			int i = 0;
			while (sz > 1024)
			{
				sz /= 1024;
				++i;
			}
			// Whole values print without decimals (2048 gives "2KB"); fractions keep one digit.
			if (sz.ToString().LastIndexOf('.') == -1)
			{
				if (sz == 0)
					return "0 KB";
				return sz.ToString() + units[i];
			}

			if (sz == 0)
				return "0 KB";
			return sz.ToString(".0") + units[i];
		}

		private static string[] units = new string[] { "B", "KB", "MB", "GB", "TB", "PB", "EB", "ZB", "YB" };
	}
}
