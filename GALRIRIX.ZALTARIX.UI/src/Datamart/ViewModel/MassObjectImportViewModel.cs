/*
 * Loads bankruptcy-estate items from the data mart into a bindable list, then writes that list
 * into the active financial analysis. FillData attaches the worker handlers and shows a modal
 * ProgressForm over the window. The worker's DoWork fetches the estate and gathers Объект,
 * Задолженность and Имущество items from every category. It converts each item through the adapter
 * and adds it to MassObjectItems on the UI dispatcher, counting it in CountElements. When the
 * worker completes, the save button is enabled if anything was loaded. SaveData serializes
 * MassObjectItems to JSON, stores it in MassObjectsJson of the active analysis, merges the
 * analysis back, shows the done status and disables the button.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Web.Script.Serialization;
using System.Windows;
using log4net;
using GALRIRIX.BLL;
using GALRIRIX.FA.Interop.Services.Datamart;
using GALRIRIX.FA.Interop.Services.Datamart.Helper;
using GALRIRIX.FA.Interop.Services.Datamart.Model;
using GALRIRIX.FA.Interop.Services.Master.Models;
using GALRIRIX.UIBase;

namespace GALRIRIX.ZALTARIX.UI.Datamart.ViewModel
{
  /// <summary>
  /// Представляет модель отображения страницы импорта конкурсной массы
  /// </summary>
  public class MassObjectImportViewModel : INotifyPropertyChanged
  {
    #region Основная логика

    private readonly Window _massObjectImportView;
    private readonly DatamartController _datamartImportController = new DatamartController();
    private readonly DatamartMassObjectAdapter modelAdapter = new DatamartMassObjectAdapter();
    /// <summary>
    /// Конструктор
    /// </summary>
    /// <param name="massObjectImportView">Окно, на котором отображается конкурсная масса</param>
    public MassObjectImportViewModel(Window massObjectImportView)
    {
      _massObjectImportView = massObjectImportView;
      MassObjectItems = new ObservableCollection<MassObjectModel>();
    }

    /// <summary>
    /// Загрузить данные из витрины данных
    /// </summary>
    public void FillData()
    {
      // Handlers are added on every call. A second call on the same instance would run each
      // handler once per attachment, adding each item more than once.
      _worker.DoWork += _worker_DoWork;
      _worker.RunWorkerCompleted += _worker_RunWorkerCompleted;

      var progressForm = new ProgressForm(_massObjectImportView, "Читаю данные...", _worker);
      progressForm.ShowDialog();
    }

    /// <summary>
    /// Сохранить данные в БД
    /// </summary>
    public void SaveData()
    {
      // MaxJsonLength is raised to the largest int, so a long list does not hit the serializer's
      // default length limit and throw.
      var serializer = new JavaScriptSerializer
      {
        MaxJsonLength = Int32.MaxValue
      };

      // With no active analysis, the id becomes Guid.Empty and the lookup is made with that id.
      var finModelId = Home.Instance.ActiveFinAnalysisId ?? Guid.Empty;
      var finModelCuurent = Home.Instance.FinAnalizFacade.GetById<CFinAnalysis>(finModelId);
      finModelCuurent.MassObjectsJson = serializer.Serialize(MassObjectItems);
      Home.Instance.FinAnalizFacade.Merge(finModelCuurent);

      TextBoxImportStatus = "Готово";
      IsEnabledImportToDbButton = false;
    }

    /// <summary>
    /// Получить все имущество конкурсной массы
    /// </summary>
    /// <typeparam name="T">Тип элемента категории</typeparam>
    /// <param name="конкурсная_масса">Категории</param>
    /// <returns></returns>
    private List<T> GetMassObjectsFromCategor<T>(Категория[] конкурсная_масса) where T : IЭлементКатегории
    {
      // Items are appended category by category in array order.
      List<T> массив = new List<T>();
      try
      {
        foreach (Категория category in конкурсная_масса)
        {
          // The typeof check picks which category array to read. Because T equals the checked type
          // here, the `as T[]` cast yields the same array. A category whose matching array is null
          // is skipped.
          if (typeof(T) == typeof(Объект) && category.Объекты != null)
            массив.AddRange(category.Объекты as T[]);

          if (typeof(T) == typeof(Задолженность) && category.Дебиторская_задолженность != null)
            массив.AddRange(category.Дебиторская_задолженность as T[]);

          if (typeof(T) == typeof(Имущество) && category.Имущество_у_третьих_лиц != null)
            массив.AddRange(category.Имущество_у_третьих_лиц as T[]);
        }
        return массив;
      }
      catch (Exception e)
      {
        // On any exception, the items gathered so far are returned. A failure part way through
        // yields a partial list instead of propagating the error.
        _log.ErrorFormat("Ошибка получения объекта из категории типа {0}: {1}",typeof(T).Name, e.Message);
        return массив;
      }
    }

    #endregion

    #region Асинхронные методы

    private void _worker_DoWork(object sender, DoWorkEventArgs e)
    {
      // Runs on the worker thread, not the UI thread.
      var objectPart = _datamartImportController.ImportKMService.GetBankruptcyEstateFromDatamart();

      // A null estate leaves MassObjectItems empty, so the completed handler leaves the save
      // button disabled.
      if (objectPart == null)
        return;

      // Each call walks all categories once. The three lists fix the order in the view: Объект
      // items first, then Задолженность, then Имущество.
      var objects = GetMassObjectsFromCategor<Объект>(objectPart.Конкурсная_масса);
      var debets = GetMassObjectsFromCategor<Задолженность>(objectPart.Конкурсная_масса);
      var immovables = GetMassObjectsFromCategor<Имущество>(objectPart.Конкурсная_масса);
      
      if (objects.Count > 0)
      {
        foreach (var o in objects)
          AddMassObjectItem(o);
      }

      if (debets.Count > 0)
      {
        foreach (var d in debets)
          AddMassObjectItem(d);
      }

      if (immovables.Count > 0)
      {
        foreach (var i in immovables)
          AddMassObjectItem(i);
      }
    }

    private void AddMassObjectItem<T>(T объект) where T : IЭлементКатегории
    {
      var massObj = modelAdapter.PrepareForFA(объект);
      // An ObservableCollection bound to a view must be changed on the dispatcher thread. Invoke
      // blocks the worker until the item is added.
      Application.Current.Dispatcher.Invoke(new Action(() => MassObjectItems.Add(massObj)));
      // The increment, and the PropertyChanged it raises, happen on the worker thread.
      CountElements++;
    }

    private void _worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
      // When nothing was loaded, the button keeps its previous state.
      if (MassObjectItems.Count > 0)
        IsEnabledImportToDbButton = true;
    }

    #endregion

    #region Поля + свойства + INotifyPropertyChanged + инициализация Datamart.ImportController

    private static ILog _log = LogManager.GetLogger(typeof(MassObjectImportViewModel));
    private int _countElements;
    private bool _isEnabledImportToDbButton;
    private string _textBoxImportStatus;

    /// <summary>
    /// One worker per view model, created along with the instance and reused by FillData.
    /// </summary>
    private BackgroundWorker _worker = new BackgroundWorker();

    public void OnPropertyChanged(params string[] names)
    {
      foreach (var name in names)
        PropertyChanged(this, new PropertyChangedEventArgs(name));
    }

    /// <summary>
    /// Количество объектов
    /// </summary>
    public int CountElements
    {
      get => _countElements;
        set
      {
        _countElements = value;
        OnPropertyChanged("CountElements");
      }
    }

    /// <summary>
    /// Возможность запись данных в БД
    /// </summary>
    public bool IsEnabledImportToDbButton
    {
      get => _isEnabledImportToDbButton;

        set
      {
        _isEnabledImportToDbButton = value;
        OnPropertyChanged("IsEnabledImportToDbButton");
      }
    }

    /// <summary>
    /// Статус импорта
    /// </summary>
    public string TextBoxImportStatus
    {
      get => _textBoxImportStatus;

        set
      {
        _textBoxImportStatus = value;
        OnPropertyChanged("TextBoxImportStatus");
      }
    }

    /// <summary>
    /// Готовый к загрузке в БД массовый объект
    /// </summary>
    public ObservableCollection<MassObjectModel> MassObjectItems { get; set; }

    /// <summary>
    /// Событие, которое возникает, при изменении данных в классе, реализует интерфейс <see cref="INotifyPropertyChanged"/>.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;

    #endregion
  }
}
