/*
 * String keys for image resources. Each constant's value is spelled exactly like its own name, so
 * callers pick an image through a compile-checked field instead of a bare literal.
 */
namespace GALRIRIX.UIKernel
{
    /// <summary>
    /// Коллекция ключей ресурсов изображений
    /// </summary>
    public class BAImages
    {
        /// <summary>
        /// Default carries no Img prefix, unlike every other key here.
        /// </summary>
        public const string Default = "Default";
        public const string ImgAdd = "ImgAdd";
        public const string ImgDel = "ImgDel";
        public const string ImgEdit = "ImgEdit";
        public const string ImgPassword = "ImgPassword";
        public const string ImgPrint = "ImgPrint";
        public const string ImgStart = "ImgStart";
        public const string ImgGoTo = "ImgGoTo";
        public const string ImgLetter = "ImgLetter";

        public const string ImgClone = "ImgClone";
        public const string ImgStop = "ImgStop";
        public const string ImgMove = "ImgMove";
        public const string ImgMinus = "ImgMinus";
        public const string ImgImport = "ImgImport";

        public const string ImgDocProps = "ImgDocProps";
    }
}
