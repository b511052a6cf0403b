/*
 * Base for grid pages whose state object is a new T. A subclass calls Init with its grid. Init
 * keeps the grid's action list, hooks the page's Loaded and Unloaded events, hands this page's
 * state to the grid, and then stores the subclass's GridConfig on that state. MyState is the same
 * BaseState object seen as T.
 */
using System.Collections.Generic;
using System.Windows;
using Xceed.Wpf.DataGrid;

namespace GALRIRIX.UIBase
{
    public class BaseGridPage<T> : BasePage where T: SGridBase, new()
    {
        protected IList<UIAction> _gridActions;
        protected List<UIAction> _actions;
        protected List<UIAction> _hideactions;

        protected T MyState
        {
            get
            {
                // The cast uses 'as', so MyState is null whenever BaseState holds something other
                // than a T.
                return BaseState as T;
        }
        }

        protected virtual ConfigGrid GridConfig
        {
            get { return null; }
        }

        public BaseGridPage()
        {
        }

        protected virtual void Init(VGridBase grid)
        {
            _gridActions = grid.Actions;

            Loaded += OnLoaded;

            Unloaded += BaseGridPage_Unloaded;


            // The grid is given the state first, so the grid and the page share one state object
            // before GridInfo is filled in.
            grid.State = MyState;

            MyState.GridInfo = GridConfig;
        }

        protected virtual void OnLoaded(object sender, RoutedEventArgs e)
        {
            
        }

        void BaseGridPage_Unloaded(object sender, RoutedEventArgs e)
        {
            _actions = null;
        }
        #region State

        protected override SBaseState CreateState()
        {
            // The base constructor calls this override, which makes every BaseGridPage start with
            // a fresh T as its BaseState and DataContext.
            return new T(); ;
        }

        #endregion



    }
}
