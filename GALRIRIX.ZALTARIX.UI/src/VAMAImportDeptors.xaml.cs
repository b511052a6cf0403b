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
    /// Логика взаимодействия для VAMAImportDeptors.xaml
    /// </summary>
    public partial class VAMAImportDeptors : VDialog
    {
        SFinAnalysisLoad _FinAnalysisLoad;

        private SFinAnalysisLoad FinAnalysisLoad
        {
            // The view model is cached on first access, so a later DataContext change is not
            // picked up.
            get { return _FinAnalysisLoad ?? (_FinAnalysisLoad = (this.DataContext as SFinAnalysisLoad)); }
        }

        /// <summary>
        /// Заголовок диалога.
        /// </summary>
        public override string Title
        {
            get { return "Параметры импорта предприятий"; }
        }

        /// <summary>
        /// Конструктор.
        /// </summary>
        public VAMAImportDeptors()
        {
            InitializeComponent();
        }

        /// <summary>
        /// While this flag is false, item checkbox events are ignored, so that changes made in code
        /// do not set off the all-selected check again.
        /// </summary>
        private bool _raiseCheckBoxChecked = true;
        /// <summary>
        /// Проверяет, выделены ли все анализы для синхронизации.
        /// </summary>
        private void CheckDeptorsSelectedAll()
        {
            // Suppresses reentry while the IsImport flags are being rewritten below.
            _raiseCheckBoxChecked = false;
            try
            {
                if (FinAnalysisLoad == null)
                    return;

                List<Guid> objectToImport = new List<Guid>();
                FinAnalysisLoad.Deptors.Where(d => d.IsImport).ToList().ForEach(d => objectToImport.Add(d.Id));
                // Every debtor counts as selected only when the number marked for import equals
                // the total number of debtors.
                bool allSelected = FinAnalysisLoad.Deptors.Count == objectToImport.Count();
                FinAnalysisLoad.IsCheckAllDeptor = allSelected;

                if (!allSelected)
                {
                    //Если не все выбраны, выбираем уже выбранные:
                    //(чтобы правильно отображались выбранные)
                    FinAnalysisLoad.Deptors.ForEach(d =>
                        {
                            if (objectToImport.Contains(d.Id))
                                d.IsImport = true;
                        });
                }
            }
            finally { _raiseCheckBoxChecked = true; }
        }

        /// <summary>
        /// Обработчик выбора всех анализов для синхронизации.
        /// </summary>
        private void cbSelectAll_Checked(object sender, RoutedEventArgs e)
        {
            // Suppresses per-item handling while every debtor is set to the checkbox's value.
            _raiseCheckBoxChecked = false;
            try
            {
                CheckBox checkbox = sender as CheckBox;
                if (checkbox == null)
                    return;
                // IsChecked.Value throws for a three-state checkbox in the indeterminate state.
                bool cbValue = checkbox.IsChecked.Value;
                FinAnalysisLoad.Deptors.ForEach(d => d.IsImport = cbValue);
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
            // Updates the select-all state after the user toggles a single item.
            CheckDeptorsSelectedAll();
        }
    }
}
