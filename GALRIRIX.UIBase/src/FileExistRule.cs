/*
 * Checks that a path names an existing file. A FileInfo is tested through its Exists property, and
 * any other value through its ToString text. A null value fails with the standard message, and an
 * exception during the check fails with that exception's own message.
 */
using System; 
using System.Windows; 
using System.Windows.Controls; 
using System.Globalization;
using System.IO;

namespace GALRIRIX.UIBase
{
    public class FileExistRule : BaseValidationRule
    {
        public FileExistRule()
        {
            ErrorMessage = "Файл не найден.";
        }

        public override ValidationResult Validate(object path, CultureInfo cultureInfo)
        {
            if (path == null) return new ValidationResult(false, ErrorMessage);

            Boolean fileExists = false;
            try
            {
                if (path is FileInfo)
                {
                    fileExists = ((FileInfo)path).Exists;
                }
                else
                {
                    fileExists = File.Exists(path.ToString());
                }
            }
            catch (Exception e)
            {
                return new ValidationResult(false, e.Message);
            }
            return new ValidationResult(fileExists, fileExists ? null : ErrorMessage);
        }
    }
}
