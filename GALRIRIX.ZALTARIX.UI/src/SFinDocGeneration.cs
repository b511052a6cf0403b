/*
 * Dialog state for generating a Word document from a template. It proposes a target path from the
 * document name and the analysis context's folder. When a new path is chosen, it writes that
 * path's folder and extension-less file name back into the context.
 */
using GALRIRIX.BLL;
using GALRIRIX.UIBase;
using GALRIRIX.UIKernel;
using GALRIRIX.ZALTARIX.Reports;
using GALRIRIX.ReportLib;


namespace GALRIRIX.ZALTARIX.UI
{
  /// <summary>
  /// Создание документа по шаблону
  /// </summary>
  public class SFinDocGeneration : SDialog<CtxFinAnalysis>
  {
    ////Word документ
    public const string DocFilter = "Документы Word (*.doc)|*.doc";

    public const string DocExtention = ".doc";

    private string _fname;


    public string DocName
    {
      get { return Document.Name; }
    }


    public string DocDirName
    {
      get { return ObjectForEdit.DocDirName; }
      set { ObjectForEdit.DocDirName = value; }
    }


    public string DocFilename
    {
      // Example: a document named Report gives Report.doc.
      get { return DocName + DocExtention; }
    }


    public string FileName
    {
      get { return _fname; }

      set
      {
        _fname = value;
        OnPropertyChanged("FileNameReadable");
        OnPropertyChanged("FileName");
        // Both change notifications go out before the context is rewritten.
        UpdateDocName();
      }
    }

    private void UpdateDocName()
    {
      // Example: C:\Out\Report.doc sets DocDirName to C:\Out and DocFileName to Report. Replace
      // strips every ".doc" occurrence in the name.
      DocDirName = System.IO.Path.GetDirectoryName(_fname);
      ObjectForEdit.DocFileName = System.IO.Path.GetFileName(_fname).Replace(DocExtention, "");
    }


    public string FileNameReadable
    {
      get { return _fname; }
    }

    public IDocument Document { get; private set; }

    /// <summary>
    /// Создать состояние
    /// </summary>
    /// <param name="doc">Создаваемый документ</param>
    /// <param name="ctx">Данные, необходимые для создания</param>
    public SFinDocGeneration( IDocument doc, CtxFinAnalysis ctx)
    {      
      Document = doc;
      // ObjectForEdit is set first because DocDirName reads from it. _fname is written directly,
      // so no notification fires and the context is not rewritten. The folder and file name are
      // concatenated without adding a separator.
      ObjectForEdit = ctx;
      _fname = DocDirName + DocFilename;
    }
  }
}
