using System;

namespace ShareFolder.UI.Converters
{
	public static class ConvertFileSize
	{
		/// <summary>
		/// A size in the unit at that index of the size list (KB, MB, GB) in kilobytes.
		/// </summary>
		public static double ConvertToKByteSize(double size, int unitIndex)
		{
			return size * Math.Pow(1024, unitIndex);
		}
	}
}
