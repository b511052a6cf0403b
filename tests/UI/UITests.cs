using System;
using System.IO;
using System.Linq;
using GALRIRIX.BLL;
using GALRIRIX.UIBase;
using GALRIRIX.ZALTARIX.UI;
using GALRIRIX.ZALTARIX.UI.Dialog;
using Xunit;
using UserSettings = GALRIRIX.ZALTARIX.UI.Properties.Settings;

namespace GALRIRIX.Tests.UI
{
    // The screens are WPF and can't run under Mono: these tests go through the code below them that the
    // screens call. The states that hold WPF types (the analysis card, the factor card, the settings page)
    // can't be loaded here; their parts that hold none (break-even, conclusions) are tested as the card
    // builds them.
    public class UITests
    {
        [Fact]
        public void EveryScreenOfTheNavigationOpensAPageCompiledInTheUIAssembly()
        {
            var nodes = new[]
            {
                Navigation.PFinAnalysisList, Navigation.FinAnalizCard, Navigation.FactorValues, Navigation.FactorCard,
                Navigation.FinSettings, Navigation.Deptors, Navigation.DeptorCard, Navigation.Config
            };
            var assembly = typeof(Navigation).Assembly;
            var compiled = new System.Collections.Generic.List<string>();
            using (var reader = new System.Resources.ResourceReader(assembly.GetManifestResourceStream("GALRIRIX.ZALTARIX.UI.g.resources")))
            {
                var entries = reader.GetEnumerator();
                while (entries.MoveNext())
                    compiled.Add((string)entries.Key);
            }

            foreach (var node in nodes)
            {
                string uri = node.PageUri.OriginalString;
                Assert.StartsWith("/GALRIRIX.ZALTARIX.UI;component/", uri);
                string baml = uri.Substring(uri.IndexOf(";component/") + 11).ToLowerInvariant().Replace(".xaml", ".baml");
                Assert.Contains(baml, compiled);
            }
            Assert.Same(Navigation.SFinAnalyze, Navigation.FinAnalizCard.Section);
            Assert.Equal("Config", Navigation.GetByNode(Navigation.Config));
        }

        [Fact]
        public void TrialReminderJobCarriesTheNameTheSchedulerGivesAWindowThread()
        {
            // The scheduler runs a job on an STA thread, as the reminder window needs, only when its
            // ToString is this name (see SchedulerTests).
            Assert.Equal("GALRIRIX.ZALTARIX.UI.Dialog.TrialReminderJob", new TrialReminderJob().ToString());
        }

        [Fact]
        public void UserSettingsAreKeptInTheSettingsFileAndReadBackByANewInstance()
        {
            string dir = Path.Combine(Path.GetTempPath(), "ui-settings-" + Guid.NewGuid().ToString("N"));
            string savedAppData = Environment.GetEnvironmentVariable("APPDATA");
            Environment.SetEnvironmentVariable("APPDATA", dir);
            SettingsProvider.Initialize("Northsoft\\FA");
            try
            {
                var settings = new UserSettings();
                Assert.False(settings.USE_PROXY);
                Assert.Equal(string.Empty, settings.PROXY_ADDRESS);

                // What the internet connection dialog and the registration request write.
                settings.USE_PROXY = true;
                settings.PROXY_ADDRESS = "127.0.0.1";
                settings.PROXY_PORT = "3128";
                settings.USER_REQUEST_SENT = true;
                settings.Save();

                var reread = new UserSettings();
                Assert.True(reread.USE_PROXY);
                Assert.Equal("127.0.0.1", reread.PROXY_ADDRESS);
                Assert.Equal("3128", reread.PROXY_PORT);
                Assert.True(reread.USER_REQUEST_SENT);
                // A setting never saved keeps its default.
                Assert.True(reread.IS_BACKGROUND_UPDATE);
                Assert.True(File.Exists(Path.Combine(dir, "Northsoft", "FA", "user.config")));
            }
            finally
            {
                Environment.SetEnvironmentVariable("APPDATA", savedAppData);
                SettingsProvider.Initialize(string.Empty);
                if (Directory.Exists(dir))
                    Directory.Delete(dir, true);
            }
        }

        private static CFinAnalysis AnalysisWithNoAnswers()
        {
            return new CFinAnalysis { Outputs = FinAnalysisOutputs_Serializer.Serialize(new FinAnalysisOutputs()) };
        }

        [Fact]
        public void FirstConclusionFollowsTheAnswerUntilTheUserWritesTheirOwnText()
        {
            CFinAnalysis fa = AnalysisWithNoAnswers();
            var state = new SConclusionOne { ObjectForEdit = fa };

            // Unanswered, the step opens with no conclusion.
            Assert.Equal(string.Empty, state.FOutput1);
            state.AvailablePayment = FYesNo.No;
            Assert.Equal("Cделать вывод о невозможности восстановления платежеспособности Должника", state.FOutput1);
            Assert.Equal(FYesNo.No, FinAnalysisOutputs_Serializer.DeSerialize(fa.Outputs).AvailablePayment);

            // Typing in the conclusion box marks the answer as the user's own variant (conclusionone.xaml.cs).
            state.AvailablePayment = FYesNo.YourVariant;
            state.FOutput1 = "Платежеспособность восстановить нельзя";

            Assert.Equal("Платежеспособность восстановить нельзя", state.FOutput1);
            Assert.Equal("Платежеспособность восстановить нельзя", FinAnalysisOutputs_Serializer.DeSerialize(fa.Outputs).FinAnalysisOutput1);
        }

        [Fact]
        public void SecondConclusionStartsWithExternalControlAndFollowsTheChosenProcedure()
        {
            CFinAnalysis fa = AnalysisWithNoAnswers();
            var state = new SConclusionTwo { ObjectForEdit = fa };

            Assert.Equal(FRecoveryProcedure.ExternalControl, state.RecoveryProcedure);
            Assert.Equal("Ввести в отношении Должника процедуру внешнего управления на основании данного документа", state.FOutput2);

            state.RecoveryProcedure = FRecoveryProcedure.FinancialRecovery;
            Assert.Equal("Ввести в отношении Должника процедуру финансового оздоровления на основании данного документа", state.FOutput2);
            Assert.Equal(FRecoveryProcedure.FinancialRecovery, FinAnalysisOutputs_Serializer.DeSerialize(fa.Outputs).RecoveryProcedure);
        }
    }
}
