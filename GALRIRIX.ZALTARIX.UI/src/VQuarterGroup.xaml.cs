/*
 * Shows one group of periods as a list of quarters, putting empty periods in front when the group
 * holds fewer than four, so that the first period lands in its quarter's position. The padded list
 * is built each time the data context changes to an IGrouping<int, CPeriod>.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using GALRIRIX.BLL;
using GALRIRIX.UIBase;

namespace GALRIRIX.ZALTARIX.UI
{
    /// <summary>
    /// Логика взаимодействия для VQuarterGroup.xaml
    /// </summary>
    public partial class VQuarterGroup : VBase
    {
        /// <summary>
        /// Конструктор.
        /// </summary>
        public VQuarterGroup()
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
        }

        private CPeriod GetEmptyPeriod(int quarter)
        {
            return new CPeriod();
        }

        private IEnumerable<CPeriod> GetEmptyPeriods(IEnumerable<CPeriod> periods)
        {
            List<CPeriod> result = new List<CPeriod>();

            CPeriod firstPeriod = periods.FirstOrDefault();
            // Example: if the first period falls in August, that is quarter 3, so i runs over 1
            // and 2 and two empty periods are made; Insert at i - 1 always appends, since the list
            // then holds i - 1 items.
            for (int i = 1; i < QuarterUtils.GetQuarter(firstPeriod.Date); i++)
            {
                result.Insert(i - 1, GetEmptyPeriod(i));
            }

            return result;
        }

        /// <summary>
        /// Обарботчик заполнения контекста данных.
        /// </summary>
        public void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            IGrouping<int, CPeriod> context = DataContext as IGrouping<int, CPeriod>;
            if (context == null)
                return;
            // A group of four is left to the XAML binding as it is; otherwise only the quarters
            // before the first period are filled, so any later gaps stay.
            if (context.Count() == 4)
                return;

            try
            {
                List<CPeriod> newSource = new List<CPeriod>();
                newSource.AddRange(GetEmptyPeriods(context));
                newSource.AddRange(context);
                lbQuarter.ItemsSource = newSource;
            }
            catch (Exception ex)
            {
                // On an error the list keeps its previous ItemsSource, and the exception is only
                // written to the console.
                Console.WriteLine(ex);
            }
        }
    }

}
