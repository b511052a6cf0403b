/*
 * Loads accounting balance data from one or more data export XML files into the current financial
 * analysis. After a successful load it refreshes the page, resets the conclusions display and
 * reports success; a failed load shows a warning instead.
 */
using System;
using System.Windows;
using System.Windows.Input;
using log4net;
using GALRIRIX.BLL;
using GALRIRIX.FA.Interop;
using GALRIRIX.UIBase;
using GALRIRIX.UIKernel;

namespace GALRIRIX.ZALTARIX.UI
{
    /// <summary>
    /// команда загрузки БУХГАЛТЕРСКИЙ БАЛАНС из xml файла
    /// </summary>
    public class CmdLoadBalanceFromXml : BaseCommand
    {
        public CmdLoadBalanceFromXml()
            : base("Загрузить баланс из XML", "CmdLoadBalanceFromXml", typeof(WMain))
        {
        }

        public override void CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var stateFinAnaliz = MainCommand.MyState<SFinAnaliz>(sender);
            e.CanExecute = stateFinAnaliz != null;
        }

        public override void Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The dialog starts in the user's Documents folder and offers only .xml files; a null
            // or empty result means the user cancelled, and nothing happens.
            var fileNames = FileDialogs.GetFileNamesForOpen(FileDialogTypes.Xml,
                "Файл выгрузки данных 1С (*.xml)|*.xml",
                Environment.GetFolderPath(Environment.SpecialFolder.Personal), true, null, null);
               
            if (fileNames != null && fileNames.Length > 0)
            {
                var stateFinAnaliz = MainCommand.MyState<SFinAnaliz>(sender);

                if (new XmlLoader(stateFinAnaliz.ObjectForEdit, fileNames).TryToLoad())
                {                    
                    //команда обновления
                    NavigationCommands.Refresh.Execute(null, null);

                    //Обновление элемента вывода
                    PFinAnaliz.CmdRefreshOuts.Context = new CmdFAContext(stateFinAnaliz.FactorState);
                    // Context is assigned before this direct Executed call, which passes null
                    // arguments. CmdRefreshOutputs, for one, reads its SFactorState only from
                    // Context and does nothing when it is missing.
                    PFinAnaliz.CmdRefreshOuts.Executed(null,null);
                    Alert.Info(null,"Данные успешно загружены");
                }
                else
                {
                    Alert.Warning(null, "В процессе загрузки данных произошла ошибка");
                }
            }
        }
    }
}
