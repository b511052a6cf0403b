/*
 * Provides a BackgroundWorker base for loaders that carries import arguments, a list of loader
 * messages, an INN and a progress value kept as a double. Init must run before UpdateReport: it
 * stores the arguments and turns on progress reporting, and without that ReportProgress throws
 * InvalidOperationException.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using System.Security.Cryptography;
using System.Web.Script.Serialization;
using log4net;
using GALRIRIX.FA.Interop.Services.Loaders;
using GALRIRIX.FA.Interop.Services.Master.Models;
using GALRIRIX.FA.Interop.Services.Rosstat;

namespace GALRIRIX.FA.Interop.Services.Loaders {
	public class BaseLoader : BackgroundWorker {

		protected ILog ag = LogManager.GetLogger(typeof(BaseLoader));

		private double _progressExact = 0;
		private double _step = 100;
		protected JavaScriptSerializer Serializer { get; set; }
		private List<LoaderMessage> _messages = new List<LoaderMessage>();
		private ImportArgs _args;

		private JavaScriptSerializer
		_ser = new JavaScriptSerializer() { MaxJsonLength = int.MaxValue };

		public BaseLoader() {
			Serializer = new JavaScriptSerializer() { MaxJsonLength = Int32.MaxValue };
        }

		protected double ProgressExact
		{
			get
			{
				return _progressExact;
			}
			set
			{
				_progressExact = value;
			}
		}

		protected double Step
		{
			get { return _step; }
			set { _step = value; }
		}

		/// <summary>
		/// Rounds the exact progress with Math.Round's default round-half-to-even rule, so 12.5
		/// gives 12 and 13.5 gives 14.
		/// </summary>
		protected int CurrentProgress
		{
			get { return (int)Math.Round(_progressExact); }
		}

		public string Inn { get; set; }

		public List<LoaderMessage> Messages
		{
			get { return _messages; }
			set { _messages = value; }
		}

		protected ImportArgs Args
		{
			get { return _args; }
		}

		/// <summary>
		/// False both when Messages has been set to null and when the list is empty.
		/// </summary>
		public bool isMessageExists
		{
			get
			{
				return Messages != null && Messages.Count > 0;
			}
		}

		public virtual void Init(ImportArgs args)
		{
			_args = args;
			WorkerReportsProgress = true;
		}

		/// <summary>
		/// Logs the message first, then raises ProgressChanged with the same text as its user
		/// state.
		/// </summary>
		protected void UpdateReport(int progress, string message) {
			ag.Info(message);
			ReportProgress(progress, message);
		}
	}

	public class LoaderMessage {
		public string Date { get; set; }
		public string Title { get; set; }
		public string Description { get; set; }
	}
}
