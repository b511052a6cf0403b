/*
 * Manages NHibernate sessions through one shared instance: a main session, a stack of edit
 * sessions and a separate messager session. All of them open from the factory passed to
 * InitSessionFactory, which must be set before any session opens. SessionCurrent returns the top
 * edit session if there is one, otherwise the main session, and real transactions begin on it.
 * Transactions nest by a counter, so only the outermost begin and the final commit touch the
 * database transaction. A commit closes the top edit session and reopens the main one, while a
 * rollback resets the counter to zero.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using log4net;
using NHibernate;

namespace GALRIRIX.BLL
{
    internal sealed class SessionFactory : IDisposable
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(SessionFactory));
        /// <summary>
        /// Static, so every session this class opens comes from the one factory that was set, and
        /// Dispose closes that factory.
        /// </summary>
        private static ISessionFactory _sessionFactory = null;
        private static SessionFactory _instance = null;

        public static SessionFactory Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new SessionFactory();
                return _instance;
            }
        }

        /// <summary>
        /// The nesting depth of BeginTransaction calls; RollbackTransaction sets it back to zero at
        /// any depth.
        /// </summary>
        public int TransactionCount { get; private set; }

        private ISession _sessionMain;
        private ITransaction _transaction;
        private ISession _messagerSession;

        /// <summary>
        /// Edit sessions nest, and the most recently opened one stays current until it is closed.
        /// </summary>
        private Stack _stackSessionEdit = new Stack();

        private SessionFactory()
        {
            TransactionCount = 0;
        }

        internal void InitSessionFactory(ISessionFactory factory)
        {
            _sessionFactory = factory;
        }

        internal void ReloadSession()
        {
            // Reloads whichever session SessionCurrent would return: the top edit session if there
            // is one, otherwise the main session.
            if (_stackSessionEdit.Count > 0)
                ReloadEditSession();
            else
                ReloadMainSession();
        }

        internal void OpenMainSession()
        {
            // Opens a session only when none is stored, so repeated calls keep the same main
            // session.
            if (_sessionMain == null)
            {
                _sessionMain = OpenSession();
                _log.Debug("Opened main session");
            }
        }

        internal void CloseMainSession()
        {
            CloseSession(_sessionMain);
            _sessionMain = null;
            _log.Debug("Main session closed");
        }

        internal void ReloadMainSession()
        {
            CloseMainSession();
            OpenMainSession();
        }

        internal void OpenEditSession()
        {
            ISession edit = OpenSession();
            _stackSessionEdit.Push(edit);
            _log.DebugFormat("Opened edit session, count edit sessions: {0}", _stackSessionEdit.Count);
        }

        public void ReloadEditSession()
        {
            CloseEditSession();
            OpenEditSession();
        }

        public void CloseEditSession()
        {
            if (_stackSessionEdit.Count > 0)
            {
                ISession edit = (ISession)_stackSessionEdit.Pop();
                CloseSession(edit);
                edit = null;
                _log.Debug("EditSession closed");
            }
        }

        public ISession OpenMessagerSession()
        {
            // Opens a new session on each call and stores it in the field; it never enters the
            // edit stack, so SessionCurrent never returns it.
            _messagerSession = Instance.OpenSession();
            _log.Debug("Open messager session");
            return _messagerSession;
        }

        public void CloseMessagerSession()
        {
            if (_messagerSession != null && _messagerSession.IsOpen)
                _messagerSession.Close();
        }

        public ISession SessionCurrent
        {
            get
            {
                if (_stackSessionEdit.Count > 0)
                    return (ISession)_stackSessionEdit.Peek();
                if (_sessionMain == null)
                    OpenMainSession();
                return _sessionMain;
            }
        }

        private void ClearSession(ISession session)
        {
            if (session != null)
                session.Clear();
        }

        private ISession OpenSession()
        {
            ISession session = _sessionFactory.OpenSession();
            // With FlushMode.Commit, NHibernate writes pending changes only when a transaction
            // commits or when Flush is called.
            session.FlushMode = FlushMode.Commit;
            return session;
        }

        private void CloseSession(ISession session)
        {
            // A null session is skipped silently, and one that is already closed only logs a
            // warning.
            if (session != null)
                if (session.IsOpen)
                {
                    session.Close();
                }
                else
                {
                    _log.Warn("Try to close not opened session");
                }
        }

        public ISession SessionMain
        {
            get
            {
                return _sessionMain;
            }
        }

        public ITransaction CurrentTransaction
        {
            get { return _transaction; }
        }

        public void BeginTransaction()
        {
            // Example: Begin, Begin, Commit, Commit starts one real transaction on the first Begin
            // and commits it on the second Commit, when the count is 1.
            if (TransactionCount == 0)
                BeginTransactionReal();
            TransactionCount++;
            _log.DebugFormat("Transaction count - {0}", TransactionCount);
        }

        private void BeginTransactionReal()
        {
            try
            {
                _log.Debug("Begin real transaction ...");
                _transaction = SessionCurrent.BeginTransaction();
            }
            catch (Exception exc)
            {
                BLLException.Throw("Begin transaction error", exc, _log);
            }
        }

        public void CommitTransaction()
        {
            if (TransactionCount == 1)
                CommitTransactionReal();
            TransactionCount--;
            _log.DebugFormat("Transaction count - {0}", TransactionCount);
        }

        private void CommitTransactionReal()
        {
            try
            {
                // A missing or already finished transaction is only warned about and is not
                // committed a second time.
                if (_transaction != null && !_transaction.WasCommitted && !_transaction.WasRolledBack)
                {
                    _log.Debug("Commit real transaction...");
                    _transaction.Commit();
                    _transaction = null;
                    // Pops the top edit session, if there is one, and replaces the main session
                    // with a freshly opened one.
                    CloseEditSession(true);
                }
                else
                {
                    _log.Warn("Try to commit null, commited or rolledback transaction");
                }
            }
            catch (Exception exc)
            {
                // The rollback resets the count to zero and the new exception propagates, so the
                // decrement in CommitTransaction never runs.
                RollbackTransaction();
                throw new BLLException("Commit transaction error", exc);
            }
        }

        public void RollbackTransaction()
        {
            ITransaction tran = _transaction;
            try
            {
                // The field and the counter are cleared before the rollback attempt, so even if
                // Rollback throws there is no current transaction and the count is zero.
                _transaction = null;
                TransactionCount = 0;
                if (tran != null && !tran.WasCommitted && !tran.WasRolledBack)
                {
                    _log.Debug("Rollback transaction");
                    tran.Rollback();
                    // Pops the top edit session but leaves the main session as it is.
                    CloseEditSession(false);
                }
                else
                {
                    _log.Warn("Try to rollback null, commited or rolledback transaction");
                }
            }
            catch (HibernateException e)
            {
                BLLException.Throw("Rollback transaction error", e, _log);
            }
        }

        private void CloseEditSession(bool renewmain)
        {
            if (_stackSessionEdit.Count > 0)
            {
                CloseEditSession();
                if (renewmain)
                    ReloadMainSession();
            }
        }

        public void Clear(Type persistentClass)
        {
            // Evicts the entries of that class from the factory's second-level cache.
            _sessionFactory.Evict(persistentClass);
        }

        public void Dispose()
        {
            // Closes the shared factory that was set by InitSessionFactory.
            _sessionFactory.Close();
        }
    }
}
