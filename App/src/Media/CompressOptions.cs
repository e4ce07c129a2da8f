/*
 * Sequential layout keeps the fields in their declared order to match the native structure, so
 * reordering or retyping one shifts every later offset.
 */
using System;
using System.Runtime.InteropServices;

namespace App.Media
{
	// AVICOMPRESSOPTIONS
	[StructLayout(LayoutKind.Sequential)]
	internal struct CompressOptions
	{
		public uint fccType;
		public uint fccHandler;
		public uint dwKeyFrameEvery;
		public uint dwQuality;
		public uint dwBytesPerSecond;
		public uint dwFlags;
		public IntPtr lpFormat;
		public uint cbFormat;
		public IntPtr lpParms;
		public uint cbParms;
		public uint dwInterleaveEvery;
	}
}
