/*
 * Holds the window layout settings that ConfigHost keeps and that AppDataConfigStorage writes as
 * XML: one main-window layout, a layout per dialog task and a layout per lookup name. Each layout
 * class copies its stored bounds onto a Window in Restore and takes them back from RestoreBounds
 * in Save. ConfigHost keeps dialog and lookup layouts in two Hashtables and exposes them through
 * HashProxy fields, which present them to the serializer as collections of DictionaryEntry. The
 * Pop methods create and store a default layout the first time a key is requested.
 */
using System;
using System.Collections;
using System.Xml.Serialization;
using System.Windows;

namespace GALRIRIX.UIBase
{
	[Serializable]
	public class ConfigLayoutBase
	{
		[XmlIgnore]
		protected bool _isDefault;
		public bool IsMaximized;
		public Rect Location;
		public double MinWidth;
		public double MinHeight;

		/// <summary>
		/// True only after RestoreDefaults has run on this instance; the backing field is not
		/// public, so it is not written to XML and a layout read back from file reports false.
		/// </summary>
		public bool IsDefault
		{
			get { return _isDefault; }
		}

		public virtual void RestoreDefaults() { }

		/// <summary>
		/// Applies the stored minimum size and the saved position and size; the window's startup
		/// location decides whether Left and Top take effect.
		/// </summary>
		protected void RestoreSizes(Window w)
		{
			w.MinWidth = this.MinWidth;
			w.MinHeight = this.MinHeight;
			w.Left = this.Location.Left;
			w.Top = this.Location.Top;
			w.Width = this.Location.Width;
			w.Height = this.Location.Height;
		}
	}
	[Serializable]
	public class ConfigLayoutMain : ConfigLayoutBase
	{
		public double Splitter = 200;

		public override void RestoreDefaults()
		{
			IsMaximized = false;
			MinWidth = 1200;
			MinHeight = 700;
			_isDefault = true;
			Splitter = 200;
		}

		public void Restore(Window w)
		{
			// A layout that has just been reset is centered on screen; otherwise Manual placement
			// makes WPF use the Left and Top set by RestoreSizes.
			w.WindowStartupLocation = IsDefault ? WindowStartupLocation.CenterScreen : WindowStartupLocation.Manual;
			RestoreSizes(w);
			// The state is set after the sizes, so a maximized window returns to the saved bounds
			// when it is restored.
			w.WindowState = (IsMaximized) ? WindowState.Maximized : WindowState.Normal;
		}

		public void Save(Window w)
		{
			// RestoreBounds gives the normal-state rectangle even while the window is maximized,
			// so un-maximizing after the next start returns to the size the user last had.
			Location = w.RestoreBounds;
			IsMaximized = w.WindowState == WindowState.Maximized;
		}
	}

	[Serializable]
	public class ConfigLayoutDialog : ConfigLayoutBase
	{
		public string Task;

		public ConfigLayoutDialog() { }

		/// <summary>
		/// Used when no layout is stored for a task; the parameterless constructor is the one
		/// XmlSerializer calls.
		/// </summary>
		public ConfigLayoutDialog(string task)
		{
			this.Task = task;
			RestoreDefaults();
		}

		public void Restore(Window w)
		{
			// Dialogs are centered on their owner whatever position is stored.
			w.WindowStartupLocation = WindowStartupLocation.CenterOwner;
			RestoreSizes(w);
		}

		public void Save(Window w)
		{
			Location = w.RestoreBounds;
		}

		public override void RestoreDefaults()
		{
			MinWidth = 650;
			MinHeight = 430;
			_isDefault = true;
		}
	}

	[Serializable]
	public class ConfigLayoutLookup : ConfigLayoutBase
	{
		public string Name;

		public ConfigLayoutLookup() { }

		public ConfigLayoutLookup(string name)
		{
			this.Name = name;
			RestoreDefaults();
		}

		/// <summary>
		/// No startup location is set here, so the Window's own setting decides whether the saved
		/// Left and Top are used.
		/// </summary>
		public void Restore(Window w)
		{
			RestoreSizes(w);
		}

