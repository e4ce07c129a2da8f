/*
 * Fields keep their declared order to match the native bitmap header, and a negative biHeight
 * means rows are stored top-down.
 */
using System.Runtime.InteropServices;

namespace App.Media
{
	// BITMAPINFOHEADER
	[StructLayout(LayoutKind.Sequential)]
	internal struct StreamFormat
	{
		public uint biSize;
		public int biWidth;
		public int biHeight;
		public ushort biPlanes;
		public ushort biBitCount;
		public uint biCompression;
		public uint biSizeImage;
		public int biXPelsPerMeter;
		public int biYPelsPerMeter;
		public uint biClrUsed;
		public uint biClrImportant;
	}
}
