/*
 * Formats a byte count by dividing by 1024 until at most 1024, then appends units[i], where i
 * counts divisions.
 */
using System;

namespace ixvatro.component
{
	public static partial class FileSize
	{
		public static string FormatEx(long bytes)
		{
			double sz = bytes;
			int i = 0;
			while (sz > 1024)
			{
				sz /= 1024;
				++i;
			}
			// Whole numbers print as-is; 1536 becomes 1.5 with i=1, printed "1.5" by ".0".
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
	}
}
