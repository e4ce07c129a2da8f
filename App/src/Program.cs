/*
 * Main picks the video command or one of the WAV operations from the first argument and the
 * argument count, and prints each WAV result as True or False. Anything it does not match prints
 * the usage text and returns 1. For video, all transition frames are built first and RangeDialog
 * chooses which to keep. Only then is AviWriter created, so cancelling leaves no file.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using App.Dialogs;
using App.Media;

namespace App
{
	internal static class Program
	{
		/// <summary>
		/// Frames per second handed to AviWriter.
		/// </summary>
		private const uint FrameRate = 25;

		[STAThread]
		internal static int Main(string[] args)
		{
			WavFile wav = new WavFile();
			string command = args.Length > 0 ? args[0] : "";
			// Counts are checked before indexing, so a wrong count reaches the usage branch. An
			// effect name, matched case-insensitively, that is not an EffectKind throws instead,
			// as does a number that does not parse.
			if (command == "video" && args.Length == 6)
			{
				MakeVideo((EffectKind)Enum.Parse(typeof(EffectKind), args[1], true), int.Parse(args[2]), new Bitmap(args[3]), new Bitmap(args[4]), args[5]);
			}
			else if (command == "check" && args.Length == 2)
			{
				Console.WriteLine(wav.IsStandardFormat(args[1]));
			}
			else if (command == "volume" && args.Length == 4 && (args[2] == "up" || args[2] == "down"))
			{
				Console.WriteLine(wav.ChangeVolume(args[1], args[2] == "up", short.Parse(args[3])));
			}
			else if (command == "mix" && args.Length == 3)
			{
				Console.WriteLine(wav.MixFiles(args[1], args[2]));
			}
			else if (command == "trim" && args.Length == 2)
			{
				Console.WriteLine(wav.TrimSilence(args[1]));
			}
			else if (command == "join" && args.Length == 4)
			{
				Console.WriteLine(wav.Concatenate(args[1], args[2], args[3]));
			}
			else
			{
				Console.WriteLine("usage: App video <effect> <frames> <first image> <second image> <output.avi> | check <file.wav> | volume <file.wav> up|down <percent> | mix <file.wav> <other.wav> | trim <file.wav> | join <first.wav> <second.wav> <output.wav>");
				return 1;
			}
			return 0;
		}

		private static void MakeVideo(EffectKind effect, int frameCount, Bitmap first, Bitmap second, string output)
		{
			TransitionControl control = new TransitionControl();
			control.AnimatedImage = second;
			control.FadeImage = first;
			// The tests show one more frame than frameCount is returned, so indices 0 to
			// frameCount, the dialog's bounds, are all valid.
			Image[] frames = control.CreateFrames(frameCount, effect, first, second);
			RangeDialog dialog = new RangeDialog(0, frameCount);
			if (dialog.ShowDialog() != DialogResult.OK)
			{
				return;
			}
			// The video size is taken from the first frame.
			AviWriter writer = new AviWriter(output, FourCc.FromString("DIB "), FrameRate, frames[0].Width, frames[0].Height);
			// The range is inclusive: choosing 2 and 4 writes three frames, and a first value
			// above the second writes none.
			for (int i = dialog.FirstValue; i <= dialog.SecondValue; i++)
			{
				writer.WriteFrame((Bitmap)frames[i], false);
			}
			writer.Close();
			// A failure is only printed; Main still returns 0.
			if (!writer.Succeeded)
			{
				Console.WriteLine(writer.ErrorMessage);
			}
		}
	}
}
