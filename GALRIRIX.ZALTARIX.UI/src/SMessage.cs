/*
 * Holds a title and message text that are fixed at construction, plus a visibility and a
 * quarter-step flag that can change later; every property raises PropertyChanged when written.
 */
using System.ComponentModel;
using System.Windows;

namespace GALRIRIX.ZALTARIX.UI
{
	public class SMessage : INotifyPropertyChanged
	{
		private bool _IsFinAnalizeStepQuarter;
		public SMessage()
			: this(string.Empty, string.Empty)
		{ }

		private string _Title = string.Empty;
		private string _Message = string.Empty;
		/// <summary>
		/// Starts Collapsed, so a new message stays hidden until Visibility is set.
		/// </summary>
		private Visibility _Visibility = Visibility.Collapsed;


		/// <summary>
		/// Initialised with an empty handler so that OnPropertyChanged can raise the event without
		/// a null check.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged = (d, e) => { };

		public SMessage(string title, string message)
		{
			Title = title;
			Message = message;
		}

		public string Title
		{
			get
			{
				return _Title;
			}
			private set
			{
				_Title = value;
				OnPropertyChanged("Title");
			}
		}

		public string Message
		{
			get
			{
				return _Message;
			}
			private set
			{
				_Message = value;
				OnPropertyChanged("Message");
			}
		}

		public Visibility Visibility
		{
			get
			{
				return _Visibility;
			}
			set
			{
				_Visibility = value;
				OnPropertyChanged("Visibility");
			}
		}

		public bool IsFinAnalizeStepQuarter
		{
			get
			{
				return _IsFinAnalizeStepQuarter;
			}
			set
			{
				_IsFinAnalizeStepQuarter = value;
				OnPropertyChanged("IsFinAnalizeStepQuarter");
			}
		}

		public void OnPropertyChanged(string name)
		{
			PropertyChanged(this, new PropertyChangedEventArgs(name));
		}
	}
}
