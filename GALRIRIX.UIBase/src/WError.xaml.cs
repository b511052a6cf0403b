/*
 * Shows an exception in a window after logging its detail; the window's DataContext is the
 * ApplicationError built from that exception. The window switches between a compact height, equal
 * to its MinHeight, and a taller height that reveals the detail area. OnLoaded measures that extra
 * height and OnDetail toggles it. The SizeChanged handler keeps the flag and the stored extra
 * height in step as the user resizes.
 */
using System;
using System.Windows;
using log4net;
 #pragma warning disable 1591
namespace GALRIRIX.UIBase {
  /// <summary>
  /// Окно отображения ошибки
  /// </summary>
  public partial class WError : Window {
    /// <summary>
    /// Логгер окна ошибки
    /// </summary>
    private static ILog _log = LogManager.GetLogger( typeof( WError ) );

    private Exception _exception = null;
    private bool _detailView = true;
    private double _detailHeight = 0;

    /// <summary>
    /// Конструктор окна отображения ошибки
    /// </summary>
    /// <param name="exception">Отображаемое исключение</param>
    public WError( Exception exception ) {
      InitializeComponent();

      _exception = exception;
      ApplicationError error = new ApplicationError( _exception );
      _log.Error( error.Detail );

      Title = "Ошибка ― " + AppConfig.Product + " v" + AppConfig.Version;
      DataContext = error;
    }

    private void OnLoaded( object sender, RoutedEventArgs args ) {
      _detailHeight = ActualHeight - MinHeight;
      SetWindowSize();
      SizeChanged += ErrorWindow_SizeChanged;
    }

    private void ErrorWindow_SizeChanged( object sender, SizeChangedEventArgs e ) {
      _detailView = ActualHeight > MinHeight;
      if ( _detailView ) {
        _detailHeight = ActualHeight - MinHeight;
      }
    }

    private void OnDetail( object sender, RoutedEventArgs args ) {
      SetWindowSize();
    }

    private void OnScreenshot( object sender, RoutedEventArgs args ) {
      Alert.NotImplemented();
    }

    private void SetWindowSize() {
      // With a 500-high window and a MinHeight of 200, the detail area is 300. A shown view
      // shrinks to 200, and a compact one grows back to 200 + 300 = 500. Because the flag starts
      // true, the call in OnLoaded opens the window compact.
      Height = _detailView ? MinHeight : ActualHeight + _detailHeight;
      _detailView = ActualHeight > MinHeight;
    }
  }
}
 #pragma warning restore 1591
