/*
 * Static helpers that pages and dialogs call to edit, create, pick and delete business objects.
 * Editing and wizard creation share one pattern: open an edit session on the settings home, show a
 * modal dialog, then either cancel the session or save through the facade. Known template-file
 * errors are picked out of the inner exception message and shown as warnings. Lookup opens a modal
 * grid dialog and returns the chosen item, and deletion asks for confirmation and runs under a
 * wait cursor. After changes, the refresh command reloads the current view. The remaining helpers
 * build per-item edit and delete sub-menus and run the database connection step behind a progress
 * form.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using log4net;
using GALRIRIX.BLL;
using GALRIRIX.UIBase;

namespace GALRIRIX.UIKernel
{
    public class StandardFunctions
    {
        /// <summary>
        /// FindObject compares this by exact type against a window's DataContext; while it is null,
        /// no DataContext matches.
        /// </summary>
        public static Type VDocGenerationType = null;

        private static ILog _log = LogManager.GetLogger(typeof(StandardFunctions));

        public delegate UIAction GenActionDelegate<T>(T o);

        #region EditObject
        /// <summary>
        /// Both short overloads refresh the list after saving; this one passes no size.
        /// </summary>
        public static bool EditObject<TObject, TView>(SDialog<TObject> state, BaseFacade facade)
            where TObject : BaseObject
            where TView : VDialog, new()
        {
            return EditObject<TObject, TView>(state, facade, true, null);
        }
        public static bool EditObject<TObject, TView>(SDialog<TObject> state, BaseFacade facade, Size size)
            where TObject : BaseObject
            where TView : VDialog, new()
        {
            return EditObject<TObject, TView>(state, facade, true, size);
        }
        /// <summary>
        /// Открывает окно для редактирования объекта
        /// <param name="state">состояние окна для работы с объектом</param>
        /// <param name="facade">фасад для работы с БД</param>
        /// <param name="refresh">обновлять ли список объектов, на котором мы будем работать</param>
		/// <returns>false, если пользователь отменил редактирование или при сохранении произошла ошибка, true в других случаях</returns>
        /// </summary>
        public static bool EditObject<TObject, TView>(SDialog<TObject> state, BaseFacade facade, bool refresh, Size? size)
            where TObject : BaseObject
            where TView : VDialog, new()
        {
            // The dialog edits a copy loaded by the facade, while the original is kept. Only an
            // explicit false counts as cancel: it restores the original and cancels the edit
            // session. A null result falls through to saving.
            var old = state.ObjectForEdit;
            Settings.Instance.Home.StartEdit();
            state.ObjectForEdit = facade.LoadObjectCopyForEdit<TObject>(old);
            bool? result = DialogStarter.Start<TView>(state, size);
            if (result == false)
            {
                state.ObjectForEdit = old;
                Settings.Instance.Home.CancelEdit();
                return false;
            }

            bool error = false;
            try
            {
                // PreEdit sees the original, then the copy is saved, then the original is reloaded
                // by Id so the state ends up with the stored version.
                facade.PreEdit(old);
                facade.Save(state.ObjectForEdit);
                old = facade.GetById<TObject>(old.Id);
            }
            catch (BLLException e)
            {                
                // Known template-file failures are recognised by text inside the inner exception's
                // message and shown as warnings; anything else goes to the error dialog.
                if (e.InnerException.Message.Contains("Файл шаблона не найден на диске."))
                {
                    Alert.Warning(Application.Current.MainWindow,
                        "Не найден файл шаблона документа. Переименование невозможно.");
                }
                else if (e.InnerException.Message.Contains("Файл шаблона занят другим приложением."))
                {
                    Alert.Warning(Application.Current.MainWindow,
                        "Файл шаблона занят другим приложением. Переименование невозможно.");
                }
                else
                {
                    Alert.Error(e);
                }
                error = true;
            }
            finally
            {
                // Runs on every path. The state gets the reloaded object after success or the
                // original after a failure, and a refresh is forced on error even when refresh is
                // false. Exceptions other than BLLException still propagate after this block.
                state.ObjectForEdit = old;
                if (refresh || error)
                {                    
                    NavigationCommands.Refresh.Execute(null, null);
                }
            }

            return !error;
        }
        #endregion

        #region CreateObjectWizard
        /// <summary>
        /// Returns the new object's Id, or Guid.Empty when the wizard is cancelled or saving fails.
        /// </summary>
        public static Guid CreateObjectWizard<TObject>(string title, IEnumerable<VDialog> pages, SDialog<TObject> state, BaseFacade facade, Size? size = null)
            where TObject : BaseObject
        {
            bool? startResult = StartWizard(title, pages, state, size);
            return GetGuidWizard(startResult, state, facade);
        }

        public static Guid CreateObjectWizard<TObject>(string title, SWizard wizardState, SDialog<TObject> state, BaseFacade facade, Size? size = null)
            where TObject : BaseObject
        {
            bool? startResult = StartWizard(title, wizardState, state, size);
            return GetGuidWizard(startResult, state, facade);
        }
        
        /// <summary>
        /// Получить Id созданного объекта
        /// </summary>
        private static Guid GetGuidWizard<TObject>(bool? startResult, SDialog<TObject> state, BaseFacade facade)
            where TObject : BaseObject
        {
            Guid guid = Guid.Empty;
            // An edit session is opened every time and cancelled when the wizard returns null or
            // false; the null test comes first, so the cast never sees null.
            Settings.Instance.Home.StartEdit();
            if (startResult == null || (bool)!startResult)
            {
                Settings.Instance.Home.CancelEdit();
            }
            else
            {
                try
                {
                    // Objects that are already saved are not saved again; their session is
                    // cancelled instead. The Id is read after Save, so a failed save leaves
                    // Guid.Empty.
                    if (state.ObjectForEdit.IsUnsaved)
                        facade.Save(state.ObjectForEdit);
                    else
                        Settings.Instance.Home.CancelEdit();
                    guid = state.ObjectForEdit.Id;
                }
                catch (BLLException e)
                {
                    if (e.InnerException.Message.Contains("Ошибка копирования файла шаблона документа."))
                    {
                        Alert.Warning(Application.Current.MainWindow,
                            "Произошла ошибка копирования файла шаблона документа. Клонирование невозможно.");
                    }
                    else
                    {
                        Alert.Error(e);
                    }
                }
            }
            return guid;
        }

        private static bool? StartWizard<TObject>(string title, IEnumerable<VDialog> pages, SDialog<TObject> state, Size? size = null)
            where TObject : BaseObject
        {
            return WizardStarter.Start(title, pages, state, size);
        }

        private static bool? StartWizard<TObject>(string title, SWizard wizardState, SDialog<TObject> state, Size? size = null)
            where TObject : BaseObject
        {
            return WizardStarter.Start(title, wizardState, state, size);
        }
        #endregion

        public static BaseObject FindObject<TState>(FrameworkElement sender, BaseObject current)
            where TState : SGridLookup, new()
        {
            // default(TState) is null for this class-constrained type, so the full overload
            // creates a fresh state.
            return FindObject<TState>(sender, current, default(TState), false);
        }

        public static BaseObject FindObject<TState>(FrameworkElement sender, BaseObject current, TState s)
            where TState : SGridLookup, new()
        {
            return FindObject<TState>(sender, current, s, false);
        }

        public static BaseObject FindObject<TState>(FrameworkElement sender, BaseObject current, TState s, bool isBottom)
            where TState : SGridLookup, new()
        {
            try
            {
                // A supplied state is reused; the current object, if any, becomes the preselected
                // row.
                TState state = s ?? new TState();
                if (current != null)
                    state.CurrentItem = current;

                Window parent = WPFParentFinder.TryFindParent<Window>(sender);

                string context = null;
                // A context is looked up only when the hosting window's DataContext is exactly
                // VDocGenerationType, not a subtype.
                if (parent != null && parent.DataContext != null && parent.DataContext.GetType() == VDocGenerationType)
                {
                    context = GetContext(sender);
                }

                var dialog = new WGridLookup(sender, state, context, isBottom);
                // Returns the chosen row only when the dialog closes with true. Otherwise the
                // incoming current object comes back unchanged, and any exception yields null
                // after an alert.
                if (dialog.ShowDialog() == true)
                    return state.CurrentItem as BaseObject;
            }
            catch (Exception e)
            {
                Alert.Error(e);
                return null;
            }
            return current;
        }
        private static string GetContext(DependencyObject sender)
        {
            // Starts at the sender's window and climbs the Owner chain, stopping at the first
            // WMainBase window or at a window with no owner.
            var current = sender as Window ?? WPFParentFinder.TryFindParent<Window>(sender);
            if (current == null)
                return null;
            if (current is WMainBase)
                return null;
            if (current.Owner == null)
                return null;
            return GetContext(current.Owner);
        }

        public static void DeleteObject<TObject>(string message, TObject obj, BaseFacade facade)
            where TObject : BaseObject
        {
            // Nothing happens unless the user confirms. The view refreshes only after a successful
            // SafeDelete, and the cursor is reset in every case.
            if (Alert.YesNo(Application.Current.MainWindow, message))
            {
                try
                {
                    AppCursor.SetGlobalCursor(Cursors.Wait);
                    Settings.Instance.Home.StartEdit();
                    facade.SafeDelete(obj);
                    NavigationCommands.Refresh.Execute(null, null);
                }
                catch (NotDeletableObjectException)
                {
                    // A non-deletable object is reported with the facade's own message rather than
                    // as an error.
                    Alert.Warning(Application.Current.MainWindow, facade.ErrorMessageDelete);
                }
                catch (BLLException e)
                {
                    Alert.Error(e);
                }
                finally
                {
                    AppCursor.SetGlobalCursor(null);
                }
            }
        }

        public static List<object> DeleteObjects<TObject>(string message, IList objects, BaseFacade facade)
            where TObject : BaseObject
        {
            // Stays empty when the user declines or SafeDelete throws.
            List<object> deletedObjects = new List<object>();
            if (Alert.YesNo(Application.Current.MainWindow, message))
            {
                try
                {
                    AppCursor.SetGlobalCursor(Cursors.Wait);
                    // SafeDelete runs inside a transaction that is committed only when it returns;
                    // a non-empty out message is then shown as a warning.
                    Settings.Instance.Home.BeginTransaction();
                    string errordel;
                    deletedObjects = facade.SafeDelete<TObject>(objects, out errordel);
                    Settings.Instance.Home.CommitTransaction();
                    if (!String.IsNullOrEmpty(errordel))
                        Alert.Warning(Application.Current.MainWindow, errordel);
                }
                catch (BLLException e)
                {
                    if (e.InnerException.Message.Contains("Файл шаблона занят другим приложением."))
                    {
                        Alert.Warning(Application.Current.MainWindow,
                            "Файл шаблона занят другим приложением. Удаление невозможно.");
                    }
                    else
                    {
                        Alert.Error(e);
                    }
                }
                finally
                {
                    AppCursor.SetGlobalCursor(null);
                }
            }

            return deletedObjects;
        }

        public static IList<UIAction> GenSubActions<T>(IList<T> list, string editName, string delName, GenActionDelegate<T> funcEditAction, GenActionDelegate<T> funcDelAction)
            where T : BaseObject
        {
            List<UIAction> actions = new List<UIAction>();
            // An empty list yields no actions. Otherwise the result is a separator, an edit group
            // and a delete group; for three items that is three entries, and each group holds
            // three actions in list order.
            if (list.Count > 0)
            {
                actions.Add(new EmptyAction());
                IList<UIAction> editActions = new List<UIAction>();
                IList<UIAction> delActions = new List<UIAction>();

                foreach (T o in list)
                {
                    editActions.Add(funcEditAction(o));
                    delActions.Add(funcDelAction(o));
                }

                actions.Add(new GroupAction(editName, editActions));
                actions.Add(new GroupAction(delName, delActions));
            }
            return actions;
        }


        public static void ConnectDB()
        {
            // A modal progress form over the main window receives the worker; ShowDialog blocks
            // until that form closes.
            var backgroundWorker = new ConnectionWorker();
            var pf = new ProgressForm(Application.Current.MainWindow,
                @"Подключение к базе данных…",
                backgroundWorker);
            pf.ShowDialog();
        }

    }
}
