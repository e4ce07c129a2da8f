/*
 * Edits 16-bit WAV sample data, assuming the canonical 44-byte header with its fields at fixed
 * offsets. Each operation reads the header into a scratch WavFile and loads the bytes after offset
 * 44 with ReadData. It then changes them two bytes at a time and rewrites the file with
 * WriteHeader, which truncates it, followed by AppendData. Every sample is decoded by ReadSample
 * and re-encoded by EncodeSample, and ClipSample keeps sums inside the short range. Bad arguments
 * and header read failures return false, while errors from opening a file, ReadData and AppendData
 * reach the caller.
 */
using System;
using System.IO;

namespace App.Media
{
	public class WavFile
	{
		// Constants
		private const short PcmFormat = 1;
		/// <summary>
		/// IsStandardFormat accepts only 16-bit mono audio at 8000 Hz.
		/// </summary>
		private const int StandardSampleRate = 0x1f40;
		private const int StandardBitsPerSample = 0x10;
		/// <summary>
		/// TrimSilence treats samples strictly between -10000 and 10000 as silence.
		/// </summary>
		private const short SilenceLow = -10000;
		private const short SilenceHigh = 0x2710;

		// Fields
		public int RiffSize;
		public short Channels;
		public int SampleRate;
		public int DataSize;
		public short BitsPerSample;
		public ushort Flags;

		// Methods
		private bool ReadHeader(string path)
		{
			if (path == null)
			{
				path = "";
			}
			if (path == "")
			{
				return false;
			}
			// The file is opened outside the try, so a missing file throws to the caller instead
			// of returning false.
			FileStream input = new FileStream(path, FileMode.Open, FileAccess.Read);
			BinaryReader reader = new BinaryReader(input);
			try
			{
				// RiffSize is derived from the file length minus the 8-byte RIFF tag and size
				// field, not read from the header.
				this.RiffSize = ((int)input.Length) - 8;
				// Offsets 22, 24 and 34 hold the channel count, sample rate and bit depth in the
				// canonical layout. No chunk tags are checked.
				input.Position = 0x16L;
				this.Channels = reader.ReadInt16();
				input.Position = 0x18L;
				this.SampleRate = reader.ReadInt32();
				input.Position = 34L;
				this.BitsPerSample = reader.ReadInt16();
				// DataSize counts every byte after offset 44, whichever chunk those bytes belong
				// to.
				this.DataSize = ((int)input.Length) - 0x2c;
				byte[] buffer = new byte[input.Length - 0x2cL];
				input.Position = 0x2cL;
				input.Read(buffer, 0, buffer.Length);
			}
			catch
			{
				return false;
			}
			finally
			{
				reader.Close();
				input.Close();
			}
			return true;
		}

		private bool WriteHeader(string path)
		{
			if (path == null)
			{
				path = "";
			}
			if (path == "")
			{
				return false;
			}
			// FileMode.Create empties the file, so callers rewriting an existing file read its
			// samples into memory before calling this.
			FileStream output = new FileStream(path, FileMode.Create, FileAccess.Write);
			BinaryWriter writer = new BinaryWriter(output);
			try
			{
				output.Position = 0L;
				char[] chArray = new char[4];
				chArray[0] = 'R';
				chArray[1] = 'I';
				chArray[2] = 'F';
				chArray[3] = 'F';
				// The default BinaryWriter encoding writes each of these ASCII tag characters as
				// one byte.
				writer.Write(chArray);
				writer.Write(this.RiffSize);
				char[] chArray2 = new char[8];
				chArray2[0] = 'W';
				chArray2[1] = 'A';
				chArray2[2] = 'V';
				chArray2[3] = 'E';
				chArray2[4] = 'f';
				chArray2[5] = 'm';
				chArray2[6] = 't';
				chArray2[7] = ' ';
				writer.Write(chArray2);
				// Writes a fmt chunk length of 16, then format tag 1.
				writer.Write(0x10);
				writer.Write(PcmFormat);
				writer.Write(this.Channels);
				writer.Write(this.SampleRate);
				// Byte rate is the sample rate times bytes per frame. For 8000 Hz, 16-bit mono
				// this is 8000 × 2 = 16000.
				writer.Write(this.SampleRate * ((this.BitsPerSample * this.Channels) / 8));
				writer.Write((short)((this.BitsPerSample * this.Channels) / 8));
				writer.Write(this.BitsPerSample);
				char[] chArray3 = new char[4];
				chArray3[0] = 'd';
				chArray3[1] = 'a';
				chArray3[2] = 't';
				chArray3[3] = 'a';
				writer.Write(chArray3);
				// The header ends at byte 44, which is the offset ReadHeader and ReadData assume.
				writer.Write(this.DataSize);
			}
			catch
			{
				return false;
			}
			finally
			{
				writer.Close();
				output.Close();
			}
			return true;
		}

