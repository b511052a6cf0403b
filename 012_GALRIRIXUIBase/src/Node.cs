using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;

namespace GALRIRIX.UIBase
{
    /// <summary>
    /// A screen: the page XAML at a path of a module, within its section. The module names the
    /// assembly the page was written for; PageUri is the relative pack URI of the place where the
    /// page XAML is really compiled, found among the compiled pages (BAML) of that assembly or of
    /// the assembly that declares the node.
    /// </summary>
    public class Node
    {
        private readonly Assembly _declaringAssembly;
        private Uri _pageUri;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Node(string module, string path)
        {
            ModName = module;
            PagePath = path;
            _declaringAssembly = Assembly.GetCallingAssembly();
        }

        public string ModName { get; private set; }

        public string PagePath { get; private set; }

        public Section Section { get; internal set; }

        public Uri PageUri
        {
            get
            {
                if (_pageUri == null)
                {
                    _pageUri = FindPageUri();
                }
                return _pageUri;
            }
        }

        /// <summary>
        /// The page compiled at the same path wins; else a page of the same file name in another
        /// folder; else the URI as the node gives it.
        /// </summary>
        private Uri FindPageUri()
        {
            string path = PagePath.Replace('\\', '/').TrimStart('/').ToLowerInvariant() + ".baml";
            string file = path.Substring(path.LastIndexOf('/') + 1);
            var assemblies = AppDomain.CurrentDomain.GetAssemblies().Where(a => a.GetName().Name == ModName)
                .Concat(new[] { _declaringAssembly }).Distinct().ToList();
            foreach (Assembly assembly in assemblies)
            {
                string found = CompiledPages(assembly).FirstOrDefault(p => p == path);
                if (found != null)
                {
                    return PackUri(assembly.GetName().Name, found);
                }
            }
            foreach (Assembly assembly in assemblies)
            {
                string found = CompiledPages(assembly).FirstOrDefault(p => p == file || p.EndsWith("/" + file));
                if (found != null)
                {
                    return PackUri(assembly.GetName().Name, found);
                }
            }
            return new Uri(string.Format("/{0};component/{1}.xaml", ModName, PagePath.TrimStart('/')), UriKind.Relative);
        }

        private static Uri PackUri(string assemblyName, string baml)
        {
            return new Uri(string.Format("/{0};component/{1}.xaml", assemblyName, baml.Substring(0, baml.Length - ".baml".Length)), UriKind.Relative);
        }

        /// <summary>
        /// Names of the compiled XAML resources (lower case, e.g. "src/pconfig.baml").
        /// </summary>
        private static string[] CompiledPages(Assembly assembly)
        {
            if (assembly.IsDynamic)
            {
                return new string[0];
            }
            using (var stream = assembly.GetManifestResourceStream(assembly.GetName().Name + ".g.resources"))
            {
                if (stream == null)
                {
                    return new string[0];
                }
                using (var reader = new ResourceReader(stream))
                {
                    var names = new System.Collections.Generic.List<string>();
                    IDictionaryEnumerator entries = reader.GetEnumerator();
                    while (entries.MoveNext())
                    {
                        string name = entries.Key as string;
                        if (name != null && name.EndsWith(".baml"))
                        {
                            names.Add(name);
                        }
                    }
                    return names.ToArray();
                }
            }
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
