using System;
using System.Runtime.InteropServices;

namespace App.Media
{
	// AVICOMPRESSOPTIONS
	[StructLayout(LayoutKind.Sequential)]
	internal struct CompressOptions
	{
		public uint jr;
		public uint js;
		public uint jt;
		public uint ju;
		public uint jv;
		public uint jw;
		public IntPtr jx;
		public uint jy;
		public IntPtr jz;
		public uint ka;
		public uint kb;
	}
}
