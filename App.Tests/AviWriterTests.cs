/*
 * Writes three identical 8×6 frames, with the top half blue and the bottom half red, through
 * AviWriter. It then reads the file back as RIFF chunks to check the form type, the frame count
 * and size in the main header, the number of video chunks, and where the pixels land. A second
 * test expects Succeeded to be false when the target folder does not exist.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using App.Media;
using Xunit;

namespace App.Tests
{
	public class AviWriterTests
	{
		[Fact]
		public void WritesTheFramesAsAnAviFile()
		{
			string path = TestHelpers.TempPath("three.avi");
			Bitmap picture = TestHelpers.Solid(Color.Red, 8, 6);
			using (Graphics graphics = Graphics.FromImage(picture))
			{
				graphics.FillRectangle(Brushes.Blue, 0, 0, 8, 3);
			}
			AviWriter writer = new AviWriter(path, FourCc.FromString("DIB "), 25, 8, 6);
			for (int i = 0; i < 3; i++)
			{
				writer.WriteFrame((Bitmap)picture.Clone(), false);
			}
			writer.Close();

			Assert.True(writer.Succeeded);
			Assert.Equal("AVI ", Encoding.ASCII.GetString(File.ReadAllBytes(path), 8, 4));
			var chunks = TestHelpers.ReadChunks(path);
			byte[] header = chunks.First(chunk => chunk.Key == "avih").Value;
			// In the main AVI header, offset 16 holds the total frame count, and offsets 32 and 36
			// hold the width and height.
			Assert.Equal(3, BitConverter.ToInt32(header, 16));
			Assert.Equal(8, BitConverter.ToInt32(header, 32));
			Assert.Equal(6, BitConverter.ToInt32(header, 36));
			byte[][] frames = TestHelpers.VideoFrames(chunks);
			Assert.Equal(3, frames.Length);
			// 24-bit rows of 8 pixels (stride 24), stored top-down when the format's height is negative.
			bool topDown = BitConverter.ToInt32(chunks.First(chunk => chunk.Key == "strf").Value, 8) < 0;
			int top = topDown ? 0 : 5 * 24, bottom = topDown ? 5 * 24 : 0;
			// Pixel bytes run blue, green, red, so 255,0,0 is blue at the top row and 0,0,255 is
			// red at pixel 7 (offset 21) of the bottom row.
			Assert.Equal(new byte[] { 255, 0, 0 }, frames[2].Skip(top).Take(3));
			Assert.Equal(new byte[] { 0, 0, 255 }, frames[2].Skip(bottom + 21).Take(3));
		}

		[Fact]
		public void APathThatCannotBeCreatedFails()
		{
			// TempPath creates a new folder, but "missing" inside it is never created, so the
			// output's parent folder does not exist.
			AviWriter writer = new AviWriter(Path.Combine(TestHelpers.TempPath("missing"), "out.avi"), FourCc.FromString("DIB "), 25, 8, 6);

			Assert.False(writer.Succeeded);
		}
	}
}
