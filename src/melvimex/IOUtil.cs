using System.IO;

namespace melvimex
{
	public static class IOUtil
	{
		/// <summary>
		/// The path itself when nothing is there, otherwise the first free name numbered before
		/// the extension: a.txt, a(1).txt, a(2).txt...
		/// </summary>
		public static string getUniqueFileName(string path)
		{
			string folder = Path.GetDirectoryName(path);
			string name = Path.GetFileNameWithoutExtension(path);
			string extension = Path.GetExtension(path);
			string candidate = path;
			for (int number = 1; File.Exists(candidate) || Directory.Exists(candidate); number++)
			{
				candidate = Path.Combine(folder, name + "(" + number + ")" + extension);
			}
			return candidate;
		}
	}
}