		public void Save(Window w)
		{
			Location = w.RestoreBounds;
		}

		public override void RestoreDefaults()
		{
			MinWidth = 400;
			MinHeight = 300;
			_isDefault = true;
		}
	}

	[Serializable]
	public class ConfigGridHost
	{
		private bool _isGroupExpanded;
		/// <summary>
		/// Starts true and turns false on the first IsGroupExpanded assignment, including one made
		/// during XML deserialization, even if the same value is assigned.
		/// </summary>
		private bool _isDefault = true;

		public bool IsDefault
		{
			get { return _isDefault; }
		}

		public bool IsGroupExpanded
		{
			get { return _isGroupExpanded; }
			set
			{
				_isGroupExpanded = value;
				_isDefault = false;
			}
		}

		public SerializableDictionary<string, bool> StateGroups
		{
			get;
			set;
		}

		public ConfigGridHost()
		{
			// Assigned to the field, not the property, so IsDefault stays true.
			_isGroupExpanded = true; // группированная сетка по умолчанию
		}
	}

	/// <summary>
	/// XmlInclude names the types that can appear in the object-typed fields and the HashProxy
	/// entries, so the serializer can write and read them.
	/// </summary>
	[Serializable, XmlInclude(typeof(ConfigLayoutDialog)), XmlInclude(typeof(ConfigLayoutLookup))
	, XmlInclude(typeof(ConfigGridHost)), XmlInclude(typeof(SerializableDictionary<string, bool>))]
	public class ConfigHost
	{
		public ConfigLayoutMain WMain = new ConfigLayoutMain();
		[XmlIgnore]
		private Hashtable _index = new Hashtable();
		/// <summary>
		/// Maps a lookup name to a ConfigLayoutLookup.
		/// </summary>
		private Hashtable _indexLookup = new Hashtable();
		public HashProxy WDialogs;
		public HashProxy WLookups;
		public object DocFilter;
		public object ActiveArgs;
		public string ActiveNode = string.Empty;
		public int VersionMajor = 1;
		public int VersionMinor = 1;

		public ConfigHost()
		{
			// The proxies wrap these same tables, so entries added through WDialogs.Add or
			// WLookups.Add are what PopLayoutCfg and PopLookupCfg find.
			WDialogs = new HashProxy(_index);
			WLookups = new HashProxy(_indexLookup);
		}

		public void PushLayoutCfg(string task, ConfigLayoutDialog cfg)
		{
			_index[task] = cfg;
		}

		public void PushLookupCfg(string task, ConfigLayoutLookup cfg)
		{
			_indexLookup[task] = cfg;
		}

		public ConfigLayoutDialog PopLayoutCfg(string task)
		{
			// A missing key and a null entry are treated alike; the new default is stored, so
			// later calls return the same instance.
			if (_index.ContainsKey(task) == false || _index[task] == null)
				CreateDefaultConfig(task);
			return _index[task] as ConfigLayoutDialog;
		}

		public ConfigLayoutLookup PopLookupCfg(string task, double default_width, double default_height)
		{
			// default_width and default_height size the new layout, which is placed at 0,0 by
			// Rect(Size).
			if (_indexLookup.ContainsKey(task) == false || _indexLookup[task] == null)
				CreateDefaultLookup(task, default_width, default_height);
			return _indexLookup[task] as ConfigLayoutLookup;
		}

		public void RestoreDefaults()
		{
			VersionMajor = 1;
			VersionMinor = 1;
			WMain.RestoreDefaults();

			// The keys are copied into an ArrayList first because CreateDefaultConfig writes into
			// _index while the keys are being walked; lookup layouts are left as they are.
			foreach (string task in new ArrayList(this._index.Keys))
				CreateDefaultConfig(task);
		}

		public void PostDeSerialization()
		{
		}

		private void CreateDefaultConfig(string task)
		{
			PushLayoutCfg(task, new ConfigLayoutDialog(task));
		}

		private void CreateDefaultLookup(string task, double default_width, double default_height)
		{
			PushLookupCfg(task, new ConfigLayoutLookup(task) { Location = new Rect(new Size(default_width, default_height)) });
		}
	}
}
