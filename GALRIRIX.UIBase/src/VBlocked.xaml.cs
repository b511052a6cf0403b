using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;

namespace GALRIRIX.UIBase
{
  /// <summary>
  /// Окно временного закрытия страницы и вывода информации о длит. операции
  /// </summary>
  public partial class VBlocked : VBase
  {
    /// <summary>
    /// Тип страницы, окно которой идентифицируется.
    /// </summary>
    public TypePageBlocking Type
    {
      get;
      set;
    }

    /// <summary>
    /// Команда, которую можно выполнить по кнопке.
    /// </summary>
    public BaseCommand Command
    {
      get;
      set;
    }

    /// <summary>
    /// Списки соответствия типов страниц и панелей.
    /// </summary>
    private Dictionary<TypePageBlocking, StackPanel> _pages = new Dictionary<TypePageBlocking, StackPanel>(); 


    public VBlocked()
    {
      InitializeComponent();

      // Only Project has a panel, so any other Type collapses every panel.
      this._pages.Add(TypePageBlocking.Project, this._panel_project); 

      this.IsVisibleChanged += this.VBlocked_IsVisibleChanged;
    }

    void VBlocked_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      // Panels are switched only when the control becomes visible. Changing Type while it is shown
      // has no effect until it is hidden and shown again.
      if ((bool)e.NewValue)
      {
        foreach (KeyValuePair<TypePageBlocking, StackPanel> pair in this._pages)
        {
          pair.Value.Visibility = pair.Key == this.Type ? Visibility.Visible : Visibility.Collapsed;
        }
      }
    }
   

    /// <summary>
    /// Выполняем команду
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void ClickCommandToOperations(object sender, RoutedEventArgs e)
    {
      // Does nothing when no command is set. Otherwise the command runs with both arguments null.
      if (this.Command != null)
      {
        this.Command.Execute(null, null); 
      }  
    }
 

  }
}
