/*
 * Holds a named, dated value series with its conclusion text and serves as its own WPF command.
 * Executing it hands the object to the callback given at construction, so the owner can make it
 * current. ChangeCurrentFactor returns the object as that command.
 */
using System;
using System.Windows.Input;
using System.Collections.Generic;
using GALRIRIX.UIBase;

namespace GALRIRIX.ZALTARIX.UI
{
    public class DeliberateBankruptcyFactor : SBaseState, ICommand
    {
        public string Name { get; set; }
        public string Conclusion { get; set; }
        public IEnumerable<KeyValuePair<DateTime, decimal>> LineSeries { get; set; }
        private Action<DeliberateBankruptcyFactor> _setCurrentDeliberateBankruptcyFactor;


        public DeliberateBankruptcyFactor(string name, string conclusion, IEnumerable<KeyValuePair<DateTime, decimal>> lineSeries, Action<DeliberateBankruptcyFactor> setCurrentDeliberateBankruptcyFactor)
        {
            Name = name;
            Conclusion = conclusion;
            LineSeries = lineSeries;
            _setCurrentDeliberateBankruptcyFactor = setCurrentDeliberateBankruptcyFactor;
        }

        public ICommand ChangeCurrentFactor()
        {
            return this;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Handlers are dropped. With CanExecute fixed at true, there is never a change to
        /// announce.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public void Execute(object parameter)
        {
            _setCurrentDeliberateBankruptcyFactor(this);
        }
    }
}
