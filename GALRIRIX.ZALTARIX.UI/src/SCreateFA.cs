/*
 * Dialog state for creating or editing a financial analysis, wrapping the CFinAnalysis held in
 * ObjectForEdit. Several properties read and write straight through to that object and raise
 * change notifications, so ObjectForEdit must be set before they are used; the constructors and
 * CreateNewObject provide it. Choosing a debtor fills the name automatically, and HasError and
 * NeedValidate are derived from the debtor and the name. Page navigation is exposed as the
 * NextPage and PrevPage events, which GoNext and GoPrev raise.
 */
using System;
using System.ComponentModel;
using GALRIRIX.BLL;
using GALRIRIX.UIBase;
using System.Windows;
using GALRIRIX.ZALTARIX.Reports;

namespace GALRIRIX.ZALTARIX.UI
{
    public class SCreateFA : SDialog<CFinAnalysis>, IDataErrorInfo, IPaginate, IPaginateNextPage, IPaginatePrevPage
    {
        public const String YEAR = "год";
        public const String QUARTER = "квартал";
        private object oLock = new object();
        /// <summary>
        /// Defaults to selecting an existing debtor.
        /// </summary>
        private FActionDebtor _ActionDebtor = FActionDebtor.SelectExist;
        public FActionDebtor ActionDebtor { get { return _ActionDebtor; } set { _ActionDebtor = value; OnPropertyChanged("ActionDebtor"); } }
        /// <summary>
        /// These forwarders dereference ObjectForEdit without a null check, so they throw while it
        /// is null.
        /// </summary>
        public String SName { get { return ObjectForEdit.Name; } set { ObjectForEdit.Name = value; OnPropertyChanged("SName"); } }
        public FinAnalysisSteps Step { get { return ObjectForEdit.Step; } set { ObjectForEdit.Step = value; OnPropertyChanged("Step"); } }
        public FactorUnits FactorUnit { get { return ObjectForEdit.FactorUnit; } set { ObjectForEdit.FactorUnit = value; OnPropertyChanged("FactorUnit"); } }
        public ProcedureType ProcedureType { get { return ObjectForEdit.ProcedureType; } set { ObjectForEdit.ProcedureType = value; OnPropertyChanged("ProcedureType"); } }
        private SDeptors _DeptorsState;
        /// <summary>
        /// Created on first read and reused after that.
        /// </summary>
        public SDeptors DeptorsState { get { return _DeptorsState ?? (_DeptorsState = new SDeptors()); } }
        public CParty Deptor
        {
            get
            {
                return ObjectForEdit.Deptor;
            }
            set
            {
                // A null assignment is ignored and leaves the current debtor in place;
                // SetDebtorToNull is the way to clear it.
                if (value == null) return;
                ObjectForEdit.Deptor = value;
                OnPropertyChanged("Deptor");
                OnPropertyChanged("IsDeptorSelected");
                // Overwrites any name entered so far with one built from the debtor.
                UpdateSName();
            }
        }

        public void SetDebtorToNull()
        {
            ObjectForEdit.Deptor = null;
            OnPropertyChanged("Deptor");
            OnPropertyChanged("IsDeptorSelected");
            // Going through the SName setter raises its change notification, and INameEntered
            // becomes false.
            SName = String.Empty;
        }

        public void UpdateSName()
        {
            if (Deptor != null)
            {
                // A debtor named Alfa gives the name "Финанализ Alfa".
                SName = String.Format("Финанализ {0}", Deptor.Name);
                OnPropertyChanged("SName");
            }
        }

        public bool IsDeptorSelected
        {
            get
            {
                return Deptor != null;
            }
        }

        public bool INameEntered { get { return !String.IsNullOrEmpty(SName); } }
        /// <summary>
        /// True when there is no object yet or its Id is still Guid.Empty.
        /// </summary>
        public bool IsNewFA { get { return ObjectForEdit == null || this.ObjectForEdit.Id == Guid.Empty; } }
        /// <summary>
        /// HasError is true while either the debtor or the name is missing; NeedValidate is true
        /// only when both are present and AllValidated is still false.
        /// </summary>
        public bool HasError { get { return !IsDeptorSelected || !INameEntered; } }
        public bool AllValidated { get; set; }
        public bool NeedValidate { get { return !HasError && !AllValidated; } }

