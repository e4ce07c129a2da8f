/*
 * P/Invoke declarations for the Video for Windows AVIFile API in avifil32.dll. AviWriter calls
 * them in this order: AVIFileInit, AVIFileOpenW, create a stream, wrap it in a compressed stream,
 * set the format, write frames, release the streams and the file, then AVIFileExit. The calls
 * returning int report success as 0.
 */
using System;
using System.Runtime.InteropServices;

namespace App.Media
{
	internal class AviInterop
	{
		// Methods
		[DllImport("avifil32.dll")]
		public static extern void AVIFileInit();
		[DllImport("avifil32.dll")]
		public static extern int AVIFileOpenW(ref IntPtr file, [MarshalAs(UnmanagedType.LPWStr)] string fileName, int mode, int handler);
		[DllImport("avifil32.dll")]
		public static extern int AVIFileCreateStream(IntPtr file, out IntPtr stream, ref StreamInfo info);
		[DllImport("avifil32.dll")]
		public static extern int AVIMakeCompressedStream(out IntPtr compressedStream, IntPtr sourceStream, ref CompressOptions options, int handler);
		[DllImport("avifil32.dll")]
		public static extern int AVIStreamSetFormat(IntPtr stream, int position, ref StreamFormat format, int formatSize);
		/// <summary>
		/// Takes one stream pointer and one options pointer per stream, so it is declared with
		/// unsafe pointer types.
		/// </summary>
		[DllImport("avifil32.dll")]
		public static extern unsafe int AVISaveOptions(int window, uint flags, int streamCount, IntPtr* streams, CompressOptions** options);
		/// <summary>
		/// The last two arguments match optional output pointers of the native call, and AviWriter
		/// passes 0 for both.
		/// </summary>
		[DllImport("avifil32.dll")]
		public static extern int AVIStreamWrite(IntPtr stream, int start, int samples, IntPtr buffer, int bufferSize, int flags, int samplesWritten, int bytesWritten);
		[DllImport("avifil32.dll")]
		public static extern int AVIStreamRelease(IntPtr stream);
		[DllImport("avifil32.dll")]
		public static extern int AVIFileRelease(IntPtr file);
		[DllImport("avifil32.dll")]
		public static extern void AVIFileExit();
	}
}
