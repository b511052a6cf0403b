/*
 * Deletes the financial analysis of the selected procedure after a yes/no confirmation, then
 * navigates back to the financial-analysis list. The command is enabled only while the sender
 * carries an SFinAnaliz state.
 */
using System;
using System.Windows;
using System.Windows.Input;
using log4net;

using GALRIRIX.BLL;
using GALRIRIX.UIBase;
using GALRIRIX.UIKernel;

namespace GALRIRIX.ZALTARIX.UI
{
    //Команда удаления выделенной процедуры
    public class CmdDeleteFA : MainCommand
    {
        public CmdDeleteFA()
            : base("Удалить данные", "CmdDeleteFA", typeof(PFinAnaliz))
        {
        }

        public override void CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var stateFinAnaliz = MyState<SFinAnaliz>(sender);
            e.CanExecute = stateFinAnaliz != null;
        }

        public override void Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Answering no leaves everything unchanged; the state is looked up only after the user
            // agrees.
            if (Alert.YesNo(null, "При выполнении этой операции будут удалены все внесенные показатели финансового анализа по выбранной процедуре." + Environment.NewLine + "Вы действительно хотите удалить данные финансового анализа?"))
            {
                var state = MyState<SFinAnaliz>(sender);
                Home.Instance.FinAnalizFacade.SafeDelete(state.ObjectForEdit);
           
                // The target page goes into the shared GoPage.Context and Execute is called with
                // null arguments, so the context has to be set first.
                MainCommands.GoPage.Context = new CmdGoPageContext(Navigation.PFinAnalysisList, null);
                MainCommands.GoPage.Execute(null, null);
            }
        }
    }
}
