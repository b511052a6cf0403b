using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Documents;
using GALRIRIX.BLL;


namespace GALRIRIX.ZALTARIX.UI
{
    /// <summary>
    /// Шаблоны для карточки конфигурации.
    /// Три шаблона, в зависимости от статуса приложениия.
    /// </summary>
    public class InfoTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Returns the card template for SConfig items and null for anything else, so other items
        /// fall back to default template lookup.
        /// </summary>
        public override DataTemplate SelectTemplate(Object item, DependencyObject container)
        {
            if (item as SConfig != null)
            {
                string tpl = (Home.Instance.HasValidLicence) ? ("ConfigRegisterTpl") : ("ConfigInfoTpl");
                // The demo product type takes precedence over the licence check, so a demo build
                // always shows the trial template.
                if (Home.PROGRAM_TYPE == PRODUCT_TYPES.TRIAL) 
                { tpl = "ConfigTrialTpl"; }
                // The container is the presenter of the template, which finds the template among
                // the page resources.
                return ((FrameworkElement)container).FindResource(tpl) as DataTemplate;
            }
            return null;
        }
    }
}
