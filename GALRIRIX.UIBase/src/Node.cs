using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace GALRIRIX.UIBase
{
    /// <summary>
    /// A screen: the page XAML at a path of a module, within its section. The page is compiled at that
    /// path (linked there in the project) in the assembly that declares the node, so PageUri is the
    /// relative pack URI of that path in that assembly.
    /// </summary>
    public class Node
    {
        private readonly string _assemblyName;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Node(string module, string path)
        {
            ModName = module;
            PagePath = path;
            _assemblyName = Assembly.GetCallingAssembly().GetName().Name;
        }

        public string ModName { get; private set; }

        public string PagePath { get; private set; }

        public Section Section { get; internal set; }

        public Uri PageUri
        {
            get { return new Uri(string.Format("/{0};component/{1}.xaml", _assemblyName, PagePath), UriKind.Relative); }
        }
    }

    /// <summary>
    /// A section of the program: a group of screens, opened at its first node. IsCurrent marks the
    /// section shown now.
    /// </summary>
    public class Section : INotifyPropertyChanged
    {
        private readonly Node[] _nodes;
        private bool _isCurrent;

        public Section(params Node[] nodes)
        {
            _nodes = nodes;
            foreach (Node node in nodes)
            {
                node.Section = this;
            }
        }

        public Node DefaultNode
        {
            get { return _nodes.Length > 0 ? _nodes[0] : null; }
        }

        public string ModName
        {
            get { return DefaultNode == null ? null : DefaultNode.ModName; }
        }

        public bool IsCurrent
        {
            get { return _isCurrent; }
            set
            {
                _isCurrent = value;
                OnPropertyChanged("IsCurrent");
            }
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
