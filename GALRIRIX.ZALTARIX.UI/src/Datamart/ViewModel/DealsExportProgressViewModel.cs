/*
 * Holds the visibility state of an export progress window and switches it from the in-progress
 * view to a result view. Each visibility setter stores the value and raises PropertyChanged with
 * the property's name, so bound controls refresh. The success block, error block and close button
 * start collapsed. The progress area starts at the enum default, which is Visible. Setting
 * OperationSuccess is the one transition: it hides progress, shows the close button and reveals
 * the success or the error block.
 */
using System.ComponentModel;
using System.Windows;

namespace GALRIRIX.ZALTARIX.UI.Datamart.ViewModel
{
  internal class DealsExportProgressViewModel : INotifyPropertyChanged
  {
    /// <summary>
    /// Raises PropertyChanged once for each name, in the order the names are given.
    /// </summary>
    public void OnPropertyChanged(params string[] names)
    {
      foreach (var name in names)
        PropertyChanged(this, new PropertyChangedEventArgs(name));
    }

    private Visibility _successBlockVisibility = Visibility.Collapsed;
    private Visibility _errorBlockVisibility = Visibility.Collapsed;
    private Visibility _closeButtonVisibility = Visibility.Collapsed;

    #region Варибелы для отображения сообщения. Либо операция показана, либо блок об ошибки

    public Visibility SuccessBlockVisibility
    {
      get => _successBlockVisibility;

        set
      {
        _successBlockVisibility = value;
        OnPropertyChanged("SuccessBlockVisibility");
      }
    }
    public Visibility ErrorBlockVisibility
    {
      get => _errorBlockVisibility;

        set
      {
        _errorBlockVisibility = value;
        OnPropertyChanged("ErrorBlockVisibility");
      }
    }

    #endregion

    /// <summary>
    /// Left at default(Visibility), which is Visible, so the progress area shows from the start.
    /// </summary>
    private Visibility _progressOperationVisibility;
    public Visibility ProgressOperationVisibility
    {
      get { return _progressOperationVisibility; }
      set
      {
        _progressOperationVisibility = value;
        OnPropertyChanged("ProgressOperationVisibility");
      }
    }
    public Visibility CloseButtonVisibility
    {
      get { return _closeButtonVisibility; }
      set
      {
        _closeButtonVisibility = value;
        OnPropertyChanged("CloseButtonVisibility");
      }
    }



    private bool _operationSuccess;

    public bool OperationSuccess
    {
      get { return _operationSuccess; }
      set
      {
        _operationSuccess = value;
        // OperationSuccess raises no notice of its own; only the visibility properties set below
        // notify the view.
        ShowInfoAboutStatusOperation(value);
      }
    }

    private void ShowInfoAboutStatusOperation(bool operationSuccess)
    {
      ProgressOperationVisibility = Visibility.Collapsed;
      CloseButtonVisibility = Visibility.Visible;

      // Only the block that matches the outcome is set. The other block keeps whatever value it
      // already had.
      if (operationSuccess)
        SuccessBlockVisibility = Visibility.Visible;
      else
        ErrorBlockVisibility = Visibility.Visible;
    }

    public event PropertyChangedEventHandler PropertyChanged;
  }
}
