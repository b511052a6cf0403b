/*
 * Post-processes a generated PDF. One method stamps an image behind every page and puts the result
 * under the original name. Another writes an encrypted copy into the Settings.Instance.USPATH
 * folder and removes the unencrypted file, and a third opens a file with the shell.
 */
using FaSettings;
using iTextSharp.text.pdf;
using System;
using System.Diagnostics;
using System.IO;

namespace GALRIRIX.ReportGeneration.Utils
{
	public class PdfUtils
	{
		/// <summary>
		/// ставит водяные знаки в формате pdf
		/// </summary>
		/// <param name="purePdfPath"></param>
		/// <param name="watermarkLocation"></param>
		public static string GetWattermarkedPdfPath(string purePdfPath, string watermarkLocation)
		{
			// Replace is case-sensitive and changes every ".pdf" in the path, so a.pdf becomes
			// a_wm.pdf.
			var outPath = purePdfPath.Replace(".pdf", "_wm.pdf");
			var reader = new PdfReader(purePdfPath);
			var stream = new FileStream(outPath, FileMode.Create);
            var stamper = new PdfStamper(reader, stream);

			var watermark = iTextSharp.text.Image.GetInstance(watermarkLocation);
            watermark.SetAbsolutePosition(0, 0);

			for (var i = 1; i <= reader.NumberOfPages; i++)
			{
				// Under content is drawn before the page's own content, so the image at (0, 0)
				// sits beneath the text; pages are numbered from 1.
				var content = stamper.GetUnderContent(i);

				content.AddImage(watermark);

				content.BeginText();
				content.EndText();
			}
            // The stamper is closed before the reader and before the file swap, because closing it
            // writes the output file.
            stamper.FormFlattening = true;
            stamper.Close();
			reader.Close();
			File.Delete(purePdfPath);
			File.Move(outPath, purePdfPath);
			return purePdfPath;
		}
		/// <summary>
		/// ставит пароль на файл pdf
		/// </summary>
		/// <param name="pdfWithWaterMarksPath"></param>
		public static string EncryptPdfAndGetPath(string pdfWithWaterMarksPath)
		{
			var filename = Path.GetFileName(pdfWithWaterMarksPath);

			var path = Path.Combine(Settings.Instance.USPATH, filename);

			using (var input = new FileStream(pdfWithWaterMarksPath, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				using (var output = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None))
				{
					// A null user password lets the file open without a prompt; only screen-reader
					// access is granted.
					PdfEncryptor.Encrypt(new PdfReader(input), output, true, null, "secret", PdfWriter.ALLOW_SCREENREADERS);
					output.Close();
				}
				input.Close();
			}

			// For example, report_t.pdf becomes report.pdf; an existing file with that name is
			// deleted first because File.Move fails when the target exists.
			var res = path.Replace("_t.pdf", ".pdf");// заменяем самое уродливое "_t" на то без чего мы жили всю жизнь
			if (!string.Equals(res, path, StringComparison.OrdinalIgnoreCase))
				File.Delete(res);
			File.Delete(pdfWithWaterMarksPath);
			File.Move(path, res);
			return res;
		}

		public static void OpenPdfFile(string protectedPdfPath)
		{
			Process.Start(protectedPdfPath);
		}
	}
}
