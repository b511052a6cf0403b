/*
 * Picks the data template for a party. Any CParty item gets the DeptorGeneralTemplate resource,
 * looked up from the container, which is cast to TextElement. Any other item gets null.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using log4net;
using GALRIRIX.BLL;

namespace GALRIRIX.ZALTARIX.UI
{
	public class PartyGeneralDataTemplateSelector : DataTemplateSelector
	{
		private static ILog _log = LogManager.GetLogger(typeof(PartyGeneralDataTemplateSelector));

		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			var party = item as CParty;
			if (party == null) return null;
			const string tpl = "DeptorGeneralTemplate";
			_log.DebugFormat("Found tpl '{0}' ({1})", tpl, party.GetType().ToString());
            return (container as TextElement).FindResource(tpl) as DataTemplate;
		}
	}
}
