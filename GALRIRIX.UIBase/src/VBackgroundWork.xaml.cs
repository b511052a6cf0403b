/*
 * Runs a BackgroundWorker while showing its progress, a running text log and an estimate of the
 * time left. Start wires the worker's progress and completion events, then launches it. Progress
 * reports set the bar and append their UserState text to the log, and completion logs whether the
 * work was cancelled, failed or finished. A one-second timer, started in the constructor,
 * recomputes the remaining time from the elapsed time and the current percentage, and the log can
 * be saved to a text file after completion.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows.Threading;
using System.IO;
using Microsoft.Win32;

namespace GALRIRIX.UIBase
{
	/// <summary>
	/// A dialog that executes BackgroundWork
	/// </summary>
	public partial class VBackgroundWork : VBase
	{
		protected BackgroundWorker _worker;
		protected DispatcherTimer _timer;
		protected DateTime _started;

		public VBackgroundWork()
		{
			InitializeComponent();
			_timer = new DispatcherTimer();
			_timer.Tick += UpdateTime;
			_timer.Interval = new TimeSpan(0, 0, 1);
			_timer.Start();

		}

		public void Start(BackgroundWorker worker)
		{
			_worker = worker;
			_started = DateTime.Now;
			// Saving the log and focusing the log box stay off until RunWorkerCompleted turns them
			// back on.
			_btnSaveLog.IsEnabled = false;
			_details.Focusable = false;

			// Clears text left from an earlier run of this control.
			ReinitLog(); // для случая повтора

			//Ok, здесь задаем какие действия будут происходить в момент изменения прогресса 
			//и по окончании процесса
			_worker.ProgressChanged += delegate (object s, ProgressChangedEventArgs args)
			{
				// меняем значение прогрессбара на текущее
				_progressBar.Value = args.ProgressPercentage;

				_percent.Content = string.Format("{0}%", args.ProgressPercentage);

				// UserState is cast to string, so progress reports must carry a string or null.
				DoLog((string)args.UserState);
			};

			_worker.RunWorkerCompleted += delegate (object s, RunWorkerCompletedEventArgs args)
			{
				AppCursor.SetArrowWin(this);
				_details.Focusable = true;
				_btnSaveLog.IsEnabled = true;
				// The last reported percentage can be below 100, so completion sets the bar
				// explicitly.
				_progressBar.Value = 100; // не должен остаться меньше
				_info.Content = "Процесс завершен";
				if (args.Cancelled)
				{
					DoLog("Фоновый процесс отменен пользователем.");
				}
				else if (args.Error != null)
				{
					DoLog(string.Format("Обнаружена необработанная ошибка. {0}", args.Error.Message));
				}
				else
				{
					DoLog("Фоновый процесс завершен.");
				}
			};
			// The wait cursor is set back to an arrow in the completion handler.
			AppCursor.SetWaitWin(this);
			// запускаем фоновый процесс
			_worker.RunWorkerAsync();
		}

		private void DoLog(string m)
		{
			// для вывода текста в текстбокс необходимо использовать Dispachter (так как текстбокс в другом потоке)
			// пришлось создавать анонимную функцию
			Action InvokeDelegate = delegate ()
			{
				_details.AppendText(m + System.Environment.NewLine);
				_details.ScrollToEnd();
			};

			// BeginInvoke queues the append on the text box's dispatcher and returns at once, so
			// the caller is not blocked.
			_details.Dispatcher.BeginInvoke(DispatcherPriority.Background, InvokeDelegate);
		}

		private void ReinitLog()
		{
			_details.Text = string.Empty;
		}

		private void _btnSaveLog_Click(object sender, RoutedEventArgs e)
		{
			// The suggested file name carries the current time in the dd-MM-yy.HH.mm.ss pattern.
			string fileName = FileDialogs.GetFileNameForSave(FileDialogTypes.WinAPI
				, string.Format("log-{0}.txt", DateTime.Now.ToString("dd-MM-yy.HH.mm.ss"))
				, "Text files (*.txt)|*.txt|All files (*.*)|*.*", null, null, null, true);
			if (!string.IsNullOrEmpty(fileName))
			{
				using (StreamWriter stream = new StreamWriter(fileName, false, System.Text.Encoding.Default))
				{
					stream.Write(_details.Text);
				}
			}
		}

		private void UpdateTime(object sender, EventArgs e)
		{
			if (_worker != null && _worker.IsBusy)
			{
				// оценка оставшегося времени по доле выполненной работы
				TimeSpan elapsed = DateTime.Now - _started;
				// Remaining time is elapsed × (100 / percent − 1): for example, 30 s elapsed at
				// 25% gives 30 × 3 = 90 s; at 0% no estimate is made and 0 is shown.
				double restSeconds = _progressBar.Value > 0 ? elapsed.TotalSeconds * (100 / _progressBar.Value - 1) : 0;
				// Adding the seconds to DateTime.MinValue turns them into a time of day, so
				// ToLongTimeString prints 90 s as one minute thirty in the culture's time format.
				DateTime restTime = DateTime.MinValue.AddSeconds(restSeconds);
				Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Invoker(delegate
				{
					_info.Content = string.Format("Пожалуйста подождите, идет обработка (осталось {0})...", restTime.ToLongTimeString());
				}));
			}
		}
	}
}
