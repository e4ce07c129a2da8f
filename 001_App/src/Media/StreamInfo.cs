using System.Runtime.InteropServices;

namespace App.Media
{
	// AVISTREAMINFOW
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	internal struct StreamInfo
	{
		public uint gi;
		public uint gj;
		public uint gk;
		public uint gl;
		public ushort gm;
		public ushort gn;
		public uint go;
		public uint gp;
		public uint gq;
		public uint gr;
		public uint gs;
		public uint gt;
		public uint gu;
		public uint gv;
		public uint gw;
		public uint gx;
		public uint gy;
		public uint gz;
		public uint ha;
		public uint hb;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
		public string hc;
	}
}
