/*
 * Holds a user's choices for a deals export: all deals or only suspect ones, whether the public
 * offer is accepted, and which manager is selected. The constructor loads ManagersList from the
 * export service's GetManagers on a BackgroundWorker shown through a modal ProgressForm. Each
 * setter stores its value and raises PropertyChanged by name.
 */
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using DatamartClient.Models;
using GALRIRIX.ZALTARIX.UI.SBankrupsy;
using GALRIRIX.FA.Interop.Services.Datamart;
using GALRIRIX.FA.Interop.Services.Datamart.Export;

namespace GALRIRIX.ZALTARIX.UI.Datamart.ViewModel
{
  internal class DealsExportSelectingViewModel : INotifyPropertyChanged
  {
    private bool _exportAllDeals;
    private bool _exportOnlySuspect;
    private bool _publicOfferIsAccespting;
    private DatamartManager _selectedManager;
    /// <summary>
    /// Each instance gets its export service from its own new DatamartController.
    /// </summary>
    private DatamartExportDeals _exportDealsService = new DatamartController().ExportDealsService;

    public bool ExportAllDeals
    {
      // Reads true whenever ExportOnlySuspect is false; the stored flag matters only once
      // suspect-only is on. Setting ExportOnlySuspect raises no notice for this property.
      get => ExportOnlySuspect ? _exportAllDeals : true;

        set
      {
        _exportAllDeals = value;
        OnPropertyChanged("ExportAllDeals");
      }
    }
    public bool ExportOnlySuspect
    {
      get => _exportOnlySuspect;

        set
      {
        _exportOnlySuspect = value;
        OnPropertyChanged("ExportOnlySuspect");
      }
    }
    public bool PublicOfferIsAccespting
    {
      get => _publicOfferIsAccespting;

        set
      {
        _publicOfferIsAccespting = value;
        OnPropertyChanged("PublicOfferIsAccespting");
      }
    }

    public List<DatamartManager> ManagersList { get; set; }
    public DatamartManager SelectedManager
    {
      // With no manager chosen, this falls back to the first entry of ManagersList, or to null
      // when the list is empty.
      get => _selectedManager ?? ManagersList.FirstOrDefault();

        set
      {
        _selectedManager = value;
        OnPropertyChanged("SelectedManager");
      }
    }

    public bool IsVisibleDealsFilter { get; set; }

    public DealsExportSelectingViewModel()
    {
      //при создании, подгружаем управляющих

      #region Запрос происходит во время выполнения анимации

      var worker = new BackgroundWorker();
      worker.DoWork += (sender, e) => ManagersList = _exportDealsService.GetManagers();
      var info = new UIBase.ProgressForm(PDealsMainFrame.Instance, "Получение данных...", worker);
      // ShowDialog is modal, so the constructor does not return until the progress form closes.
      info.ShowDialog();

      #endregion

    }

    #region INotifyPropertyChanged Members

    public event PropertyChangedEventHandler PropertyChanged;

    public void OnPropertyChanged(params string[] names)
    {
      foreach (var name in names)
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }

    #endregion
  }
}
