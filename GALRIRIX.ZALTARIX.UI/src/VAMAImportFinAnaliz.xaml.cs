/*
 * Dialog code-behind for choosing which financial analyses to import, keeping a "select all" check
 * box in step with the IsImport flags of the SFinAnalysisLoad data context. A row check box event
 * first passes the change to the model and then recounts the selection, while the "select all"
 * handler writes one value into every item. A shared flag stops the row handler while either
 * routine is itself changing IsImport values, so Checked events raised through bindings do not
 * start another recount.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using GALRIRIX.FA.Interop;
using GALRIRIX.BLL;
using GALRIRIX.UIBase;

namespace GALRIRIX.ZALTARIX.UI
{
    /// <summary>
    /// Логика взаимодействия для VAMAImportFinAnaliz.xaml
    /// </summary>
    public partial class VAMAImportFinAnaliz : VDialog
    {
        SFinAnalysisLoad _FinAnalysisLoad;

        private SFinAnalysisLoad FinAnalysisLoad
        {
            // Keeps the first non-null cast of DataContext, so a later DataContext change is not
            // seen here, unlike MyState, which casts on every read.
            get { return _FinAnalysisLoad ?? (_FinAnalysisLoad = (this.DataContext as SFinAnalysisLoad)); }
        }
        /// <summary>
        /// Заголовок диалога.
        /// </summary>
        public override string Title
        {
            get { return "Параметры импорта финанализов"; }
        }
        /// <summary>
        /// Состояние вью-модели.
        /// </summary>
        private SFinAnalysisLoad MyState
        {
            get { return this.DataContext as SFinAnalysisLoad; }
        }

        /// <summary>
        /// Конструктор.
        /// </summary>
        public VAMAImportFinAnaliz()
        {
            InitializeComponent();
        }

        /// <summary>
        /// False while code in this class is setting IsImport values; CheckBox_Checked returns at
        /// once while it is false, and each setter restores it in a finally block.
        /// </summary>
        private bool _raiseCheckBoxChecked = true;
        /// <summary>
        /// Проверяет, выбраны ли все анализы для синхронизации.
        /// </summary>
        private void CheckFinanalizSelectedAll()
        {
            _raiseCheckBoxChecked = false;
            try
            {
                IList<FinanalizSyncObject> list =
                    FinAnalysisLoad.FinAnalysis.Where(fa => fa.IsImport).ToList();

                // When no analysis is marked for import the method returns here, so IsCheckAllFA
                // keeps its previous value.
                if (FinAnalysisLoad == null ||
                    list.Count == 0)
                    return;

                List<Guid> objectToImport = new List<Guid>();
                FinAnalysisLoad.FinAnalysis.Where(fa => fa.IsImport).ToList().ForEach(fa => objectToImport.Add(fa.Id));
                // Example: with 5 analyses and 5 marked this gives true; with 3 marked it gives
                // false.
                bool allSelected = FinAnalysisLoad.FinAnalysis.Count == objectToImport.Count();
                FinAnalysisLoad.IsCheckAllFA = allSelected;

                if (!allSelected)
                {
                    //Если не все выбраны, выбираем уже выбранные:
                    //(чтобы правильно отображались выбранные)
                    FinAnalysisLoad.FinAnalysis.ForEach(fa =>
                    {
                        // Only items already marked are touched, each being set to true again.
                        if (objectToImport.Contains(fa.Id))
                            fa.IsImport = true;
                    });
                }

            }
            finally { _raiseCheckBoxChecked = true; }
        }

        /// <summary>
        /// Обработчик выбора анализа для синхронизации в списке анализов.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            //Добавление/удаление выбранного анализа уже осуществляется DataBinding
            //указанием <IsChecked={Binding IsSelected}/> для CheckBox.
            if (!_raiseCheckBoxChecked)
                return;
            CheckBox checkBox = sender as CheckBox;
            if (checkBox == null)
                return;
            // The model is told about the clicked row first, so the recount below sees its new
            // state.
            MyState.CheckFinanaliz(checkBox.DataContext as FinanalizSyncObject, checkBox.IsChecked.Value);
            CheckFinanalizSelectedAll();
        }

        /// <summary>
        /// Обработчик выбора всех анализов для синхронизации.
        /// </summary>
        private void cbSelectAll_Checked(object sender, RoutedEventArgs e)
        {
            _raiseCheckBoxChecked = false;
            try
            {
                CheckBox checkbox = sender as CheckBox;
                if (checkbox == null)
                    return;
                bool cbValue = checkbox.IsChecked.Value;
                FinAnalysisLoad.FinAnalysis.ForEach(fa => fa.IsImport = cbValue);

            }
            finally { _raiseCheckBoxChecked = true; }
        }
    }
}
