using System;
using System.Configuration;
using System.IO;
using System.Text;
using System.Windows;
using System.Xml.Serialization;
using GALRIRIX.UIBase;
using Xunit;

namespace GALRIRIX.Tests.UIBase
{
    // AppConfig, AppDataConfigStorage and ConfigGrid hold WPF-typed members (XmlLanguage, DataTemplate,
    // a VGridBase delegate), so under Mono their types do not load. These tests write and read the same
    // objects with the same XmlSerializer set-up and file encoding those classes use.
    public class UIBaseTests
    {
        // User settings as GALRIRIX.ZALTARIX.UI's Properties.Settings declares them: roaming, kept by UIBase's provider.
        class UserSettings : ApplicationSettingsBase
        {
            [UserScopedSetting, DefaultSettingValue(""), SettingsProvider(typeof(GALRIRIX.UIBase.SettingsProvider))]
            [SettingsManageability(SettingsManageability.Roaming)]
            public string DBPATH
            {
                get { return (string)this["DBPATH"]; }
                set { this["DBPATH"] = value; }
            }

            [UserScopedSetting, DefaultSettingValue("True"), SettingsProvider(typeof(GALRIRIX.UIBase.SettingsProvider))]
            public bool IS_BACKGROUND_UPDATE
            {
                get { return (bool)this["IS_BACKGROUND_UPDATE"]; }
                set { this["IS_BACKGROUND_UPDATE"] = value; }
            }
        }

        static string TempDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "uibase-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        [Fact]
        public void SettingsProviderKeepsUserSettingsInAppDataAcrossInstances()
        {
            string appData = TempDir();
            string oldAppData = Environment.GetEnvironmentVariable("APPDATA");
            Environment.SetEnvironmentVariable("APPDATA", appData);
            try
            {
                GALRIRIX.UIBase.SettingsProvider.Initialize("Northsoft\\FA");
                Assert.Equal(Path.Combine(Path.Combine(appData, "Northsoft\\FA"), "user.config"), GALRIRIX.UIBase.SettingsProvider.SettingsFileName);

                var first = new UserSettings();
                Assert.Equal("", first.DBPATH);              // nothing stored yet: the default
                first.DBPATH = @"C:\FA\fa.data";
                first.IS_BACKGROUND_UPDATE = false;
                first.Save();
                Assert.True(File.Exists(GALRIRIX.UIBase.SettingsProvider.SettingsFileName));

                var second = new UserSettings();
                Assert.Equal(@"C:\FA\fa.data", second.DBPATH);
                Assert.False(second.IS_BACKGROUND_UPDATE);

                second.DBPATH = "other";                      // saving one instance keeps the other's values
                second.Save();
                var third = new UserSettings();
                Assert.Equal("other", third.DBPATH);
                Assert.False(third.IS_BACKGROUND_UPDATE);
            }
            finally
            {
                Environment.SetEnvironmentVariable("APPDATA", oldAppData);
                Directory.Delete(appData, true);
            }
        }

        // As AppDataConfigStorage.Save/Load: XmlSerializer(type, knownTypes), Encoding.Default.
        static T SaveAndLoad<T>(T entity, string file, Type[] knownTypes)
        {
            var serializer = new XmlSerializer(typeof(T), knownTypes);
            using (var writer = new StreamWriter(file, false, Encoding.Default))
                serializer.Serialize(writer, entity);
            using (var reader = new StreamReader(file, Encoding.Default))
                return (T)new XmlSerializer(typeof(T), knownTypes).Deserialize(reader);
        }

        [Fact]
        public void HostConfigKeepsWindowLayoutLastPageAndItsArguments()
        {
            // The known types the program passes to AppConfig.ConfigureTypes (GALRIRIX.FA.App App.KNOWN_TYPES, less GALRIRIX.ZALTARIX.UI's).
            var knownTypes = new[] { typeof(ConfigHost), typeof(CardArgs), typeof(DependProcListArgs), typeof(FinAnalysisArgs) };
            string dir = TempDir();
            try
            {
                var host = new ConfigHost();
                host.RestoreDefaults();
                host.WMain.IsMaximized = true;
                host.WMain.Location = new Rect(10, 20, 1300, 800);
                host.WMain.Splitter = 250;
                host.PopLayoutCfg("VCreateFA").Location = new Rect(0, 0, 700, 500);
                host.PopLookupCfg("SGridLookup", 500, 350);
                host.ActiveNode = "DeptorCard";
                Guid id = Guid.NewGuid();
                host.ActiveArgs = new CardArgs(id);

                var loaded = SaveAndLoad(host, Path.Combine(dir, "ConfigHost.xml"), knownTypes);

                Assert.True(loaded.WMain.IsMaximized);
                Assert.Equal(new Rect(10, 20, 1300, 800), loaded.WMain.Location);
                Assert.Equal(250, loaded.WMain.Splitter);
                Assert.Equal(1200, loaded.WMain.MinWidth);
                Assert.Equal("DeptorCard", loaded.ActiveNode);
                Assert.Equal(id, Assert.IsType<CardArgs>(loaded.ActiveArgs).ObjectId);
                // Dialog and lookup layouts come back through the HashProxy lists, by their key.
                Assert.Equal(1, loaded.WDialogs.Count);
                Assert.Equal(new Rect(0, 0, 700, 500), loaded.PopLayoutCfg("VCreateFA").Location);
                Assert.Equal(new Rect(0, 0, 500, 350), loaded.PopLookupCfg("SGridLookup", 1, 1).Location);

                // Arguments of a list page keep the project they filter by.
                Guid project = Guid.NewGuid();
                host.ActiveArgs = new DependProcListArgs(project);
                // A dialog opened since the last save is saved with the others.
                host.PopLayoutCfg("VParty");
                loaded = SaveAndLoad(host, Path.Combine(dir, "ConfigHost.xml"), knownTypes);
                Assert.Equal(project, Assert.IsType<DependProcListArgs>(loaded.ActiveArgs).ProjectId);
                Assert.Equal(2, loaded.WDialogs.Count);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void GridConfigKeepsGroupStates()
        {
            // As ConfigGrid.SaveConfigHost/LoadConfigHost: the extra type is the serializable dictionary.
            var extra = new[] { typeof(SerializableDictionary<string, bool>) };
            string dir = TempDir();
            try
            {
                var grid = new ConfigGridHost
                {
                    IsGroupExpanded = false,
                    StateGroups = new SerializableDictionary<string, bool> { { "2023", true }, { "2023.Москва", false } }
                };
                var loaded = SaveAndLoad(grid, Path.Combine(dir, "PFinAnalysisList.xml"), extra);
                Assert.False(loaded.IsGroupExpanded);
                Assert.False(loaded.IsDefault);
                Assert.Equal(2, loaded.StateGroups.Count);
                Assert.True(loaded.StateGroups["2023"]);
                Assert.False(loaded.StateGroups["2023.Москва"]);

                // No groups saved: the empty list reads back empty and the members after it still read.
                var empty = new ConfigGridHost { StateGroups = new SerializableDictionary<string, bool>(), IsGroupExpanded = true };
                loaded = SaveAndLoad(empty, Path.Combine(dir, "Empty.xml"), extra);
                Assert.Empty(loaded.StateGroups);
                Assert.True(loaded.IsGroupExpanded);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