        private bool _isNoFirstDayOfMonth;
        public bool IsNoFirstDayOfMonth
        {
            get { return _isNoFirstDayOfMonth; }
            set
            {
                _isNoFirstDayOfMonth = value;
                OnPropertyChanged("IsNoFirstDayOfMonth");
            }
        }

        public DateTime StartDate
        {
            get { return ObjectForEdit.StartDate; }
            set
            {
                ObjectForEdit.StartDate = value;
                OnPropertyChanged("StartDate");
            }
        }

        public DateTime EndDate
        {
            get { return ObjectForEdit.EndDate; }
            set
            {
                ObjectForEdit.EndDate = value;
                OnPropertyChanged("EndDate");
            }
        }
        

        public SCreateFA()
        {
            ObjectForEdit = new CFinAnalysis();
            // For current year N the default period runs from 31 December of N-3 to 31 December of
            // N-1, in yearly steps with roubles as the unit.
            StartDate = new DateTime(DateTime.Now.Year - 3, 12, 31);
            EndDate = new DateTime(DateTime.Now.Year - 1, 12, 31);
            Step = FinAnalysisSteps.Year;
            FactorUnit = FactorUnits.RUR;
        }

        /// <summary>
        /// Keeps an existing ObjectForEdit and creates a fresh one only when it is null, so the
        /// constructor defaults are not reapplied here.
        /// </summary>
        public override void CreateNewObject()
        {
            if (ObjectForEdit == null) ObjectForEdit = new CFinAnalysis();
        }

        public SCreateFA(CParty deptor)
            : this()
        {
            // Assigns the debtor directly, bypassing the Deptor setter, so no notifications are
            // raised and SName is not filled from the debtor.
            ObjectForEdit.Deptor = deptor;
        }

        /// <summary>
        /// Does not chain to the parameterless constructor, so the given analysis keeps its own
        /// dates, step and unit.
        /// </summary>
        public SCreateFA(CFinAnalysis fin)
        {
            ObjectForEdit = fin;
        }

        /// <summary>
        /// Both events keep their handlers in private delegates whose add and remove run under the
        /// shared oLock.
        /// </summary>
        private event RoutedEventHandler _NextPage;
        public event RoutedEventHandler NextPage
        {
            add
            {
                lock (oLock)
                {
                    _NextPage += value;
                }
            }
            remove
            {
                lock (oLock)
                {
                    _NextPage -= value;
                }
            }
        }

        public void GoNext()
        {
            // Raised only when at least one handler is attached, with this state as the sender.
            if (_NextPage != null)
                _NextPage(this, new RoutedEventArgs());
        }

        private event RoutedEventHandler _PrevPage;
        public event RoutedEventHandler PrevPage
        {
            add
            {
                lock (oLock)
                {
                    _PrevPage += value;
                }
            }
            remove
            {
                lock (oLock)
                {
                    _PrevPage -= value;
                }
            }
        }

        #region " IDataErrorInfo implementation"

        /// <summary>
        /// Always null, so binding through IDataErrorInfo never reports an error; the debtor and
        /// name check is in HasError instead.
        /// </summary>
        public string Error
        {
            get { return null; }
        }
        #endregion

        #region " IDataErrorInfo implementation"

        /// <summary>
        /// Returns null for every property name, so no per-field error is reported.
        /// </summary>
        public string this[string name]
        {
            get
            {
                return null;
            }
        }

        #endregion

        public void GoPrev()
        {
            if (_PrevPage != null)
                _PrevPage(this, new RoutedEventArgs());
        }

        private CtxFinAnalysis _CtxFinAnalysis;
        /// <summary>
        /// Built from ObjectForEdit on first read and cached, so replacing ObjectForEdit later
        /// leaves this context on the earlier object.
        /// </summary>
        public CtxFinAnalysis CtxFinAnalysis { get { return _CtxFinAnalysis ?? (_CtxFinAnalysis = new CtxFinAnalysis(ObjectForEdit)); } }
    }
}
