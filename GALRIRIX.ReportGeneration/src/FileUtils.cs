using System;
using System.IO;
using System.Linq;
using System.Text;

namespace GALRIRIX.ReportGeneration
{
	public static class FileUtils
	{
		/// <summary>
		/// Удаляет/Заменяет все запрещенные в именах файлов имена
		/// в наборе строк
		/// </summary>
		/// <param name="fileName">Набор строк</param>
		/// <param name="toReplace">Строка на которую будут заменены запрещенные символы</param>
		public static string FixedFileName( string fileName , string toReplace = "_" )
		{
			char[] invalidFileNameChars = Path.GetInvalidFileNameChars();
			StringBuilder builder = new StringBuilder( );
			foreach (var item in fileName)
			{
				if (invalidFileNameChars.Contains(item))
				{
					builder.Append(toReplace);
				}
				else
				{
					builder.Append(item);
				}
			}

			return builder.ToString();
		}
	}
}
