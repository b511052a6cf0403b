/*
 * Builds report documents from stored document templates. The singleton Documents clears the
 * temporary template folder and registers element types when it is created. Produce then loads a
 * template by id, checks that its form file exists and wraps the template in a CUserDocument.
 * CUserDocument resolves the form and blank paths under the template directory. It fills its
 * element id list either from the document factory or from a JSON cache kept on the template,
 * which is refreshed when the form file's MD5 checksum changes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using GALRIRIX.BLL;
using GALRIRIX.ReportLib;
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using Newtonsoft.Json;

namespace GALRIRIX.ZALTARIX.Reports
{
    public class CUserDocument : GALRIRIX.ReportLib.Document 
    {
        protected CDocTemplate _tpl;

        #region ctor
        /// <summary>
        /// The form path must be set before scanning or loading, because both read _form. For blank
        /// templates the element list comes from the template's own form, and only afterwards does
        /// that form become the blank while a shared empty document takes its place.
        /// </summary>
        public CUserDocument(CDocTemplate tpl, object ctx)
        {
            _tpl = tpl;
            _engine = tpl.Engine;
            _context = ctx;

            _name = tpl.Name;
            _desc = tpl.Notes;

            _blank = GetBlankFileName(tpl);
            _form = Path.Combine(Config.TheInstance.TplDir, tpl.Form);

            if (tpl.IsCustom || tpl.IsBlank)
            {
                ScanElements();
            }
            else
            {
                LoadElements();
            }
            if (tpl.IsBlank)
            {
                _blank = _form;
                _form = Path.Combine(Config.TheInstance.TplDir, "blanks/empty.doc");
            }
                

            _elems = new ArrayList();
            InitElements();
        }

        private static log4net.ILog _log = log4net.LogManager.GetLogger(typeof(CUserDocument));

        #endregion

        #region Проверка наличия документов
        /// <summary>
        /// The out name is made absolute even when the file is missing, so callers can put the full
        /// path in their message.
        /// </summary>
        public static bool IsExistFileTpl(CDocTemplate tpl, out string fileName)
        {
            fileName = Path.Combine(Config.TheInstance.TplDir, tpl.Form);
            fileName = Path.GetFullPath(fileName);
            return File.Exists(fileName);
        }

        public static string GetBlankFileName(CDocTemplate tpl)
        {
            return Path.Combine(Config.TheInstance.TplDir, tpl.Blank);
        }

        public static bool IsExistTplBlankFile(CDocTemplate tpl, out string fileName)
        {
            fileName = GetBlankFileName(tpl);
            return File.Exists(fileName);
        }
        #endregion

        #region
        /// <summary>
        /// Names are kept in lower case, the same form ScanElements stores and caches.
        /// </summary>
        protected void LoadElements()
        {
            foreach (string name in DocumentFactory.GetDocumentElementKeys(_tpl.SysId, _form))
            {
                _elemIds.Add(name.ToLower());
            }
        }

        private string GetMD5SUMFile(string file)
        {
            using (var fs = new FileStream(_form, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                var FileOrText = new byte[fs.Length];
                int Length = (int)fs.Length;
                int TmpLen = 0;
                // Read may return fewer bytes than asked, so the loop keeps filling the buffer at
                // offset TmpLen until all bytes are read or the stream reports zero.
                while (Length > 0)
                {
                    int Actual = fs.Read(FileOrText, TmpLen, Length);
                    if (Actual == 0)
                    {
                        break;
                    }
                    TmpLen += Actual;
                    Length -= Actual;
                }
                return MD5SUM(FileOrText);
            }
        }
        protected void ScanElements()
        {
            _log.DebugFormat("Checking md5sum on template file...");
            string md5sum = GetMD5SUMFile(_form);


            _log.DebugFormat(" - md5 file: {0}", md5sum);
            _log.DebugFormat(" - md5 db:   {0}", _tpl.Md5sum);

            // A rescan happens when no checksum is stored, when the stored one differs from the
            // file's, or when no cached element list exists. Otherwise the cached JSON list
            // replaces _elemIds without opening the document.
            if (String.IsNullOrEmpty(_tpl.Md5sum) || !_tpl.Md5sum.Equals(md5sum) || _tpl.Elems == null)
            {
                _log.DebugFormat("Checksum mismatch, scanning elements...");
                ArrayList elements = null;
                List<CustomParam> delements = null;

                GALRIRIX.ReportLib.DocumentFactory.GetDocumentElementKeys(this, null, out elements, out delements);

                foreach (string name in elements)
                {
                    _log.DebugFormat("Adding elem {0}", name);
                    _elemIds.Add(name.ToLower());
                }

                // The new checksum and the serialized element ids are saved together, so the next
                // construction with an unchanged file takes the cached branch.
                _tpl.Md5sum = md5sum;
                _tpl.Elems = Newtonsoft.Json.JsonConvert.SerializeObject(_elemIds);

                Home.Instance.DocumentFacade.Save(_tpl);
                
            }
            else
            {
                if (_tpl.Elems != null) _elemIds = JsonConvert.DeserializeObject<ArrayList>(_tpl.Elems);
            }
        }

        /// <summary>
        /// Вычисляет MD5 сумму файла
        /// </summary>
        /// <param name="FileOrText">Передаваемый файл как byte[] </param>
        /// <returns></returns>
        public static string MD5SUM(byte[] FileOrText)
        {
            // The hash bytes become dash-separated upper-case hex, which is then stripped and
            // lowered. For example, bytes AB 01 give "AB-01" and then "ab01", so an MD5 always
            // yields 32 characters.
            return BitConverter.ToString(new MD5CryptoServiceProvider().ComputeHash(FileOrText)).Replace("-", "").ToLower();
        } 
        #endregion
        
    }

    public sealed class Documents
    {
        /// <summary>
        /// Static initializers run in textual order, so the logger exists before the Instance
        /// initializer runs the constructor, which may log while deleting temporary files.
        /// </summary>
        private static log4net.ILog _log = log4net.LogManager.GetLogger(typeof(Documents));

        public static Documents Instance = new Documents();
        public static Guid FinAnalizId = new Guid("{23E81A4D-9A65-48ae-A744-EE6912F3019C}"); //Финансовый анализ
        public static Guid GridReportId = new Guid("{D2818FAC-C489-464E-BA0F-FF4D5DE573BE}"); //Отчёт по гриду

        public static string TempDocTpl
        {
            get { return Path.Combine(Config.TheInstance.TmpDir, "temp_doc_tpl"); }
        }

        private
        Documents()
        {
            Delete_TempDocTpl();
            ElementFactory.TheInstance.Register(EDocumentInfo.REG_NAME, typeof(EDocumentInfo));
            ElementFactory.TheInstance.Register(EDeptor.REG_NAME, typeof(EDeptor));
            //Для генерации грида

            ElementFactory.TheInstance.Register("grid", typeof(GALRIRIX.UIKernel.EGrid));
        }

        public void
        Generate(IDocument document, string filename)
        {
            GenerationController controller = new GenerationController(document, false, filename, true);
            controller.Generate();
        }

        public void
        Generate(IDocument document, string filename, Encoding encoding)
        {
            // Document.Encoding is static, so the previous value is saved and restored in finally,
            // even if generation throws.
            Encoding encode = Document.Encoding;
            try
            {
                Document.Encoding = encoding;
                Generate(document, filename);
            }
            finally { Document.Encoding = encode; }
        }

        public IDocument
        Produce(Guid id, object context)
        {
            CDocTemplate template = Home.Instance.DocumentFacade.GetById<CDocTemplate>(id);

            string formName = "";
            // A missing form file yields a warning and a null result instead of an exception.
            if (!CUserDocument.IsExistFileTpl(template, out formName))
            {
                Warning(string.Format("Не найден файл шаблона документа '{0}'.", formName));
                return null;
            }


            CUserDocument result = new CUserDocument(template, context);
            return result;
        }


        /// <summary>
        /// A method of its own, so that Produce runs where the WPF assemblies are absent (the tests
        /// under Mono) as long as the template file is there.
        /// </summary>
        private static void Warning(string message)
        {
            GALRIRIX.UIBase.Alert.Warning((System.Windows.Window)null, message);
        }

        #region Технические операции с временными файлами
        private static void Delete_TempDocTpl()
        {
            try
            {
                if (Directory.Exists(TempDocTpl))
                {
                    foreach (string file in Directory.GetFiles(TempDocTpl))
                    {
                        // Files are reset to Normal first so that read-only files do not stop the
                        // recursive delete. Only files directly in the folder are reset.
                        File.SetAttributes(file, FileAttributes.Normal);
                    }
                    Directory.Delete(TempDocTpl, true);
                }
            }
            catch (Exception e)
            {
                // Failures are logged and swallowed, so a locked temporary folder does not stop
                // the singleton from being created.
                _log.Error(e);
            }
        }
        #endregion
    }
}
