using System.Runtime.InteropServices;

namespace App.Media
{
	// BITMAPINFOHEADER
	[StructLayout(LayoutKind.Sequential)]
	internal struct StreamFormat
	{
		public uint kc;
		public int kd;
		public int ke;
		public ushort kf;
		public ushort kg;
		public uint kh;
		public uint ki;
		public int kj;
		public int kk;
		public uint kl;
		public uint km;
	}
}
