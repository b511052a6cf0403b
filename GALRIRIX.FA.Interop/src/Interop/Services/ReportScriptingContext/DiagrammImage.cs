/*
 * Carries a diagram image as plain properties: a data string, name, width and height.
 */
namespace Interop.Services.ReportScriptingContext
{
    public class DiagrammImage
    {
        public string Data { get; set; }

        public string Name { get; set; }

        public int Width { get; set; }

         public int Height { get; set; }
    }
}
