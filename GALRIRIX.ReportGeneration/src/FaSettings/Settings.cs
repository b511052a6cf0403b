using System;
using System.IO;

namespace FaSettings
{
	/// <summary>
	/// Настройки программы, read by the report code.
	/// </summary>
	public class Settings
	{
		public static Settings Instance { get; } = new Settings();

		/// <summary>
		/// The user's folder that receives the reports (the trial PDF): Public\Documents\Ixralio
		/// Финанализ, the folder of InteropPathHelper.GetGalririxFaUserStoragePath; it is created
		/// when missing.
		/// </summary>
		public string USPATH
		{
			get
			{
				string path = Path.Combine(Path.Combine(Environment.GetEnvironmentVariable("Public"), "Documents"), "Ixralio Финанализ");
				Directory.CreateDirectory(path);
				return path;
			}
		}
	}
}
