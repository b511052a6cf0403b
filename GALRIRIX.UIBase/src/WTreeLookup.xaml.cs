using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Threading;
using System.ComponentModel;
 #pragma warning disable 1591
namespace GALRIRIX.UIBase {
  /// <summary>
  /// Окно выбора значения из иерархического справочника с отображением в виде дерева
  /// </summary>
  public partial class WTreeLookup : WLookupBase<STreeLookup> {
    /// <summary>
    /// Конструктор по умолчанию
    /// </summary>
    public WTreeLookup() {
      InitializeComponent();
    }

    /// <summary>
    /// Конструктор параметризованного окна
    /// </summary>
    /// <param name="caller">Форма, из которой вызывается это окно</param>
    /// <param name="state">Состояние окна</param>
    /// <param name="context">Описание контекста вызова для отображения его в регистрационном событии действия пользователя</param>
    /// <param name="isBottom">true - нижний баннер справочника, false - верхний</param>
    public WTreeLookup( FrameworkElement caller, STreeLookup state, string context, bool isBottom ) {
      // Init runs before InitializeComponent so the base holds caller and state before any XAML
      // handler can fire.
      Init( caller, state, context, isBottom );
      InitializeComponent();
      Cursor = Cursors.Wait;

      // LoadState needs the named parts created by InitializeComponent: it adds command links to
      // _Links and _LinksCopy and sets DataContext on _Tree.
      LoadState();

      _vloader.Visibility = Visibility.Visible;

      SetSize();
      // The completion handler is attached before Run so a quick load cannot finish with no
      // handler to show the result.
      _worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler( _LoadDataCompleted );
      Run();
    }

    private void LoadState() {
      if ( State.LookupParams.Resource != null ) {
        Resources.MergedDictionaries.Add( State.LookupParams.Resource );
      }
      DataContext = State;
      _Tree.DataContext = State;

      if ( State.LookupParams.Commands != null ) {
        // Each command gets two links: one in the bottom panel and one in the no-data panel, so
        // commands stay reachable when the tree is hidden.
        foreach ( BaseCommand c in State.LookupParams.Commands ) {
          AddLinkToPanel( _Links, c);
          AddLinkToPanel( _LinksCopy, c);
        }
      }
    }

    private void AddLinkToPanel( WrapPanel panel, BaseCommand cmd) {
      var lnk = new LinkLabel {
        Content = cmd.Text,
        Tag = cmd,
        Command = cmd
      };
      lnk.Loaded += link_Loaded;
      lnk.Click += link_Click;
      panel.Children.Add( lnk );
    }

    /// <summary>
    /// CanExecute is read once when the link loads; it is not rechecked afterwards.
    /// </summary>
    private void link_Loaded( object sender, RoutedEventArgs e ) {
      ( sender as LinkLabel ).IsEnabled = ( sender as LinkLabel ).Command.CanExecute( null );
    }

    private void link_Click( object sender, RoutedEventArgs e ) {
      ( ( sender as LinkLabel ).Tag as BaseCommand ).Execute( null, null );
    }

    /// <summary>
    /// Обработчик события создания нового объекта
    /// </summary>
    protected override void Command_ExecuteChanged( object sender, EventArgs e ) {
      var new_obj = GetCreatedObj( sender );
      if ( new_obj != null ) {
        // Новый объект создан, получен в GetCreatedObj
        Dispatcher.BeginInvoke( DispatcherPriority.SystemIdle, new Invoker( () => {
          State.CurrentItem = new_obj;
          DialogResult = true;
          Close();
        } ) );
      } else {
        // Новый объект не получен - перезагружаем данные справочника
        if ( !_worker.IsBusy ) {
          _worker.RunWorkerAsync( false );
        }
        // Called straight after starting the worker, so it shows the data already in State, not
        // the reloaded data.
        ShowData();
      }
    }

