/*
 * Drives Program.Main with argument arrays, captures what it prints, and checks the WAV or AVI
 * files before and after each command. The video tests script the modal range dialog with
 * WhenDialogOpens before Main runs. The WAV tests pin down the arithmetic of volume, mixing,
 * clipping, trimming and joining. They also cover the refusals, which print False with exit code
 * 0, unlike the usage text, which comes with exit code 1.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Xunit;

namespace App.Tests
{
	public class ProgramTests
	{
		/// <summary>
		/// The console is restored in finally, so a failed exit-code assertion still leaves later
		/// tests printing to the real console.
		/// </summary>
		private static string Run(int expectedExitCode, params string[] args)
		{
			TextWriter console = Console.Out;
			StringWriter output = new StringWriter();
			Console.SetOut(output);
			try
			{
				Assert.Equal(expectedExitCode, Program.Main(args));
			}
			finally
			{
				Console.SetOut(console);
			}
			return output.ToString().Trim();
		}

		/// <summary>
		/// Each call gets its own temp folder, so several sound.wav files in one test never
		/// overwrite each other.
		/// </summary>
		private static string Wav(short channels, int sampleRate, params short[] samples)
		{
			string path = TestHelpers.TempPath("sound.wav");
			TestHelpers.WriteWav(path, channels, sampleRate, samples);
			return path;
		}

		private static string[] VideoArguments(string output)
		{
			string first = TestHelpers.TempPath("first.png");
			string second = TestHelpers.TempPath("second.png");
			TestHelpers.Solid(Color.Red, 8, 6).Save(first, ImageFormat.Png);
			TestHelpers.Solid(Color.Blue, 8, 6).Save(second, ImageFormat.Png);
			// The arguments are in the order Main expects: command, effect name, frame count,
			// first image, second image, output path.
			return new string[] { "video", "MoveLeftToRight", "4", first, second, output };
		}

		[Fact]
		public void VideoWritesTheFramesChosenInTheDialog()
		{
			string output = TestHelpers.TempPath("out.avi");
			// Picks frames 2 to 4 inclusive, which is why three frames are expected.
			TestHelpers.WhenDialogOpens(2, 4, true);

			Assert.Equal("", Run(0, VideoArguments(output)));

			byte[][] frames = TestHelpers.VideoFrames(TestHelpers.ReadChunks(output));
			Assert.Equal(3, frames.Length);
			// Frame 2 of 4: the second picture has come halfway in from the left.
			Assert.Equal(new byte[] { 255, 0, 0 }, frames[0].Take(3));
			// Bytes are blue, green, red, so pixel 0 shows the blue second picture and pixel 7
			// (offset 21) the red first one. By frame 4, pixel 7 is blue too.
			Assert.Equal(new byte[] { 0, 0, 255 }, frames[0].Skip(21).Take(3));
			Assert.Equal(new byte[] { 255, 0, 0 }, frames[2].Skip(21).Take(3));
		}

		[Fact]
		public void VideoWritesNothingOnCancel()
		{
			string output = TestHelpers.TempPath("out.avi");
			// The typed values are thrown away because Cancel is pressed.
			TestHelpers.WhenDialogOpens(0, 4, false);

			Run(0, VideoArguments(output));

			Assert.False(File.Exists(output));
		}

		/// <summary>
		/// Only mono at 8000 Hz reports True among these cases; every file here is 16-bit PCM,
		/// since WriteWav writes nothing else.
		/// </summary>
		[Theory]
		[InlineData(1, 8000, "True")]
		[InlineData(2, 8000, "False")]
		[InlineData(1, 44100, "False")]
		public void CheckTellsTheStandardFormat(short channels, int sampleRate, string expected)
		{
			Assert.Equal(expected, Run(0, "check", Wav(channels, sampleRate, 1, 2)));
		}

		/// <summary>
		/// 1001 raised by 50 percent gives 1501 and lowered gives 501, so the half left by 500.5 is
		/// dropped. The negative sample mirrors this.
		/// </summary>
		[Theory]
		[InlineData("up", 1501)]
		[InlineData("down", 501)]
		public void VolumeChangesTheSamplesByThePercent(string direction, int expected)
		{
			string path = Wav(1, 8000, 1001, -1001);

			Assert.Equal("True", Run(0, "volume", path, direction, "50"));

			Assert.Equal(new short[] { (short)expected, (short)-expected }, TestHelpers.ReadSamples(path));
		}

		[Fact]
		public void VolumeOver100PercentIsRefused()
		{
			string path = Wav(1, 8000, 1001);

			Assert.Equal("False", Run(0, "volume", path, "up", "101"));
			Assert.Equal(new short[] { 1001 }, TestHelpers.ReadSamples(path));
		}

		[Fact]
		public void MixAddsTheSecondFileIntoTheFirst()
		{
			string first = Wav(1, 8000, 1001, 2001, 3001);

			// The second file's single sample, 101, is added to all three samples of the longer
			// first file: 1001 becomes 1101.
			Assert.Equal("True", Run(0, "mix", first, Wav(1, 8000, 101)));

			Assert.Equal(new short[] { 1101, 2101, 3101 }, TestHelpers.ReadSamples(first));
		}

		[Fact]
		public void MixIsRefusedAcrossFormatsOrFromAnEmptyFile()
		{
			string first = Wav(1, 8000, 1001, 2001);

			// A different sample rate, or a second file with no samples, prints False and leaves
			// the first file untouched.
			Assert.Equal("False", Run(0, "mix", first, Wav(1, 44100, 101)));
			Assert.Equal("False", Run(0, "mix", first, Wav(1, 8000)));
			Assert.Equal(new short[] { 1001, 2001 }, TestHelpers.ReadSamples(first));
		}

		[Fact]
		public void VolumeAndMixClipLoudSamplesToTheRange()
		{
			// 30001 raised by half is 45001, and 30001 plus 10001 is 40002; both are held to
			// 32767.
			string loud = Wav(1, 8000, 30001);
			string mixed = Wav(1, 8000, 30001);

			Assert.Equal("True", Run(0, "volume", loud, "up", "50"));
			Assert.Equal("True", Run(0, "mix", mixed, Wav(1, 8000, 10001)));

			Assert.Equal(new short[] { short.MaxValue }, TestHelpers.ReadSamples(loud));
			Assert.Equal(new short[] { short.MaxValue }, TestHelpers.ReadSamples(mixed));
		}

		[Fact]
		public void TrimCutsTheQuietSamplesOffBothEnds()
		{
			// Samples of magnitude 9999 or less count as quiet at the ends, but the zero between
			// the loud samples stays.
			string path = Wav(1, 8000, 0, 5, -9999, 20001, 0, -20001, 0, 9999);

			Assert.Equal("True", Run(0, "trim", path));

			Assert.Equal(new short[] { 20001, 0, -20001 }, TestHelpers.ReadSamples(path));
			// The RIFF size field at offset 4 must match the new length, so the header is
			// rewritten after the cut.
			Assert.Equal(new FileInfo(path).Length - 8, BitConverter.ToInt32(File.ReadAllBytes(path), 4));
		}

		[Fact]
		public void JoinWritesTheFirstThenTheSecond()
		{
			string output = TestHelpers.TempPath("joined.wav");

			Assert.Equal("True", Run(0, "join", Wav(1, 8000, 1, 2), Wav(1, 8000, 3, 4, 5), output));

			Assert.Equal(new short[] { 1, 2, 3, 4, 5 }, TestHelpers.ReadSamples(output));
			Assert.Equal(new FileInfo(output).Length - 8, BitConverter.ToInt32(File.ReadAllBytes(output), 4));
		}

		[Fact]
		public void JoinIsRefusedIntoAnInputOrAcrossFormats()
		{
			string first = Wav(1, 8000, 1, 2);

			// Writing into the first input is refused, as is joining files of different rates.
			Assert.Equal("False", Run(0, "join", first, Wav(1, 8000, 3), first));
			Assert.Equal("False", Run(0, "join", first, Wav(1, 44100, 3), TestHelpers.TempPath("joined.wav")));
			Assert.Equal(new short[] { 1, 2 }, TestHelpers.ReadSamples(first));
		}

		/// <summary>
		/// An empty path prints False with exit code 0, not the usage text.
		/// </summary>
		[Theory]
		[InlineData("check", "")]
		[InlineData("volume", "", "up", "10")]
		[InlineData("mix", "", "")]
		[InlineData("trim", "")]
		[InlineData("join", "", "", "out.wav")]
		public void AnEmptyPathIsRefused(params string[] args)
		{
			Assert.Equal("False", Run(0, args));
		}

		/// <summary>
		/// An unknown command, too few arguments, or a direction other than up or down gives the
		/// usage text and exit code 1.
		/// </summary>
		[Theory]
		[InlineData("play", "a.wav")]
		[InlineData("trim")]
		[InlineData("volume", "a.wav", "louder", "10")]
		public void AnUnknownCommandOrMissingArgumentsPrintsTheUsage(params string[] args)
		{
			Assert.StartsWith("usage:", Run(1, args));
		}
	}
}
