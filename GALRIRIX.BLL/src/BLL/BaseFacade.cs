/*
 * Base class for the per-entity facades that read, save and delete objects through the NHibernate
 * session that BaseHome exposes. Save, Merge and Delete each join the current transaction if one
 * is open, or else open and commit their own. On failure they roll back and rethrow as
 * BLLException. Subclasses change behaviour through hooks: IsCanSave, IsDeletable, PreDelete,
 * GetSubDelete, SaveImpl and SaveImplMerge. PreEdit stores the object being edited, and Save and
 * Merge clear it again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using NHibernate;

namespace GALRIRIX.BLL
{
    public abstract class BaseFacade
    {
        public const string MSG_NOT_DELETABLE = "Object cannot be deleted, because it linked with some objects";
        public const string MSG_CANT_SAVE = "Object cannot be saved";
        /// <summary>
        /// Delete looks for this text inside a failure's message to choose the template-file error
        /// message over the generic one.
        /// </summary>
        public const string MSG_IO_DELETE_FAIL = "Файл шаблона занят другим приложением.";
        
        /// <summary>
        /// Static, so one logger serves every facade instance and every subclass.
        /// </summary>
        protected static log4net.ILog _log = log4net.LogManager.GetLogger(typeof(BaseFacade));
        /// <summary>
        /// Set by PreEdit and reset to null by Save and Merge on success, on failure and on a null
        /// argument. It is not reset by Save(obj, id).
        /// </summary>
        protected BaseObject _savedObject;
        protected BaseHome _home;

        protected string _errorMessageDelete = "";
        /// <summary>
        /// Subclasses may set this before IsCanSave returns false. If it is left null or empty,
        /// ErrorMessageSave falls back to MSG_CANT_SAVE.
        /// </summary>
        protected string _errorMessageSave;

        /// <summary>
        /// Resolved through the home on every access, so it always follows whichever session
        /// SessionFactory currently holds.
        /// </summary>
        protected ISession Session
        {
            get { return _home.CurrentSession; }
        }
        public string ErrorMessageDelete
        {
            get
            {
                return _errorMessageDelete;
            }
        }

        public string ErrorMessageSave
        {
            get
            {
                if (!String.IsNullOrEmpty(_errorMessageSave))
                    return _errorMessageSave;
                else
                    return MSG_CANT_SAVE;
            }
        }

        public BaseFacade(BaseHome home)
        {
            _home = home;
        }

        /// <summary>
        /// Session.Load may return an uninitialised proxy without querying the database. GetById
        /// below uses Session.Get, which returns null when no row has that id.
        /// </summary>
        public T LoadById<T>(Guid id) where T : BaseObject
        {
            return (T)Session.Load<T>(id);
        }

        public T GetById<T>(Guid id) where T : BaseObject
        {
            return (T)Session.Get<T>(id);
        }

        /// <summary>
        /// Base version always returns null; only overrides give it meaning.
        /// </summary>
        virtual public BaseObject GetById(Guid id)
        {
            return null;
        }

        /// <summary>
        /// Re-reads the object by its Id from the current session. This returns the instance that
        /// session tracks, or null if no row exists. SafeDelete uses it to delete that instance
        /// rather than the one passed in.
        /// </summary>
        public TObject LoadObjectCopyForEdit<TObject>(TObject obj) where TObject : BaseObject
        {
            return Session.Get<TObject>(obj.Id);
        }

        virtual public void Refresh(object obj)
        {
            Session.Refresh(obj);
        }

        // Обновить объект из БД, предыдущий объект становится неконсистентным
        virtual public object Update(object obj)
        {
            // Gets the mapped class without touching the proxy, so Get is asked for the concrete
            // type and not the proxy type. A non-BaseObject argument makes the cast yield null and
            // the Id access throws.
            Type objType = NHibernate.Proxy.NHibernateProxyHelper.GetClassWithoutInitializingProxy(obj);
            return Session.Get(objType, (obj as BaseObject).Id);
        }

        /// <summary>
        /// Hook checked by Save(obj) and Merge before any transaction starts. Returning false makes
        /// them throw BLLException with ErrorMessageSave.
        /// </summary>
        virtual public bool IsCanSave(BaseObject obj)
        {
            return true;
        }

        virtual public void PreEdit(BaseObject obj)
        {
            _savedObject = obj;
        }

        /// <summary>
        /// Инициализация справочника, доступен ли справочник
        /// </summary>
        virtual public bool InitObjectDirectory(BaseObject obj)
        {
            return true;
        }

        /// <summary>
        /// The instance that Session.Merge returns is discarded, so the caller's object stays as it
        /// was.
        /// </summary>
        protected virtual void SaveImplMerge(BaseObject obj) {
                Session.Merge(obj);
        }

        protected virtual void SaveImpl(BaseObject obj)
        {
            Session.SaveOrUpdate(obj);
        }

        /// <summary>
        /// Saves under an explicit identifier. Unlike Save(obj), it does not call IsCanSave, log
        /// the save, or reset _savedObject.
        /// </summary>
        virtual public void Save(BaseObject obj, Guid id)
        {
            if (obj != null)
            {
                try
                {
                    // An already open transaction is joined, and committing it is left to whoever
                    // opened it. Otherwise this call owns a transaction for just this save.
                    if (_home.CurrentTransaction != null)
                        Session.Save(obj, id);
                    else
                    {
                        _home.BeginTransaction();
                        Session.Save(obj, id);
                        _home.CommitTransaction();
                    }
                }
                catch (Exception ex)
                {
                    // Rolls back the current transaction whether this call or its caller opened
                    // it.
                    _home.RollbackTransaction();
                    _log.Error("Error in saving object with id", ex);
                    throw new BLLException("Error in saving object", ex);
                }
            }
            else
            {
                _log.Warn("Try to save null object");
            }
        }


        /// <summary>
        /// Same flow as Save(obj), but goes through SaveImplMerge, which by default calls
        /// Session.Merge instead of SaveOrUpdate.
        /// </summary>
        virtual public void Merge(BaseObject obj)
        {
            if (obj != null)
            {
                if (!IsCanSave(obj))
                    throw new BLLException(ErrorMessageSave);
	
                _log.DebugFormat("Save object type {0}, id = {1}", obj.GetType().Name, obj.Id);

                try
                {
                    if (_home.CurrentTransaction != null)
                        SaveImplMerge(obj);
                    else
                    {
                        _home.BeginTransaction();
                        SaveImplMerge(obj);
                        _home.CommitTransaction();
                    }
                }
                catch (Exception ex)
                {
                    _home.RollbackTransaction();
                    _savedObject = null;
                    _log.Error("Error in saving object", ex);
                    throw new BLLException("Error in saving object", ex);
                }
            }
            else
            {
                _log.Warn("Try to save null object");
            }
            // Reached after success or a null argument; the failure path clears the field before
            // throwing.
            _savedObject = null;
        }

        virtual public void Save(BaseObject obj)
        {
            if (obj != null)
            {
                if (!IsCanSave(obj))
                    throw new BLLException(ErrorMessageSave);

                _log.DebugFormat("Save object type {0}, id = {1}", obj.GetType().Name, obj.Id);

                try
                {
                    if (_home.CurrentTransaction != null)
                        SaveImpl(obj);
                    else
                    {
                        _home.BeginTransaction();
                        SaveImpl(obj);
                        _home.CommitTransaction();
                    }
                }
                catch (Exception ex)
                {
                    _home.RollbackTransaction();
                    _savedObject = null;
                    _log.Error("Error in saving object", ex);
                    throw new BLLException("Error in saving object", ex);
                }
            }
            else
            {
                _log.Warn("Try to save null object");
            }
            _savedObject = null;
        }

        /// <summary>
        /// Evicting stops the session from flushing this object's pending changes. A later Get
        /// reads it again from the database.
        /// </summary>
        virtual public void CancelEdit(BaseObject obj)
        {
            Session.Evict(obj);
        }

        virtual public void Clear()
        {
            Session.Clear();
        }


        /// <summary>
        /// Deletes the session's copy of obj, looked up by Id. If no row exists, fresh is null, and
        /// Delete only logs a warning.
        /// </summary>
        virtual public void SafeDelete<T>(T obj) where T : BaseObject
        {
            T fresh = LoadObjectCopyForEdit<T>(obj);

            Delete(fresh);
        }

        /// <returns>список удаленных и зависимых элементов</returns>
        virtual public List<object> SafeDelete<T>(IList objects, out string message) where T : BaseObject
        {
            // GetSubDelete runs before each delete, and its objects go into the result ahead of
            // the item. A NotDeletableObjectException only adds a line to message and the loop
            // moves on; any other exception ends the loop. Example: for items A, B and C where B
            // is not deletable, the result is A's dependents, A, C's dependents and C, and message
            // holds one line.
            List<object> result = new List<object>();
            StringBuilder messages = new StringBuilder();

            // Each element is cast to T, so an element of another type throws
            // InvalidCastException.
            foreach (T item in objects)
            {
                try
                {
                    IList subDeleteObject = GetSubDelete(item);
                    SafeDelete(item);
                    if (subDeleteObject != null)
                    {
                        result.AddRange(subDeleteObject.Cast<object>());
                    }
                    result.Add(item);
                }
                catch (NotDeletableObjectException)
                {
                    // ErrorMessageDelete is empty unless a subclass sets it, so this may add a
                    // blank line.
                    messages.AppendLine(ErrorMessageDelete);
                }
            }
            message = messages.ToString();
            return result;
        }


        /// <summary>
        /// The IsDeletable check throws NotDeletableObjectException before any transaction opens;
        /// that is the only exception the list SafeDelete catches. Failures inside the transaction
        /// become BLLException.
        /// </summary>
        virtual public void Delete(BaseObject obj)
        {
            if (obj != null)
            {
                if (!IsDeletable(obj))
                    throw new NotDeletableObjectException(MSG_NOT_DELETABLE);

                _log.DebugFormat("Delete object type {0}, id {1}", obj.GetType().Name, obj.Id);

                try
                {
                    if (_home.CurrentTransaction != null)
                        DeleteInternal(obj);
                    else
                    {
                        _home.BeginTransaction();
                        DeleteInternal(obj);
                        _home.CommitTransaction();
                    }
                }
                catch (Exception ex)
                {
                    _home.RollbackTransaction();

                    if (ex.Message.Contains(MSG_IO_DELETE_FAIL))
                    {
                        throw new BLLException("Ошибка удаления файла шаблона документа", ex);
                    }
                    else
                    {
                        throw new BLLException("Error deleting object", ex);
                    }
                }
            }
            else
            {
                _log.Warn("Try to delete null object");
            }
        }


        /// <summary>
        /// PreDelete always runs. Session.Delete runs only for objects with a non-empty Id, because
        /// IsUnsaved is true when Id is Guid.Empty.
        /// </summary>
        protected void DeleteInternal(BaseObject obj)
        {
            PreDelete(obj);

            if (!obj.IsUnsaved)
                Session.Delete(obj);
        }

        protected virtual void PreDelete(BaseObject obj)
        {
        }


        /// <summary>
        /// Base version returns null, which SafeDelete treats as no dependent objects.
        /// </summary>
        virtual public IList GetSubDelete(BaseObject obj)
        {
            return null;
        }
        
        protected virtual bool IsDeletable(BaseObject obj)
        {
            return true;
        }
    }
}
