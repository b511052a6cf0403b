/*
 * Turns a template call into an RTF picture group that embeds an image file's bytes as hex. The
 * call takes a file path and, optionally, a width and height in pixels. Invoke checks the
 * arguments, resolves the path, converts the sizes to twips through RtfHelper, picks the blip type
 * from the extension and returns the markup as DirectText. Rejected input is logged and yields an
 * empty Terminal instead.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace GALRIRIX.ReportGeneration.Functions
{
  using log4net;
  using GALRIRIX.ReportGeneration.Functions.Rtf;
  using GALRIRIX.Tpl;
  using GALRIRIX.Tpl.Parameter;
  using GALRIRIX.Tpl.stdFunctions;

  internal class Image : ACallByValueFunction
  {
    private readonly ILog _log = LogManager.GetLogger(typeof(Image));
    private readonly bool _isTest;

    public Image(bool isTest = false)
    {
      _isTest = isTest;
    }

    public string GetAllBytesInString(string path)
    {
      StringBuilder stringBuffer = new StringBuilder();
      using (FileStream stream = File.OpenRead(path))
      {
        long position = 0;
        long length = 0;
        while (position < stream.Length)
        {
          // Each byte becomes two lowercase hex digits, so 10 gives "0a" and 255 gives "ff". The
          // loop is bounded by the stream length, so ReadByte's end-of-stream value of -1 never
          // reaches the output.
          stringBuffer.AppendFormat("{0:x02}", stream.ReadByte());
          position++;
          length++;
        }
      }
      return stringBuffer.ToString();
    }

    public string GetImageType(string path)
    {
      // The extension is matched without regard to case. Any extension other than jpg, jpeg or png
      // yields an empty string, and Invoke then writes the picture without a blip type word.
      switch (Path.GetExtension(path).ToLower())
      {
        case ".jpg":
        case ".jpeg":
          return "jpegblip";
        case ".png":
          return "pngblip";
      }
      return string.Empty;
    }

    public override IParameter Invoke(IDictionary<string, IParameter> arguments)
    {
      // These 1000-twip defaults stay in place when only the path is given, or when the two size
      // arguments are not both Terminals with values.
      uint imageWidth = 1000; // ширина картинки в твипах
      uint imageHeiht = 1000; // высота картинки в твипах

      string path = string.Empty;

      #region Проверка входных параметров

      // Only one argument (the path) or three (path, width, height) are accepted. They are read by
      // position in the dictionary's enumeration order.
      if (arguments == null || (arguments.Count != 1 && arguments.Count != 3))
      {
        _log.ErrorFormat("Неверное кол-во аргументов. Кол-во: {0}", arguments != null ? arguments.Count : 0);
        return new Terminal(string.Empty);
      }

      var firstArg = arguments.ElementAt(0);
      if (firstArg.Value != null)
      {
        Terminal first = firstArg.Value as Terminal;
        if (first != null && first.Value != null)
        {
          if (_isTest)
          {
            // In test mode the path argument is resolved against a tests folder two levels above
            // the application's base directory.
            path = Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../tests"), first.Value.ToString());
          }
          else
          {
            path = first.Value.ToString();
          }
        }
      }
      if (string.IsNullOrEmpty(path))
      {
        _log.Error("Путь до файла пустой");
        return new Terminal(string.Empty);
      }
      if (!File.Exists(path))
      {
        _log.ErrorFormat("Файла {0} не существует", path);
        return new Terminal(string.Empty);
      }
      if (arguments.Count == 3)
      {
        var argsWidth = arguments.ElementAt(1);
        var argsHeight = arguments.ElementAt(2);
        if (argsWidth.Value != null && argsHeight.Value != null)
        {
          Terminal sWidth = argsWidth.Value as Terminal;
          Terminal sHeight = argsHeight.Value as Terminal;
          if (sWidth != null && sWidth.Value != null && sHeight != null && sHeight.Value != null)
          {
            // Sizes arrive in pixels and are stored in twips, the unit that \picwgoal and
            // \pichgoal take.
            imageWidth = RtfHelper.PixelsToTwips(Convert.ToUInt32(sWidth.Value));
            imageHeiht = RtfHelper.PixelsToTwips(Convert.ToUInt32(sHeight.Value));
          }
        }
      }
      #endregion

      string imageType = GetImageType(path);
      _log.InfoFormat("Выводим изображение {0} {1}x{2} {3}", Path.GetFileName(path), imageWidth, imageHeiht, imageType);
      // The result has the form {\pict\pngblip\picwgoalW\pichgoalH hex}. The space ends the last
      // control word before the hex data starts.
      return new DirectText(@"{\pict" + (imageType.Length > 0 ? @"\" + imageType : string.Empty) + @"\picwgoal" + imageWidth + @"\pichgoal" + imageHeiht + " " + GetAllBytesInString(path) + "}");
    }
  }
}
