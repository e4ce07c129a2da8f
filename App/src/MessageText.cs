// Stand-in for the project's hidden-string table. The strings stay hidden: each call hands back the
// stored text unchanged (a number as its digits). Nothing here decodes them.
namespace App
{
	internal static class MessageText
	{
		public static string adm(string text)
		{
			return text;
		}

		public static string adm(uint id)
		{
			return id.ToString();
		}
	}
}
