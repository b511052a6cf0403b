/*
 * Turns a stored HTML report into a Word-style web page with a companion folder. Init stores the
 * report name, diagram list and raw HTML, then creates "<ReportName>_files" under the system temp
 * path, writes every diagram and formula image there as PNG, and writes a filelist.xml manifest.
 * Each read of Content rewrites the stored HTML: it adds Office and VML namespaces, inserts
 * File-List links before the style block, and replaces each image placeholder with a VML shape
 * plus a fallback img pointing into that folder. Init must run before Content, because Content
 * reads _content and Images.
 */
using log4net;
using GALRIRIX.FA.Interop.Services.ReportGenerator.Models;
using GALRIRIX.ReportGeneration.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace GALRIRIX.FA.Interop.Services.ReportGenerator
{
    public class Preconstuctor
    {
        #region "Private members"

        /// <summary>
        /// Receives the message of each diagram that fails to save in SaveDiagramms.
        /// </summary>
        public log4net.ILog _log = LogManager.GetLogger(typeof(Preconstuctor));

        /// <summary>
        /// final content to print
        /// </summary>
        private string _content;
        #endregion

        public string FilesDirectory { get; set; }
        

        public string WorkingDirectory { get; set; }

        
        public string ReportName { get; set; }

        public string FilesFolderName { get; set; }

        public string JsonForReport { get; set; }

        public List<DiagrammImage> Images { get; set; }

        /// <summary>
        /// Recomputed on every read, with no caching; Regex.Replace throws ArgumentNullException if
        /// _content was never set.
        /// </summary>
        public string Content
        {
            get
            {
                return PrepareHtmlTags();
            }
        }

        /// <summary>
        /// Derives the same paths as InitFolders; for ReportName "Q1" the folder name is "Q1_files"
        /// and the directory is that name inside the temp path.
        /// </summary>
        public void PrepareFolders()
        {
            this.WorkingDirectory = Path.GetTempPath();
            this.FilesFolderName = string.Format(@"{0}_files", this.ReportName);
            this.FilesDirectory = Path.Combine(this.WorkingDirectory, this.FilesFolderName);
            //check presence of directory otherwise create
            if (!Directory.Exists(this.FilesDirectory))
            {
                Directory.CreateDirectory(this.FilesDirectory);
            }
        }

        /// <summary>
        /// Diagram failures are caught per image and logged, so one bad entry does not stop the
        /// rest; formula saving has no catch, so its exceptions reach the caller.
        /// </summary>
        public void SaveDiagramms()
        {
            for (int i = 0; i < this.Images.Count; i++)
            {
                try
                {
                    DiagrammImage image = this.Images[i];

                    var imageName = string.Format(@"{0}", image.Name);
                    var imagePath = Path.Combine(this.FilesDirectory, string.Format("{0}.png", imageName));
                    var imageSource = image.Data;
                    // Image data is expected as a data URI such as
                    // "data:image/png;base64,<payload>", of which only the part after the comma is
                    // decoded.
                    var imageAsBytes = Convert.FromBase64String(NormalizeBase64String(imageSource));

                    // FileMode.Create replaces an existing file of the same name, so running again
                    // overwrites earlier images.
                    using (var imageFile = new FileStream(imagePath, FileMode.Create))
                    {
                        imageFile.Write(imageAsBytes, 0, imageAsBytes.Length);
                        imageFile.Flush();
                    }
                }
                catch (Exception ex)
                {
                    _log.Error(ex.Message);
                    //errors occured when saving some diagrams
                }
            }

            #region saving inline formulas

            // Each formula image is saved under its dictionary key, which is also the name
            // PrepareHtmlTags looks for in the placeholders.
            var fImages = ImageUtils.GetFormulasImages();
            
            foreach (var imagePair in fImages)
            {
                var imageName = string.Format(@"{0}", imagePair.Key);
                var imagePath = Path.Combine(this.FilesDirectory, string.Format("{0}.png", imageName));
                imagePair.Value.Save(imagePath, System.Drawing.Imaging.ImageFormat.Png);
            }
            #endregion
        }

        /// <summary>
        /// The src is the folder name joined with the extension-less image name plus ".png", which
        /// is the relative path of the file SaveDiagramms wrote. Index 7 gives "0007", so the shape
        /// id is "_x0000_i0007" and the img links to it through v:shapes; Word reads the VML branch
        /// and other viewers read the img branch.
        /// </summary>
        private string CreateImageTag(string imageFileName, int width, int height, int index, string folderName)
        {
            var idx = string.Format(@"{0:0000}", index);
            var sb = new StringBuilder();

            var p = Path.Combine(this.FilesFolderName, imageFileName);
            sb.Append("<!--[if gte vml 1]>");
            sb.Append("<v:shape id=\"_x0000_i"+ idx +"\" ");
            sb.Append("type=\"#_x0000_t75\" o:spt=\"75\" o:preferrelative=\"t\" ");
            sb.Append("style='width:"+ width.ToString()  +"px; height:"+ height.ToString() +"px;' ");
            sb.Append("o:allowoverlap=\"f\"> ");
            sb.Append(string.Format("<v:imagedata src=\"{0}.png\" o:title=\"img{1}.png\" />", p, idx));
            sb.Append("</v:shape>");
            sb.Append("<![endif]-->");
            sb.Append("<![if !vml]>");
            sb.Append(string.Format("<img src=\"{0}.png\" v:shapes=\"_x0000_i{1}\" />", p, idx));
            sb.Append("<![endif]>");

            return sb.ToString();
        }

        private string PrepareHtmlTags()
        {
            var htmlTag = "<html xmlns=\"http://www.w3.org/TR/REC-html40\" xmlns:v=\"urn:schemas-microsoft-com:vml\" xmlns:o=\"urn:schemas-microsoft-com:office:office\"";
            // Every "<html" occurrence gains the namespaces that the v: and o: prefixes in the
            // generated image tags depend on.
            var result = Regex.Replace(this._content, "<html", htmlTag);


            // The links are added only when the page has no filelist reference yet and has a style
            // block; every "<style>" occurrence gets the prefix.
            if (!_content.Contains("filelist.xml") && _content.Contains("<style>"))
            {
                var tags = string.Format(@"<link rel=""File-List"" href=""{0}_files\filelist.xml"">", this.ReportName);
                tags += string.Format(@"<link rel=""Edit-Time-Data"" href=""{0}_files\editdata.mso"">", this.ReportName);
                tags += "<!--[if !mso]><style>v\\:* {behavior:url(#default#VML);}</style><![endif]-->";
                result = Regex.Replace(result, "<style>", tags + "<style>");
            }

            // Diagrams and formulas are numbered by separate counters, each starting at 1.
            int dIndex = 1;

            foreach (DiagrammImage image in this.Images)
            {
               
                
                    // For an image named "chart1" this matches `<img data-src="chart1.png"
                    // src="..." />` exactly, with the lazy ".*?" keeping the match inside one src
                    // value.
                    string pattern = string.Format(@"<img data-src=""{0}"" src="".*?"" />", string.Format("{0}.png", image.Name));
                    var imageTag = CreateImageTag(image.Name, image.Width, image.Height, dIndex, this.FilesFolderName);

                    result = Regex.Replace(result, pattern, imageTag);
              

                dIndex++;
            }

            int fIndex = 1;
            foreach (var fImagePair in ImageUtils.GetFormulasImages())
            {
                var fImage = fImagePair.Value;

                string pattern = string.Format(@"<img data-src=""{0}"" src="".*?"" />", string.Format("{0}.png", fImagePair.Key));
                // Formula sizes come from the bitmap itself, while diagram sizes come from the
                // stored Width and Height.
                var imageTag = CreateImageTag(fImagePair.Key, fImage.Width, fImage.Height, fIndex, this.FilesFolderName);

                result = Regex.Replace(result, pattern, imageTag);

                fIndex++;
            }
            return result;
        }

        public void WriteMainfest()
        {
            // The manifest names "../<FilesFolderName>.html" as the main file, then each diagram
            // PNG, itself and footer.html.
            StreamWriter oSW = System.IO.File.CreateText(Path.Combine(this.FilesDirectory, "filelist.xml"));
            oSW.WriteLine("<xml xmlns:o=\"urn:schemas-microsoft-com:office:office\">");
            oSW.WriteLine(string.Format(@"<o:MainFile HRef=""../{0}.html""/>", this.FilesFolderName));

            foreach (DiagrammImage image in this.Images)
            {      
                oSW.WriteLine(string.Format(@"<o:File HRef=""{0}.png""/>", image.Name));
            }
            
            oSW.WriteLine(string.Format(@"<o:File HRef=""filelist.xml""/>"));
            oSW.WriteLine(string.Format(@"<o:File HRef=""footer.html""/>"));

            //close the file once you are done
            oSW.WriteLine(@"</xml>");
            // Closing flushes the writer; without it the end of the manifest may never reach disk.
            oSW.Close();
        }

        public string NormalizeBase64String(string rawString)
        {
            // Splits on every comma and returns the second piece; input with no comma throws
            // IndexOutOfRangeException, which SaveDiagramms catches per image.
            var items = rawString.Split(',');
            return items[1];
        }
        

        private void InitFolders()
        {
            this.WorkingDirectory = Path.GetTempPath();
            this.FilesFolderName = string.Format(@"{0}_files", this.ReportName);
            this.FilesDirectory = Path.Combine(this.WorkingDirectory, this.FilesFolderName);
            //check presence of directory otherwise create
            if (!Directory.Exists(this.FilesFolderName))
            {
                Directory.CreateDirectory(this.FilesDirectory);
            }
        }

        /// <summary>
        /// Folders must be set up first because both SaveDiagramms and WriteMainfest write into
        /// FilesDirectory; a null images list throws in SaveDiagramms outside its per-image catch.
        /// </summary>
        public void Init(string filesDir, string workingDir, string repName, string filesFolderName, string jsonForReport, List<DiagrammImage> images, string content)
        {
            this.ReportName = repName;
            this.JsonForReport = jsonForReport;
            this.Images = images;
            this._content = content;
            InitFolders();
            SaveDiagramms();
            WriteMainfest();
        }
    }
}
