using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace GALRIRIX.Tests.UIImport
{
    // The program reads the addresses of the web data service (MimelioUrl) and of the datamart (DataMartUrl) from its
    // App.config, loaded once for the process. A job that needs them runs in an application domain of its own, on the
    // test's folder, with the test assembly's configuration plus those settings.
    sealed class ConfiguredDomain : IDisposable
    {
        readonly AppDomain _domain;

        /// <param name="settings">key, value, key, value...</param>
        public ConfiguredDomain(string folder, params string[] settings)
        {
            string own = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
            XDocument config = File.Exists(own) ? XDocument.Load(own) : new XDocument(new XElement("configuration"));
            XElement appSettings = config.Root.Element("appSettings");
            if (appSettings == null)
                config.Root.Add(appSettings = new XElement("appSettings"));
            for (int i = 0; i < settings.Length; i += 2)
            {
                appSettings.Elements("add").Where(e => (string)e.Attribute("key") == settings[i]).Remove();
                appSettings.Add(new XElement("add", new XAttribute("key", settings[i]), new XAttribute("value", settings[i + 1])));
            }
            string file = Path.Combine(folder, "app-" + Guid.NewGuid().ToString("N") + ".config");
            config.Save(file);
            _domain = AppDomain.CreateDomain("configured", null,
                new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = file });
        }

        public T Create<T>() where T : MarshalByRefObject
        {
            return (T)_domain.CreateInstanceAndUnwrap(typeof(T).Assembly.FullName, typeof(T).FullName);
        }

        public void Dispose()
        {
            AppDomain.Unload(_domain);
        }
    }
}
