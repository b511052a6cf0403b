/*
 * Code-behind for the factor card page, together with the converter and two copy commands that it
 * uses. The constructor registers Ctrl+Up and Ctrl+Down hot keys that step through the factor
 * list, creates the copy commands and publishes them as dynamic actions on the page state. It also
 * wires the output-variant combo box so that the entry keyed ФормаГрафика.None stays hidden. Leave
 * undoes the hot keys and combo box handlers. Every route to another factor rebuilds the page
 * through MainCommands.GoPage, passing the current financial analysis id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using log4net;
using GALRIRIX.BLL;
using GALRIRIX.UIBase;
using GALRIRIX.UIKernel;

namespace GALRIRIX.ZALTARIX.UI
{
    public partial class PFactor : BasePage
    {
        public override bool ShowBackButton
        {
            get {return true;}
        }

        public override string BackButtonTooltip
        {
            get { return "Вернуться к финанализу"; }
        }

        private System.Windows.Input.ICommand _CommandToBackPage;
        public override ICommand CommandToBackPage
        {
            // The command is created on first access and reused afterwards.
            get { return _CommandToBackPage ?? (_CommandToBackPage = CreateCommandToBackPage()); }
        }

        private ICommand CreateCommandToBackPage()
        {
            // The string names the page to return to, matching the back button tooltip.
            return new CmdToBackPage(this, "PFinAnaliz");
        }

        /// <summary>
        /// Runs before a text box carries out a command. In the trial product, copy, cut and paste
        /// are stopped here by marking the event handled, so the text box never acts on them.
        /// </summary>
        private void textBox_PreviewExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (Home.PROGRAM_TYPE == PRODUCT_TYPES.TRIAL)
            {
                if (e.Command == ApplicationCommands.Copy ||
                    e.Command == ApplicationCommands.Cut ||
                    e.Command == ApplicationCommands.Paste)
                {
                    MessageBox.Show("В ТРИАЛ ВЕРСИИ ПРОГРАММЫ КОПИРОВАНИЕ НЕДОСТУПНО!");
                    e.Handled = true;
                }
            }
        }

        public CmdCopyTableToClipboard CmdCopyTable;
        public CmdCopyChart CmdCopyChart;

        public List<List<FactorCell>> GetTableDependencies()
        {
            return MyState.DataValues;
        }

        public SFactorState MyState
        {
            get
            {
                return BaseState as SFactorState;
            }
        }

        /// <summary>
        /// The order matters: InitCommands must run before InitDynamicsActions, because the actions
        /// and their bindings read CmdCopyTable and CmdCopyChart, which are null until then.
        /// </summary>
        public PFactor()
        {
            InitializeComponent();

            CommandBindings.Add(PFinAnaliz.CmdCopyChart.Binding);
            var windowHandle = GlobalKeyBinder.GetWindowHandle();
            var key = typeof(PFactor);
            // Both hot keys are stored under typeof(PFactor), the same key that Leave uses to
            // remove them.
            GlobalKeyBinder.Instance.AddHotKey(key, new KeyGesture(Key.Up, ModifierKeys.Control), PrevFactor, windowHandle);
            GlobalKeyBinder.Instance.AddHotKey(key, new KeyGesture(Key.Down, ModifierKeys.Control), NextFactor, windowHandle);
            InitCommands();
            InitDynamicsActions();

            cbOutputVariants.SelectionChanged += cbOutputVariants_SelectionChanged;
            // Item containers may not exist yet when the selection changes, so hiding is also
            // retried once the generator reports ContainersGenerated.
            cbOutputVariants.ItemContainerGenerator.StatusChanged += ItemContainerGenerator_StatusChanged;
        }

        void ItemContainerGenerator_StatusChanged(object sender, EventArgs e)
        {
            if ((sender as ItemContainerGenerator).Status != System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
                return;
            HideYourOutput();
        }

        void cbOutputVariants_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            HideYourOutput();
        }

        /// <summary>
        /// Finds the entry keyed ФормаГрафика.None and hides its container. Hidden keeps the item's
        /// layout space, unlike Collapsed. When no container has been generated yet, nothing
        /// happens, and the StatusChanged handler retries later. SingleOrDefault throws if more
        /// than one entry has that key.
        /// </summary>
        private void HideYourOutput()
        {
            var kvp = cbOutputVariants.Items.OfType<KeyValuePair<ФормаГрафика, ТекстВывода>>().SingleOrDefault(o => o.Key == ФормаГрафика.None);
            var item = cbOutputVariants.ItemContainerGenerator.ContainerFromItem(kvp) as ComboBoxItem;
            if (item != null)
                item.Visibility = Visibility.Hidden;
        }

        private void InitCommands()
        {
            CmdCopyTable = new CmdCopyTableToClipboard(GetTableDependencies);
            CmdCopyChart = new CmdCopyChart(_ChartContainer);
        }

        private void InitDynamicsActions()
        {
            var actions = new List<UIAction>();
            actions.Add(new UIAction("Скопировать таблицу в буфер обмена", CmdCopyTable));
            CommandBindings.Add(CmdCopyTable.Binding);
            actions.Add(new UIAction("Скопировать график в буфер обмена", CmdCopyChart));
            CommandBindings.Add(CmdCopyChart.Binding);

            // Assigning this list is what exposes the two copy commands to the rest of the UI.
            MyState.DynamicActions = actions;
        }

        /// <summary>
        /// Releases what the constructor registered, so a page that has been left no longer
        /// responds to the Ctrl+Up and Ctrl+Down hot keys or to combo box events.
        /// </summary>
        public override void Leave()
        {
            var key = typeof(PFactor);
            GlobalKeyBinder.Instance.Remove(key, new KeyGesture(Key.Up, ModifierKeys.Control));
            GlobalKeyBinder.Instance.Remove(key, new KeyGesture(Key.Down, ModifierKeys.Control));

            cbOutputVariants.SelectionChanged -= cbOutputVariants_SelectionChanged;
            cbOutputVariants.ItemContainerGenerator.StatusChanged -= ItemContainerGenerator_StatusChanged;
        }

        private void NextFactor()
        {
            // The candidates are the FactorValueOutput items under the first item of the factor
            // menu. For example, with three factors and the current one at index 1, the page moves
            // to index 2. When the current factor is last, nothing happens, and the same is true
            // when it is not in the list at all.
            var factors = (cbFactors._menu.Items[0] as MenuItem).Items.OfType<FactorValueOutput>().ToArray();
            for (int i = 0; i < factors.Count(); i++)
            {
                if (factors[i] == MyState.FactorValue && factors[i] != factors.Last())
                {
                    MoveToFactor(factors[i + 1].Factor, MyState.FinAnalysis.Id);
                    return;
                }
            }
        }

        private void PrevFactor()
        {
            // Mirror of NextFactor: with the current factor at index 1, the page moves to index 0.
            // When the current factor is first, nothing happens.
            var factors = (cbFactors._menu.Items[0] as MenuItem).Items.OfType<FactorValueOutput>().ToArray();
            for (int i = 0; i < factors.Count(); i++)
            {
                if (factors[i] == MyState.FactorValue && factors[i] != factors.First())
                {
                    MoveToFactor(factors[i - 1].Factor, MyState.FinAnalysis.Id);
                    return;
                }
            }
        }

        private void Chart_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Marking the tunnelling event handled keeps the right-button release from reaching
            // the chart's own elements.
            e.Handled = true;
        }

        protected override SBaseState CreateState()
        {
            return new SFactorState();
        }
        private void OutputChanged(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            // Any text typed into the output box switches the combo box to the YourOutput entry.
            cbOutputVariants.SelectedItem = SFactorState.YourOutput;
        }

        private void RowHeaderClick(object sender, MouseButtonEventArgs e)
        {
            var tb = sender as TextBlock;
            // Header blocks without a Tag have no factor to open, so clicks on them are ignored.
            if (tb.Tag == null)
                return;    
            MoveToFactor(tb.Tag as ComplexFactorInfo, MyState.FinAnalysis.Id);
        }

        private void MoveToFactor(ComplexFactorInfo factorInfo, Guid finAnalysisId)
        {
            MainCommands.GoPage.Context = new CmdGoPageContext(Navigation.FactorCard, new FactorArgs(factorInfo, finAnalysisId));
            MainCommands.GoPage.Execute(null, null);
        }
    }

    /// <summary>
    /// Builds the short caption of the chosen output variant. values[0] is the selected key/value
    /// pair and values[1] is the factor page state.
    /// </summary>
    public class ShortOutputConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // When there is no selection, or its text is empty, the caption falls back to
            // YourOutput's short text.
            if ((values[0] == null) || (values[0] != null && string.IsNullOrEmpty(values[0].ToString())))
                return SFactorState.YourOutput.Value.Short;

            var kvp = (KeyValuePair<ФормаГрафика, ТекстВывода>)values[0];
            var state = values[1] as SFactorState;

            if (kvp.Value.Short == null)
                return string.Empty;
            // The None entry's text is shown as it is, with no template substitution.
            if (kvp.Key == ФормаГрафика.None)
                return kvp.Value.Short;

            // The date and value placeholders are replaced with the current factor's date and
            // value. "F" formats the value in fixed point with the culture's default number of
            // decimals, so 1.5 becomes "1.50" when that default is 2.
            return string.Format("по шаблону: {0}",
                                    kvp.Value.Short
                                        .Replace(ИнтерпретацияКоэффициентов.DateTemplate, state.CurrentFactorDate.ToShortDateString())
                                        .Replace(ИнтерпретацияКоэффициентов.ValueTemplate, state.CurrentFactorValue.ToString("F")));
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // Conversion back is one-way only: it returns an empty array and changes no sources.
            return new object[0];
        }
    }

    public class CmdCopyTableToClipboard : UIKernel.MainCommand
    {
        Func<List<List<FactorCell>>> _getTable;

        public override void CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        public CmdCopyTableToClipboard(Func<List<List<FactorCell>>> getTable)
        {
            _getTable = getTable;
        }

        /// <summary>
        /// Writes one line per table row, with cells separated by tabs and each cell given by its
        /// ToolTip text. A row whose tooltips are "Liquidity" and "1.20" becomes "Liquidity\t1.20".
        /// Trial builds show a message instead, and any exception, for instance from the clipboard,
        /// is logged rather than thrown.
        /// </summary>
        public override void Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (Home.PROGRAM_TYPE == PRODUCT_TYPES.TRIAL)
            {
                MessageBox.Show("В ТРИАЛ ВЕРСИИ ПРОГРАММЫ КОПИРОВАНИЕ НЕДОСТУПНО!");
                return;
            }
            try
            {                
                var sb = new System.Text.StringBuilder();
                foreach (var row in _getTable())
                    sb.AppendLine(string.Join("\t", row.Select(cell => cell.ToolTip).ToArray()));
                Clipboard.SetText(sb.ToString());
            }
            catch (Exception ex)
            {
                _log.Error(ex);
            }
        }
    }

    public class CmdCopyChart : UIKernel.MainCommand
    {
        DependencyObject _container;

        public override void CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }        

        public CmdCopyChart(DependencyObject container)
        {
            _container = container;
        }

        /// <summary>
        /// Copies the chart held in the container by handing it to PFinAnaliz's chart copy command.
        /// Trial builds show a message instead, and any exception is logged.
        /// </summary>
        public override void Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (Home.PROGRAM_TYPE == PRODUCT_TYPES.TRIAL)
            {
                MessageBox.Show("В ТРИАЛ ВЕРСИИ ПРОГРАММЫ КОПИРОВАНИЕ НЕДОСТУПНО!");
                return;
            }
            try
            {
                PFinAnaliz.CmdCopyChart.Execute(_container);
            }
            catch (Exception ex)
            {
                _log.Error(ex);
            }
        }
    }
}
