using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Controls;

namespace GALRIRIX.UIBase
{
    /// <summary>
    /// Base for the views: a user control that holds its state and raises PropertyChanged. The
    /// State setter raises "State", which the views listen to for binding the new state.
    /// </summary>
    public class VBase : UserControl, IView, INotifyPropertyChanged
    {
        private IState _state;

        public IState State
        {
            get { return _state; }
            set
            {
                _state = value;
                OnPropertyChanged("State");
            }
        }

        /// <summary>
        /// Actions of the view; none by default.
        /// </summary>
        public virtual IList<UIAction> Actions
        {
            get { return null; }
        }

        /// <summary>
        /// Actions of the view's context menu; none by default.
        /// </summary>
        public virtual IList<UIAction> ContextActions
        {
            get { return null; }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
