/*
 * Helpers shared by the tests: fresh temp paths, solid bitmaps, scripted answers to the next modal
 * dialog, and a 16-bit PCM WAV writer and reader. It also holds a RIFF chunk reader that flattens
 * LIST chunks, so AVI tests can find avih, strf and frame chunks by id.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Xunit;

// WinForms under Mono and the redirected console are shared by every test: run them one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace App.Tests
{
	internal static class TestHelpers
	{
		internal static string TempPath(string name)
		{
			// A new GUID folder for each call means two calls with the same name never share a
			// file.
			string folder = Path.Combine(Path.GetTempPath(), "App.Tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			return Path.Combine(folder, name);
		}

		internal static Bitmap Solid(Color color, int width, int height)
		{
			Bitmap bitmap = new Bitmap(width, height);
			using (Graphics graphics = Graphics.FromImage(bitmap))
			{
				graphics.Clear(color);
			}
			return bitmap;
		}

		// Types the two values over those in the next dialog that opens, then presses OK (or Cancel).
		internal static void WhenDialogOpens(int first, int second, bool ok)
		{
			// The handler is declared before it is assigned so the delegate can refer to itself
			// and unsubscribe.
			EventHandler handler = null;
			handler = delegate
			{
				// Idle fires repeatedly; until a visible modal form exists, the handler returns
				// and stays subscribed.
				Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(form => form.Visible && form.Modal);
				if (dialog == null)
				{
					return;
				}
				// It unsubscribes as soon as the dialog is found, so only this one dialog is
				// filled.
				Application.Idle -= handler;
				// The NumericUpDown controls are ordered by tab index, and each one's inner text
				// box is typed into rather than its Value being set.
				TextBox[] boxes = dialog.Controls.OfType<NumericUpDown>().OrderBy(upDown => upDown.TabIndex)
					.Select(upDown => upDown.Controls.OfType<TextBox>().Single()).ToArray();
				boxes[0].Clear();
				boxes[0].Text = first.ToString();
				boxes[1].Clear();
				boxes[1].Text = second.ToString();
				((Button)(ok ? dialog.AcceptButton : dialog.CancelButton)).PerformClick();
			};
			Application.Idle += handler;
		}

		internal static void WriteWav(string path, short channels, int sampleRate, params short[] samples)
		{
			using (BinaryWriter writer = new BinaryWriter(File.Create(path)))
			{
				writer.Write(Encoding.ASCII.GetBytes("RIFF"));
				// The RIFF size is 36 plus the data bytes, which is the file length minus 8 for
				// this 44-byte header.
				writer.Write(36 + samples.Length * 2);
				writer.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
				writer.Write(16);
				writer.Write((short)1);
				writer.Write(channels);
				writer.Write(sampleRate);
				// Byte rate is the rate times channels times 2 bytes; block align (next line) is
				// channels times 2.
				writer.Write(sampleRate * channels * 2);
				writer.Write((short)(channels * 2));
				writer.Write((short)16);
				writer.Write(Encoding.ASCII.GetBytes("data"));
				writer.Write(samples.Length * 2);
				foreach (short sample in samples)
				{
					writer.Write(sample);
				}
			}
		}

		internal static short[] ReadSamples(string path)
		{
			byte[] bytes = File.ReadAllBytes(path);
			// Everything after the first 44 bytes is read as 16-bit samples, the layout WriteWav
			// produces. An odd trailing byte is dropped by the division.
			short[] samples = new short[(bytes.Length - 44) / 2];
			Buffer.BlockCopy(bytes, 44, samples, 0, samples.Length * 2);
			return samples;
		}

		// The chunks of a RIFF file in order (the form type left out), with the lists opened up.
		internal static List<KeyValuePair<string, byte[]>> ReadChunks(string path)
		{
			byte[] file = File.ReadAllBytes(path);
			List<KeyValuePair<string, byte[]>> chunks = new List<KeyValuePair<string, byte[]>>();
			// Starts at 12 to step over "RIFF", its size and the form type.
			ReadChunks(file, 12, file.Length, chunks);
			return chunks;
		}

		private static void ReadChunks(byte[] file, int start, int end, List<KeyValuePair<string, byte[]>> chunks)
		{
			// Stops once fewer than 8 bytes remain for a chunk header.
			for (int at = start; at + 8 <= end;)
			{
				string id = Encoding.ASCII.GetString(file, at, 4);
				int size = BitConverter.ToInt32(file, at + 4);
				if (id == "LIST")
				{
					// A LIST's children start after its 8-byte header and 4-byte list type, and
					// end at its declared size.
					ReadChunks(file, at + 12, at + 8 + size, chunks);
				}
				else
				{
					byte[] data = new byte[size];
					Array.Copy(file, at + 8, data, 0, size);
					chunks.Add(new KeyValuePair<string, byte[]>(id, data));
				}
				// Chunks are padded to an even size, so a 5-byte chunk advances 8 + 5 + 1 = 14
				// bytes.
				at += 8 + size + (size & 1);
			}
		}

		internal static byte[][] VideoFrames(List<KeyValuePair<string, byte[]>> chunks)
		{
			// Frame chunks of stream 00 have ids starting with "00d".
			return chunks.Where(chunk => chunk.Key.StartsWith("00d")).Select(chunk => chunk.Value).ToArray();
		}
	}
}
