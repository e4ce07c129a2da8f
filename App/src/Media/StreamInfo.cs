/*
 * The fields mirror the native wide-character stream info field by field. CharSet.Unicode with a
 * 64-character ByValTStr keeps szName as an inline UTF-16 buffer.
 */
using System.Runtime.InteropServices;

namespace App.Media
{
	// AVISTREAMINFOW
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	internal struct StreamInfo
	{
		public uint fccType;
		public uint fccHandler;
		public uint dwFlags;
		public uint dwCaps;
		public ushort wPriority;
		public ushort wLanguage;
		public uint dwScale;
		public uint dwRate;
		public uint dwStart;
		public uint dwLength;
		public uint dwInitialFrames;
		public uint dwSuggestedBufferSize;
		public uint dwQuality;
		public uint dwSampleSize;
		public uint rcFrameLeft;
		public uint rcFrameTop;
		public uint rcFrameRight;
		public uint rcFrameBottom;
		public uint dwEditCount;
		public uint dwFormatChangeCount;
		/// <summary>
		/// The name is held inline and cut to fit 64 characters, including the terminating null.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
		public string szName;
	}
}
