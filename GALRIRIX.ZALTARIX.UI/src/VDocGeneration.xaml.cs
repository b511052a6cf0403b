/*
 * Code-behind of the document-generation dialog page whose DataContext is an SFinDocGeneration.
 * IsLoadedData is reset to false on Loaded. It turns true only after a state property change
 * leaves FileName non-blank. The path preset by the state's constructor therefore does not set it,
 * but picking a file through FindFile_Click does.
 */
using System.Windows;
using GALRIRIX.UIBase;
using GALRIRIX.UIKernel;
using GALRIRIX.ZALTARIX.UI.Properties;
using GALRIRIX.BLL;

namespace GALRIRIX.ZALTARIX.UI
{
  /// <summary>
  /// Создание документа по шаблону
  /// </summary>
  public partial class VDocGeneration
  {
    
    

    public override string Title
    {
      get
      {
        // Reads MyState, so the DataContext must already be set when the title is requested.
        return string.Format("Создание документа по шаблону – «{0}»", MyState.DocName);
      }
    }

    private SFinDocGeneration MyState
    {
      get { return DataContext as SFinDocGeneration; }
    }



    public VDocGeneration()
    {
      InitializeComponent();
      
      Loaded += VDocGeneration_Loaded;
      Unloaded += VDocGeneration_Unloaded;
    }

    private void VDocGeneration_Unloaded(object sender, RoutedEventArgs e)
    {
      // Unsubscribing here keeps a later Loaded from adding a second handler.
      MyState.PropertyChanged -= MyState_PropertyChanged;
    }

    void MyState_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      // Any property change re-evaluates this, not only FileName. Trim means a name of spaces
      // leaves it false.
      IsLoadedData = MyState.FileName.Trim().Length != 0;
    }

   

    private void VDocGeneration_Loaded(object sender, RoutedEventArgs e)
    {
      IsLoadedData = false;
      MyState.PropertyChanged += MyState_PropertyChanged;
    }

   

    //Выбор файла документа для сохранения
    private void FindFile_Click(object sender, RoutedEventArgs e)
    {
      // The save dialog is seeded with the proposed file name and the current folder.
      string fname = FileDialogs.GetFileNameForSave(FileDialogTypes.Generation,
                                          MyState.DocFilename,
                                          SFinDocGeneration.DocFilter,
                                          SFinDocGeneration.DocExtention,
                                          "Укажите имя файла создаваемого документа",
                                          MyState. DocDirName, 
                                          true);
      if (!string.IsNullOrEmpty(fname))
      {
        // Setting FileName raises PropertyChanged, which updates IsLoadedData through the handler
        // above.
        MyState.FileName = fname;
      }
    }
  }

  
}
