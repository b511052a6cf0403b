/*
 * Runs the program's shutdown work on a background thread: when built with isSaveConfig set, it
 * saves the host configuration through AppConfig, then logs success. Any exception is logged, and
 * if a window was supplied the error is shown to the user on that window's thread.
 */
using System;
using System.ComponentModel;
using System.Windows;
using log4net;
using GALRIRIX.BLL;
using GALRIRIX.UIBase;

namespace GALRIRIX.UIKernel
{
    /// <summary>
    /// Выполняет сохранение настроек программы при выходе
    /// </summary>
    public class ApplicationExitWorker : BackgroundWorker
    {
        private object _state = null;
        private Window _window = null;
        /// <summary>
        /// When false, DoWork skips saving and only logs success.
        /// </summary>
        private bool _isSaveConfig = false;
        private BaseHome _home = null;

        public ApplicationExitWorker(Window window, object state, BaseHome home, bool isSaveConfig)
        {
            _window = window;
            _state = state;
            _home = home;
            _isSaveConfig = isSaveConfig;

            // Называем функцию обработки фоновой работы
            this.DoWork += new DoWorkEventHandler(ConnectionWorker_DoWork);
        }

        // Поток фоновой работы
        void ConnectionWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                if (_isSaveConfig)
                {
                    _log.Info("Начинаю сохранять настройки программы...");
                    AppConfig.Instance.SaveHostConfig();
                }

                _log.Info("Процессы завершились УСПЕШНО ");
            }
            catch (Exception ex)
            {
                _log.Error("Процессы завершились c ОШИБКОЙ", ex);
                // Without a window there is nowhere to show the alert, so the error is only
                // logged.
                if (_window != null)
                {
                    // DoWork runs off the UI thread, so the alert must be marshalled to the
                    // window's dispatcher; Invoke blocks the worker until the alert returns.
                    _window.Dispatcher.Invoke(new Invoker(() =>
                    {
                        Alert.Error(ex);

                    }));
                }

            }
        }
        #region Статические методы и свойства

        private static readonly ILog _log = LogManager.GetLogger(typeof(ApplicationExitWorker));
        #endregion
    }
}