		public bool IsStandardFormat(string path)
		{
			if (path == null)
			{
				path = "";
			}
			if (path == "")
			{
				return false;
			}
			// The result of ReadHeader is not checked. Any field it could not read stays 0 and
			// fails one of the tests below.
			WavFile header = new WavFile();
			header.ReadHeader(path);
			if (header.BitsPerSample != StandardBitsPerSample)
			{
				return false;
			}
			if (header.Channels != 1)
			{
				return false;
			}
			if (header.SampleRate != StandardSampleRate)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Only channels, bit depth and rate are compared, so data lengths may differ.
		/// </summary>
		private bool HasSameFormat(ref WavFile first, ref WavFile second)
		{
			if (first.Channels != second.Channels)
			{
				return false;
			}
			if (first.BitsPerSample != second.BitsPerSample)
			{
				return false;
			}
			if (first.SampleRate != second.SampleRate)
			{
				return false;
			}
			return true;
		}

		public bool ChangeVolume(string path, bool increase, short percent)
		{
			if (path == null)
			{
				path = "";
			}
			if (path == "")
			{
				return false;
			}
			// A negative percent is accepted and reverses the direction of the change.
			if (percent > 100)
			{
				return false;
			}
			WavFile source = new WavFile();
			WavFile header = new WavFile();
			header.DataSize = header.RiffSize = 0;
			if (!source.ReadHeader(path))
			{
				return false;
			}
			header.DataSize = source.DataSize;
			header.RiffSize = source.RiffSize;
			header.BitsPerSample = source.BitsPerSample;
			header.Channels = source.Channels;
			header.SampleRate = source.SampleRate;
			// The step of 2 reads 16-bit values whatever BitsPerSample or Channels say. An odd
			// trailing byte makes ReadSample throw out of this method.
			byte[] data = this.ReadData(path);
			for (int i = 0; i < data.Length; i += 2)
			{
				short sample = this.ReadSample(ref data, i);
				short change;
				try
				{
					// For example, a sample of 1000 at 50 percent gives a change of 500, so the
					// result is 1500 when increasing and 500 when decreasing.
					change = Convert.ToInt16((sample * percent) / 100);
					if (increase)
					{
						sample = this.ClipSample(sample + change);
					}
					else
					{
						sample = this.ClipSample(sample - change);
					}
				}
				catch
				{
					// If the change does not fit in a short, the original sample is used instead.
					sample = this.ReadSample(ref data, i);
				}
				byte[] bytes = this.EncodeSample(sample);
				data[i] = bytes[0];
				data[i + 1] = bytes[1];
			}
			// RiffSize keeps the copied value, which still fits because the data length is
			// unchanged.
			header.DataSize = data.Length;
			header.WriteHeader(path);
			this.AppendData(path, ref data);
			return true;
		}

		public bool MixFiles(string firstPath, string secondPath)
		{
			if (firstPath == null)
			{
				firstPath = "";
			}
			if (secondPath == null)
			{
				secondPath = "";
			}
			if (firstPath == "")
			{
				return false;
			}
			if (secondPath == "")
			{
				return false;
			}
			WavFile first = new WavFile();
			WavFile second = new WavFile();
			WavFile header = new WavFile();
			first.DataSize = second.RiffSize = 0;
			if (!first.ReadHeader(firstPath))
			{
				return false;
			}
			if (!second.ReadHeader(secondPath))
			{
				return false;
			}
			// Empty second data is refused because the second buffer is looped and would have no
			// sample to read at index 0.
			if (!this.HasSameFormat(ref first, ref second) || (second.DataSize == 0))
			{
				return false;
			}
			header.DataSize = first.DataSize;
			header.RiffSize = first.RiffSize;
			header.BitsPerSample = first.BitsPerSample;
			header.Channels = first.Channels;
			header.SampleRate = first.SampleRate;
			byte[] firstData = this.ReadData(firstPath);
			byte[] secondData = this.ReadData(secondPath);
			int index = 0;
			int secondIndex = 0;
			// The output keeps the first file's length, and the second file repeats beneath it.
			// For example, 6 bytes of first data mixed with 4 bytes of second data uses second
			// samples 0, 1, 0.
			while (index < firstData.Length)
			{
				if (secondIndex >= secondData.Length)
				{
					secondIndex = 0;
				}
				short firstSample = this.ReadSample(ref firstData, index);
				short secondSample = this.ReadSample(ref secondData, secondIndex);
				// For example, 30000 plus 10000 is clipped to 32767.
				short mixed = this.ClipSample(firstSample + secondSample);
				byte[] bytes = this.EncodeSample(mixed);
				firstData[index] = bytes[0];
				firstData[index + 1] = bytes[1];
				index += 2;
				secondIndex += 2;
			}
			header.DataSize = firstData.Length;
			header.WriteHeader(firstPath);
			this.AppendData(firstPath, ref firstData);
			return true;
		}

		public bool TrimSilence(string path)
		{
			if (path == null)
			{
				path = "";
			}
			if (path == "")
			{
				return false;
			}
			WavFile source = new WavFile();
			WavFile header = new WavFile();
			header.DataSize = header.RiffSize = 0;
			if (!source.ReadHeader(path))
			{
				return false;
			}
			header.DataSize = source.DataSize;
			header.RiffSize = source.RiffSize;
			header.BitsPerSample = source.BitsPerSample;
			header.Channels = source.Channels;
			header.SampleRate = source.SampleRate;
			byte[] buffer = this.ReadData(path);
			int start = 0;
			int end = buffer.Length - 1;
			try
			{
				// start stops at the first sample at or beyond ±10000. If none qualifies, start
				// ends at the last even offset.
				for (int i = 0; i < buffer.Length; i += 2)
				{
					short sample = this.ReadSample(ref buffer, i);
					start = i;
					if ((sample <= SilenceLow) || (sample >= SilenceHigh))
					{
						break;
					}
				}
			}
			catch (Exception exception)
			{
				Console.Write(exception.Message);
			}
			// Each step reads the sample ending at byte i, so end lands on that sample's high
			// byte. For example, 10 bytes whose last loud sample sits at offsets 6–7 give end 7.
			for (int i = buffer.Length - 1; i >= 0; i -= 2)
			{
				short sample = this.ReadSample(ref buffer, i - 1);
				end = i;
				if ((sample <= SilenceLow) || (sample >= SilenceHigh))
				{
					break;
				}
			}
			if (start == end)
			{
				return false;
			}
			// Empty data (start 0, end -1) is refused here. So are scans that cross, as happens
			// when data of more than one sample is entirely quiet.
			if ((end - start) < 1)
			{
				return false;
			}
			// The copy is inclusive, so start 4 and end 7 keep 4 bytes.
			byte[] trimmed = new byte[(end - start) + 1];
			int position = 0;
			for (int i = start; i <= end; i++)
			{
				trimmed[position] = buffer[i];
				position++;
			}
			header.DataSize = trimmed.Length;
			// RiffSize shrinks by exactly the number of bytes removed.
			header.RiffSize = source.RiffSize - source.DataSize + trimmed.Length;
			header.WriteHeader(path);
			this.AppendData(path, ref trimmed);
			return true;
		}

		public bool Concatenate(string firstPath, string secondPath, string outputPath)
		{
			// The inputs are refused only when both are null or both are empty. The output must
			// differ from each input, compared as exact strings, because the output header is
			// written before the input data is read.
			if ((firstPath == secondPath) && (firstPath == null))
			{
				return false;
			}
			if ((firstPath == secondPath) && (firstPath == ""))
			{
				return false;
			}
			if ((firstPath == outputPath) || (secondPath == outputPath))
			{
				return false;
			}
			WavFile first = new WavFile();
			WavFile second = new WavFile();
			WavFile header = new WavFile();
			header.DataSize = 0;
			header.RiffSize = 0;
			try
			{
				if (!first.ReadHeader(firstPath))
				{
					return false;
				}
				if (!second.ReadHeader(secondPath))
				{
					return false;
				}
				if (!this.HasSameFormat(ref first, ref second))
				{
					return false;
				}
				// For example, data of 1000 and 500 bytes gives a DataSize of 1500 and a RiffSize
				// equal to the first file's length minus 8, plus 500.
				header.DataSize = first.DataSize + second.DataSize;
				header.RiffSize = first.RiffSize + second.DataSize;
				header.BitsPerSample = first.BitsPerSample;
				header.Channels = first.Channels;
				header.SampleRate = first.SampleRate;
				header.WriteHeader(outputPath);
				byte[] buffer = this.ReadData(firstPath);
				byte[] secondBuffer = this.ReadData(secondPath);
				int length = buffer.Length;
				Array.Resize<byte>(ref buffer, buffer.Length + secondBuffer.Length);
				Array.Copy(secondBuffer, 0, buffer, length, secondBuffer.Length);
				this.AppendData(outputPath, ref buffer);
			}
			catch (Exception exception)
			{
				throw exception;
			}
			return true;
		}

		/// <summary>
		/// Reads a little-endian value and, unless it is zero, complements it and sets the low bit.
		/// For example, a stored 100 becomes ~100 = -101, which is already odd. The caller must
		/// keep offset + 1 inside the array.
		/// </summary>
		private short ReadSample(ref byte[] bytes, int offset)
		{
			short num = BitConverter.ToInt16(bytes, offset);
			if (num != 0)
			{
				num = Convert.ToInt16(~num | 1);
			}
			return num;
		}

		/// <summary>
		/// For example, 40000 becomes 32767 and -40000 becomes -32768.
		/// </summary>
		private short ClipSample(int sample)
		{
			return (short)Math.Max(short.MinValue, Math.Min(short.MaxValue, sample));
		}

		private byte[] EncodeSample(short sample)
		{
			// Applies the same complement-and-set-low-bit step without the zero exception. For
			// example, -101 becomes 101 and 0 becomes -1.
			sample = Convert.ToInt16(~sample | 1);
			return BitConverter.GetBytes(sample);
		}

		private byte[] ReadData(string path)
		{
			try
			{
				FileStream input = new FileStream(path, FileMode.Open, FileAccess.Read);
				// Returns every byte after the fixed 44-byte header. A file shorter than 44 bytes
				// gives a negative length, and that error propagates because only IOException is
				// caught.
				byte[] buffer = new byte[input.Length - 0x2cL];
				input.Position = 0x2cL;
				input.Read(buffer, 0, buffer.Length);
				input.Close();
				return buffer;
			}
			catch (IOException exception)
			{
				throw exception;
			}
		}

		private bool AppendData(string path, ref byte[] data)
		{
			try
			{
				// The bytes go after whatever the file already holds, so WriteHeader must run
				// first. The method either returns true or throws.
				FileStream output = new FileStream(path, FileMode.Append, FileAccess.Write);
				new BinaryWriter(output).Write(data);
				output.Close();
				return true;
			}
			catch (Exception exception)
			{
				throw exception;
			}
		}
	}
}
