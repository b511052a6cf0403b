/*
 * Shows a draggable dialog that lists loader messages. The caller fills the list through
 * InitMessagesList before showing the window, and the window makes itself topmost each time it is
 * activated. The close button sets DialogResult to true, so ShowDialog returns true when the
 * window is closed that way.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GALRIRIX.BLL;
using GALRIRIX.FA.Interop.Services.Loaders;

namespace GALRIRIX.ZALTARIX.UI {

    public partial class CreationNotify : Window {
        public CreationNotify() {
            InitializeComponent();
            this.Activated += CreationNotify_Activated;
        }

        private void CreationNotify_Activated( object sender, EventArgs e ) {
            (sender as Window).Topmost = true;
        }

        public void InitMessagesList(List<LoaderMessage> messages) {
            // The list is bound as given, and a List<T> raises no change notifications, so items
            // added after this call do not appear in the ListBox.
            this.ListBoxMessages.ItemsSource = messages;
        }
        private void Window_MouseLeftButtonDown( object sender, MouseButtonEventArgs e ) {
            this.DragMove();
        }

        private void CloseButton_Click( object sender, RoutedEventArgs e ) {
            DialogResult = true;
            Close();
        }
    }
}
