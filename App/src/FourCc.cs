namespace App
{
	internal static class FourCc
	{
		// Packs up to four characters little-endian into a FourCC; an empty string gives 0.
		public static uint FromString(string code)
		{
			uint value = 0;
			for (int i = 0; i < code.Length && i < 4; i++)
			{
				value |= (uint)(byte)code[i] << (8 * i);
			}
			return value;
		}
	}
}
