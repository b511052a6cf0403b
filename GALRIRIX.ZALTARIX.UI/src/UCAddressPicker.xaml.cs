/*
 * Edits an address through a CAddress dependency property mirrored by five string properties, one
 * per address field. Setting Address copies its fields into the string properties and raises the
 * bubbling AddressChanged event. Setting any string property builds a new CAddress from the
 * current one with that one field replaced, then assigns it to Address, which runs the first path.
 * The region box also has a filtered list of region names from RegionsHelper. The list appears in
 * place of the district box and hides when a name is picked, when nothing matches, or when focus
 * leaves while the mouse is not over it.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Text;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

using GALRIRIX.BLL;

namespace GALRIRIX.ZALTARIX.UI
{
    /// <summary>
    /// Логика взаимодействия для UCAddressPicker.xaml
    /// </summary>
    public partial class UCAddressPicker : UserControl
    {
        #region Поля

        /// <summary>
        /// Свойство зависимости - Address
        /// </summary>
        public static DependencyProperty AddressProperty =
            DependencyProperty.Register(
             "Address",
             typeof(CAddress),
             typeof(UCAddressPicker),
             new FrameworkPropertyMetadata(new PropertyChangedCallback(OnAddressChanged)));

        /// <summary>
        /// Свойство зависимости - ZipCode
        /// </summary>
        public static DependencyProperty ZipCodeProperty =
             DependencyProperty.Register("ZipCode", typeof(string), typeof(UCAddressPicker), new FrameworkPropertyMetadata(new PropertyChangedCallback(OnFieldChanged)));

        /// <summary>
        /// Свойство зависимости - Region
        /// </summary>
        public static DependencyProperty RegionProperty =
             DependencyProperty.Register("Region", typeof(string), typeof(UCAddressPicker), new FrameworkPropertyMetadata(new PropertyChangedCallback(OnFieldChanged)));

        /// <summary>
        /// Свойство зависимости - District
        /// </summary>
        public static DependencyProperty DistrictProperty =
             DependencyProperty.Register("District", typeof(string), typeof(UCAddressPicker), new FrameworkPropertyMetadata(new PropertyChangedCallback(OnFieldChanged)));

        /// <summary>
        /// Свойство зависимости - City
        /// </summary>
        public static DependencyProperty CityProperty =
             DependencyProperty.Register("City", typeof(string), typeof(UCAddressPicker), new FrameworkPropertyMetadata(new PropertyChangedCallback(OnFieldChanged)));

        /// <summary>
        /// Свойство зависимости - AddressLine
        /// </summary>
        public static DependencyProperty AddressLineProperty =
             DependencyProperty.Register("AddressLine", typeof(string), typeof(UCAddressPicker), new FrameworkPropertyMetadata(new PropertyChangedCallback(OnFieldChanged)));

        /// <summary>
        /// Маршрутизированное событие - AddressChanged
        /// </summary>
        public static RoutedEvent AddressChangedEvent =
            EventManager.RegisterRoutedEvent("AddressChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<CAddress>), typeof(UCAddressPicker));

        /// <summary>
        /// Свойство зависимости - Address
        /// </summary>
        public CAddress Address
        {
            get { return (CAddress)GetValue(AddressProperty); }
            set { SetValue(AddressProperty, value); }
        }

        /// <summary>
        /// Свойство зависимости - ZipCode
        /// </summary>
        public string ZipCode
        {
            get { return (string)GetValue(ZipCodeProperty); }
            set { SetValue(ZipCodeProperty, value); }
        }

        /// <summary>
        /// Свойство зависимости - Region
        /// </summary>
        public string Region
        {
            get { return (string)GetValue(RegionProperty); }
            set { SetValue(RegionProperty, value); }
        }

        /// <summary>
        /// Свойство зависимости - District
        /// </summary>
        public string District
        {
            get { return (string)GetValue(DistrictProperty); }
            set { SetValue(DistrictProperty, value); }
        }

        /// <summary>
        /// Свойство зависимости - City
        /// </summary>
        public string City
        {
            get { return (string)GetValue(CityProperty); }
            set { SetValue(CityProperty, value); }
        }

        /// <summary>
        /// Свойство зависимости - AddressLine
        /// </summary>
        public string AddressLine
        {
            get { return (string)GetValue(AddressLineProperty); }
            set { SetValue(AddressLineProperty, value); }
        }

        /// <summary>
        /// Возникает при изменении адреса 
        /// </summary>
        public event RoutedPropertyChangedEventHandler<CAddress> AddressChanged
        {
            add { AddHandler(AddressChangedEvent, value); }
            remove { RemoveHandler(AddressChangedEvent, value); }
        }

        #endregion
        #region Конструкторы

        /// <summary>
        /// Конструктор
        /// </summary>
        public UCAddressPicker()
        {
            this.InitializeComponent();
        }

        #endregion
        #region Обработчики события

        /// <summary>
        /// Обработчик изменения адреса
        /// </summary>
        private static void OnAddressChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UCAddressPicker c = d as UCAddressPicker;

            // A null Address is replaced by an empty CAddress, so the field properties never read
            // from null.
            CAddress newA = (e.NewValue != null ? ((CAddress)(e.NewValue)) : new CAddress());
            // May be null on the first assignment; it is passed unchanged into the event
            // arguments.
            CAddress oldA = (CAddress)e.OldValue;

            // When the new value was null, this write re-enters the callback once with the empty
            // address. AddressChanged is then raised twice: first from null, then from the
            // previous address.
            c.Address = newA;
            // These writes cannot loop. Example: setting City to "Tula" makes OnFieldChanged
            // assign a new Address with City "Tula". Writing City here then stores the value it
            // already holds, so OnFieldChanged does not run again.
            c.ZipCode = newA.ZipCode;
            c.Region = newA.Region;
            c.District = newA.District;
            c.City = newA.City;
            c.AddressLine = newA.AddressLine;

            // переназначим событие
            RoutedPropertyChangedEventArgs<CAddress> r =
            new RoutedPropertyChangedEventArgs<CAddress>(oldA, newA);
            // The event carries both the old and the new address and bubbles up from this control.
            r.RoutedEvent = UCAddressPicker.AddressChangedEvent;
            c.RaiseEvent(r);
        }

        /// <summary>
        /// Обработчик изменения любого поля адреса
        /// </summary>
        private static void OnFieldChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UCAddressPicker c = d as UCAddressPicker;

            // A new instance is built rather than changing the current one, so Address really
            // receives a different object and its change callback runs.
            CAddress newA = new CAddress();
            newA.Copy(c.Address);

            // Only the property that changed is overwritten; the other fields keep the values
            // copied from the current Address.
            if (e.Property == ZipCodeProperty)
                newA.ZipCode = (string)e.NewValue;
            else if (e.Property == RegionProperty)
                newA.Region = (string)e.NewValue;
            else if (e.Property == DistrictProperty)
                newA.District = (string)e.NewValue;
            else if (e.Property == CityProperty)
                newA.City = (string)e.NewValue;
            else if (e.Property == AddressLineProperty)
                newA.AddressLine = (string)e.NewValue;


            c.Address = newA;
        }

        #endregion

        /// <summary>
        /// True while the mouse is over the suggestion list. When the region box loses focus to a
        /// click on a suggestion, the list then stays up until the click lands.
        /// </summary>
        private bool resultStackIsFocused = false;

        /// <summary>
        /// Rebuilds the suggestions on every key release. Empty text hides the list. Otherwise the
        /// list is shown if txtRegion is focusable, refilled with every matching region, and hidden
        /// again if nothing matched.
        /// </summary>
        private void TextBox_KeyUp(object sender, KeyEventArgs e)
        {
            bool haveElements = false;
            List<string> regions = RegionsHelper.GetListRegions();
            string input = (sender as TextBox).Text;
            // With empty text, the loop below still adds every region, because every string
            // contains the empty string. The list stays hidden only because nothing shows it
            // again.
            if (input.Length == 0)
            {
                resultStack.Children.Clear();
                HideResultStackForRegion();
            }
            else
            {
                if (txtRegion.Focusable)
                    ShowResultStackForRegion();
            }

            // Cleared again for the non-empty case, so suggestions from earlier keystrokes do not
            // pile up.
            resultStack.Children.Clear();

            foreach (string item in regions)
            {
                // Both sides are lowercased with the current culture, giving a case-insensitive
                // substring match. Example: "ar" matches any name containing "ar" or "AR".
                if (item.ToLower().Contains(input.ToLower()))
                {
                    addItem(item);
                    haveElements = true;
                }
            }

            if (!haveElements)
                HideResultStackForRegion();
        }

        /// <summary>
        /// Each suggestion is a clickable TextBlock with hover highlighting.
        /// </summary>
        private void addItem(string text)
        {
            TextBlock block = new TextBlock();
            block.Text = text;
            block.Margin = new Thickness(2, 3, 2, 3);
            block.Cursor = Cursors.Hand;
            block.MouseLeftButtonUp += (sender, e) =>
            {
                // The pick is written to the box and to Region. Region then reaches Address
                // through OnFieldChanged and raises AddressChanged.
                txtRegion.Text = (sender as TextBlock).Text;
                Region = (sender as TextBlock).Text;

                HideResultStackForRegion();
            };
            block.MouseEnter += (sender, e) =>
            {
                (sender as TextBlock).Background = Brushes.PeachPuff;
            };
            block.MouseLeave += (sender, e) =>
            {
                (sender as TextBlock).Background = Brushes.Transparent;
            };
            resultStack.Children.Add(block);
        }

        private void txtRegion_LostFocus(object sender, RoutedEventArgs e)
        {
            // When the mouse is over the list, the list stays visible so a suggestion can still be
            // clicked.
            if (resultStackIsFocused == false)
                HideResultStackForRegion();
        }

        /// <summary>
        /// Relies on resultStack sitting in a ScrollViewer inside a Border; that Border is what
        /// gets shown. The district box is collapsed so the list takes its place.
        /// </summary>
        private void ShowResultStackForRegion()
        {
            ((resultStack.Parent as ScrollViewer).Parent as Border).Visibility = Visibility.Visible;
            txtDistrict.Visibility = Visibility.Collapsed;
        }

        private void HideResultStackForRegion()
        {
            ((resultStack.Parent as ScrollViewer).Parent as Border).Visibility = Visibility.Collapsed;
            // Restores the district box that ShowResultStackForRegion collapsed.
            txtDistrict.Visibility = Visibility.Visible;
        }

        private void resultStack_MouseEnter(object sender, MouseEventArgs e)
        {
            // Read by txtRegion_LostFocus to keep the list open during a click.
            resultStackIsFocused = true;
        }

        private void resultStack_MouseLeave(object sender, MouseEventArgs e)
        {
            resultStackIsFocused = false;
        }
    }
}