    #region реализация интерфейса IWLookupWindow
    /// <summary>
    /// Процедура заполнения списков идентификаторов до и после операции создания нового объекта
    /// </summary>
    protected override void PrepGetCreatedObj( out IList oldList, out IList newList ) {
      // The lists are object sets taken before and after reloading with the same Arguments; the
      // new object is found by comparing them.
      oldList = TreeViewWithCheckBoxes.GetListItems( State.DataSource ).Select( t => t.Object ).ToList();
      State.LoadData( State.Arguments );
      newList = TreeViewWithCheckBoxes.GetListItems( State.DataSource ).Select( t => t.Object ).ToList();
    }
    #endregion реализация интерфейса IWLookupWindow

    /// <summary>
    /// После загрузки данных отображает их (или ошибку) и выделяет в дереве текущий объект
    /// </summary>
    private void _LoadDataCompleted( object sender, RunWorkerCompletedEventArgs e ) {
      // RunWorkerCompleted may arrive off the UI thread, so the UI work is sent to the Dispatcher.
      Dispatcher.BeginInvoke( DispatcherPriority.Normal, new Invoker( () => {
        if ( e.Cancelled ) {
          ShowError();
        } else {
          ShowData();
        }
        Cursor = Cursors.Arrow;

        // The State null check comes after State.CurrentItem has been read, so it cannot stop a
        // null State.
        if ( State.CurrentItem != null && State != null && State.DataSource != null ) {
          var ls = TreeViewWithCheckBoxes.GetItemsByObjects( State.DataSource, new List<object> { State.CurrentItem } );
          // The current object may not be in the reloaded tree; then nothing is selected.
          if ( ls.Count > 0 ) {
            _Tree.SelectItem( ls.First() );
          }
        }
      } ) );
    }

    private void ShowError() {
      _vloader.Visibility = Visibility.Collapsed;
      _verror.Visibility = Visibility.Visible;
    }
    private void ShowData() {
      _vloader.Visibility = Visibility.Collapsed;
      _verror.Visibility = Visibility.Collapsed;
      _vnodata.Visibility = Visibility.Collapsed;
      _Tree.Visibility = Visibility.Collapsed;
      _BottomBanner.Visibility = Visibility.Collapsed;
      // The tree area is also shown when only the bottom banner exists, so the banner can appear
      // with an empty tree.
      if ( State.IsDataExist || State.IsVisibleBottomBanner ) {
        _Tree.Visibility = Visibility.Visible;
        _Links.Visibility = Visibility.Visible;
        _BottomBanner.Visibility = State.IsVisibleBottomBanner ? Visibility.Visible : Visibility.Collapsed;
      } else {
        _vnodata.Visibility = Visibility.Visible;
        _Links.Visibility = Visibility.Collapsed;
      }
    }

    /// <summary>
    /// Закрытие окна по команде закрытия
    /// </summary>
    private void CloseCommandHandler( object sender, ExecutedRoutedEventArgs e ) {
      Close();
    }

    /// <summary>
    /// Выполнение команды всегда разрешено
    /// </summary>
    private void CanExecuteHandler( object sender, CanExecuteRoutedEventArgs e ) {
      e.CanExecute = true;
    }

    /// <summary>
    /// Выбор объекта двойным щелчком по элементу дерева
    /// </summary>  
    private void OnItemMouseDoubleClick( object sender, System.Windows.Input.MouseButtonEventArgs e ) {
      var item = sender as TreeViewItem;
      // Once DialogResult is set, further double clicks are ignored, so the dialog cannot be
      // closed twice.
      if ( !DialogResult.HasValue && item != null ) {
        var t = item.DataContext as FooViewModel;
        if ( t != null && t.Object != null ) {
          State.CurrentItem = t.Object;
          DialogResult = true;
          Close();
        }
      }
    }
    /// <summary>
    /// Запоминает выбранный в дереве элемент как текущий
    /// </summary>
    private void _Tree_SelectedItemChanged( object sender, RoutedPropertyChangedEventArgs<object> e ) {
      // Every selection change, including a null NewValue, replaces CurrentItem, which is what the
      // dialog returns.
      var t = e.NewValue as FooViewModel;
      State.CurrentItem = t != null ? t.Object : e.NewValue;
    }

  }
 #pragma warning restore 1591
}
