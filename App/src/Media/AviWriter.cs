/*
 * Writes a series of 24-bit bitmaps into an AVI file through AviInterop. The constructor records
 * frame size and rate, measures the padded row length with a temporary bitmap, and opens the file.
 * The first WriteFrame creates the raw stream and a compressed stream over it, and each call then
 * stores one frame at position frameCount. Native failures clear the public Succeeded flag instead
 * of throwing, and ErrorMessage may hold text. Close releases the native handles and pairs with
 * the constructor's AVIFileInit.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace App.Media
{
	public class AviWriter
	{
		// Fields
		private IntPtr aviFile;
		private IntPtr stream;
		private IntPtr compressedStream;
		private uint rate;
		private int frameCount;
		/// <summary>
		/// Once cleared it is never set back, and WriteFrame and both stream builders do nothing
		/// while it is false.
		/// </summary>
		public bool Succeeded = true;
		public string ErrorMessage = "";
		private uint width;
		private uint height;
		/// <summary>
		/// This is the number of bytes per bitmap row. One frame occupies stride times height
		/// bytes.
		/// </summary>
		private uint stride;
		private uint streamType;
		private uint codec;
		private int result;

		// Methods
		public AviWriter(string path, uint codecHandler, uint frameRate, int frameWidth, int frameHeight)
		{
			if (this.Succeeded)
			{
				this.streamType = FourCc.FromString(MessageText.adm(""));
				this.codec = codecHandler;
				this.rate = frameRate;
				this.width = (uint)frameWidth;
				this.height = (uint)frameHeight;
				// The blank bitmap is locked only to learn the row padding. For example, a width
				// of 101 at 3 bytes per pixel is 303 bytes, rounded up to a stride of 304.
				Bitmap bitmap = new Bitmap(frameWidth, frameHeight, PixelFormat.Format24bppRgb);
				BitmapData data = bitmap.LockBits(new Rectangle(0, 0, frameWidth, frameHeight), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
				this.stride = (uint)data.Stride;
				bitmap.UnlockBits(data);
				bitmap.Dispose();
				AviInterop.AVIFileInit();
				this.result = AviInterop.AVIFileOpenW(ref this.aviFile, path, 0x1001, 0);
				if (this.result != 0)
				{
					Console.WriteLine(MessageText.adm("ӺЈ↺ℼ⅞⍰⑂㨴㌶㔸䄺昼昺昸嘶吴倲"));
					this.Succeeded = false;
				}
			}
		}

		/// <summary>
		/// Each handle is released only if it was set. AVIFileExit always runs to balance the
		/// AVIFileInit in the constructor.
		/// </summary>
		public void Close()
		{
			if (this.stream != IntPtr.Zero)
			{
				AviInterop.AVIStreamRelease(this.stream);
			}
			if (this.compressedStream != IntPtr.Zero)
			{
				AviInterop.AVIStreamRelease(this.compressedStream);
			}
			if (this.aviFile != IntPtr.Zero)
			{
				AviInterop.AVIFileRelease(this.aviFile);
			}
			AviInterop.AVIFileExit();
		}

		public void WriteFrame(Bitmap frame, bool quiet)
		{
			if (this.Succeeded)
			{
				// The streams are made on the first frame. If either step fails, that frame is
				// dropped and frameCount stays 0.
				if (this.frameCount == 0)
				{
					this.CreateStream();
					this.CreateCompressedStream();
					if (!this.Succeeded)
					{
						return;
					}
				}
				// AVI frames with a positive height store their rows bottom-up, so the frame is
				// flipped vertically before its bits are read. This flip changes the caller's
				// bitmap in place.
				frame.RotateFlip(RotateFlipType.Rotate180FlipX);
				// The frame must match the width and height given to the constructor, since the
				// byte count passed below is stride times height.
				BitmapData data = frame.LockBits(new Rectangle(0, 0, (int)this.width, (int)this.height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
				try
				{
					// frameCount is the sample position, so frames are stored one after another
					// starting at 0.
					this.result = AviInterop.AVIStreamWrite(this.compressedStream, this.frameCount, 1, data.Scan0, (int)(this.stride * this.height), 0, 0, 0);
				}
				catch (Exception)
				{
					this.ErrorMessage = MessageText.adm("ྺ༄ było ćေ߈");
					this.Succeeded = false;
				}
				if (this.result != 0)
				{
					this.ErrorMessage = MessageText.adm("͜τᙞᙠỢᱤ ᩦ♨");
					this.Succeeded = false;
				}
				// The bits are unlocked and the count advanced even after a failed write.
				frame.UnlockBits(data);
				this.frameCount++;
			}
			else if (!quiet)
			{
				Console.WriteLine(MessageText.adm("卾䈀꼂ꬄ陆꤈ꄊᨌጎᆐ큒礔玖猘焚箼淺叀䑂꼄ꬆ䘈ꤊ怌਎ᄐ᎒⨔⼖⌘㰚㴜㬞㸠≢㠤㸦㬨㬪━䌬〮压渰"));
			}
		}

		private void CreateStream()
		{
			if (this.Succeeded)
			{
				// dwRate divided by a dwScale of 1 gives frames per second, so a rate of 25 means
				// 25 frames a second. The suggested buffer size is one frame.
				StreamInfo info = new StreamInfo();
				info.fccType = this.streamType;
				info.fccHandler = this.codec;
				info.dwScale = 1;
				info.dwRate = this.rate;
				info.dwSuggestedBufferSize = this.height * this.stride;
				info.dwQuality = uint.MaxValue;
				info.rcFrameRight = this.width;
				info.rcFrameBottom = this.height;
				try
				{
					this.result = AviInterop.AVIFileCreateStream(this.aviFile, out this.stream, ref info);
					if (this.result != 0)
					{
						this.Succeeded = false;
					}
				}
				catch (Exception exception)
				{
					Console.WriteLine(MessageText.adm("簬Ř停瀙Ʈɰ̲Ь參ᢤḲ၌") + exception.ToString());
					this.Succeeded = false;
				}
			}
		}

		private void CreateCompressedStream()
		{
			if (this.Succeeded)
			{
				try
				{
					CompressOptions options = new CompressOptions();
					options.fccType = this.streamType;
					options.fccHandler = this.codec;
					options.lpFormat = IntPtr.Zero;
					options.lpParms = IntPtr.Zero;
					// The format must be set on the compressed stream before WriteFrame writes to
					// it.
					this.result = AviInterop.AVIMakeCompressedStream(out this.compressedStream, this.stream, ref options, 0);
					if (this.result != 0)
					{
						this.Succeeded = false;
						return;
					}
					StreamFormat format = new StreamFormat();
					// The 40-byte header size matches the byte count passed to AVIStreamSetFormat,
					// and 24 bits per pixel matches the locked frame format. A positive biHeight
					// pairs with the flip in WriteFrame.
					format.biSize = 40;
					format.biWidth = (int)this.width;
					format.biHeight = (int)this.height;
					format.biPlanes = 1;
					format.biBitCount = 0x18;
					format.biSizeImage = this.stride * this.height;
					this.result = AviInterop.AVIStreamSetFormat(this.compressedStream, 0, ref format, 40);
					if (this.result != 0)
					{
						this.Succeeded = false;
					}
				}
				catch (Exception exception)
				{
					this.ErrorMessage = exception.Message;
					this.Succeeded = false;
				}
			}
		}
	}
}
