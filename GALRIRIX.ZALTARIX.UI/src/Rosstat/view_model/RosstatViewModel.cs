/*
 * Holds the state of the Rosstat import window. It loads balances for the INN through
 * RosstatLoader, checks whether any balance falls in a year covered by the analysis periods, and
 * exposes result and status texts for binding. GetRequest must run before
 * ImportFromRosstatToFinanalysys, because the import fills the periods from the balance list that
 * GetRequest stored. Completion comes back through the static RosstatLoader.BalancesHasImported
 * event, whose handler resets IsImporting and switches the texts to their finished state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using log4net;
using GALRIRIX.BLL;
using GALRIRIX.FA.Interop;
using GALRIRIX.FA.Interop.Services.Rosstat;
using GALRIRIX.Interop.Loaders;

namespace GALRIRIX.ZALTARIX.UI.Rosstat.view_model
{
    class RosstatViewModel : INotifyPropertyChanged
    {
        private String _resultCounterparty;
        private String _inn;
        private static ILog _log = LogManager.GetLogger(typeof(RosstatViewModel));
        private bool _isImporting;
        private String _statusText;
        private String _cancelText;
        private SCreateFA _sCreateFa;
        /// <summary>
        /// Balances returned by the last GetRequest. Null until then, or when the loader finds
        /// nothing.
        /// </summary>
        private List<BalancesByDateModel> _rawRBalances;

        public event PropertyChangedEventHandler PropertyChanged;

        public RosstatViewModel(SCreateFA sCreateFa, string inn)
        {
            _inn = inn;
            _sCreateFa = sCreateFa;
            // This is a static event, so the handler runs for any import finished through
            // RosstatLoader.
            RosstatLoader.BalancesHasImported += BalancesFiller_BalancesHasImported;
            // Support status is captured once here. The two visibility properties below are
            // recomputed from it on each read.
            HasValidSupport = Home.Instance.HasValidSupport;
        }

        public String ResultCounterparty
        {
            get
            {
                return _resultCounterparty;
            }
            set
            {
                _resultCounterparty = value;
                OnPropertyChanged("ResultCounterparty");
            }
        }

        public bool IsImporting
        {
            get
            {
                return _isImporting;
            }
            set
            {
                _isImporting = value;
                OnPropertyChanged("IsImporting");
            }
        }

        private bool _hasValidSupport;

        public bool HasValidSupport
        {
            get { return _hasValidSupport; }
            set
            {
                _hasValidSupport = value;
                OnPropertyChanged("HasValidSupport");
            }
        }


        public Visibility IsVisibleSupportExpiredLabel
        {
            get { return !HasValidSupport ? Visibility.Visible : Visibility.Collapsed; }
        }

        public Visibility IsVisibleStatusText
        {
            get
            {
                return HasValidSupport ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        private void BalancesFiller_BalancesHasImported(object sender, BalancesImportArgs e)
        {
            IsImporting = false;
            StatusText = "Готово!";
            CancelText = "Закрыть";

            // Logs the range from the first and last entries in list order, and the INN of the
            // first entry.
            _log.InfoFormat("С Росстата успешно импортированы балансы с {0} по {1}. Критерий поиска ИНН: {2}",
                e.BalancesByDates.FirstOrDefault().date,
                e.BalancesByDates.LastOrDefault().date,
                e.BalancesByDates.FirstOrDefault().inn);
        }


        public String INN
        {
            get
            {
                return _inn;
            }
            set
            {
                _inn = value;
                OnPropertyChanged("INN");
            }
        }

        public String StatusText
        {
            get
            {
                return _statusText;
            }
            set
            {
                _statusText = value;
                OnPropertyChanged("StatusText");
            }
        }

        public String CancelText
        {
            get
            {
                return _cancelText;
            }
            set
            {
                _cancelText = value;
                OnPropertyChanged("CancelText");
            }
        }

        public void GetRequest()
        {
            var stringAnswer = new RosstatLoader();

            _rawRBalances = stringAnswer.getLoadedItems(_inn);

            // Import is offered only when the loader returned at least one balance and an INN was
            // given. Otherwise the window just reports that nothing was found.
            if (_rawRBalances != null && _rawRBalances.Count > 0 && !string.IsNullOrEmpty(_inn))
            {
                bool isRoundsPeriodDates = IsIntersectBalancesDateAndFaPeriodDate(_rawRBalances);

                // Without valid support, IsImporting is always false. With it, IsImporting follows
                // the year check, e.g. periods in 2021 and a balance dated in 2021 give true.
                IsImporting = HasValidSupport ? isRoundsPeriodDates : HasValidSupport;
                // Dates are parsed from strings with DateTime.Parse, so their format must be
                // readable in the current culture.
                DateTime dateBalanceFirst = DateTime.Parse(_rawRBalances.FirstOrDefault().date);
                DateTime dateBalanceLast = DateTime.Parse(_rawRBalances.LastOrDefault().date);

                ResultCounterparty = String.Format("Найдена отчетность на даты с {0} по {1}.", dateBalanceFirst.ToString("dd.MM.yyyy"), dateBalanceLast.ToString("dd.MM.yyyy"));
              
                StatusText = "Текущие балансы будут перезаписаны!";
                CancelText = "Отмена";

                // The overwrite warning is replaced when no balance year matches any analysis
                // period, e.g. periods 2021–2022 and balances only for 2019.
                if (!isRoundsPeriodDates)
                {
                    StatusText = "За выбранный период с " + _sCreateFa.ObjectForEdit.Periods.First().Date.ToShortDateString() + " по " + _sCreateFa.ObjectForEdit.Periods.Last().Date.ToShortDateString() + " отчетность не найдена!";
                }
            }
            else
            {
                ResultCounterparty = "Балансов не найдено";
                CancelText = "Закрыть";
            }
        }

        /// <summary>
        /// Compares years only. Returns true on the first period whose year equals the year of any
        /// balance, and false when there are no periods or no match.
        /// </summary>
        private bool IsIntersectBalancesDateAndFaPeriodDate(List<BalancesByDateModel> balances)
        {
            foreach (var period in _sCreateFa.ObjectForEdit.Periods)
            {
               var countIntersectBalanceYear = balances.Where(d => DateTime.Parse(d.date).Year == period.Date.Year).Count();
                if (countIntersectBalanceYear > 0)
                {
                    return true;
                }
            }
            return false;
        }

        public void ImportFromRosstatToFinanalysys()
        {
            var helper = new RosstatLoader();
            // Uses _rawRBalances as stored by GetRequest.
            helper.FillPeriodsByRosstatBalances(_sCreateFa.ObjectForEdit,_rawRBalances);
            helper.Save(_sCreateFa.ObjectForEdit);
            
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
