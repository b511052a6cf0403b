/*
 * Converts one category item from the datamart XML model into a MassObjectModel. PrepareForFA
 * tests the runtime type of the item and applies a separate field mapping for objects, receivables
 * and property held by third parties. Every result is marked as coming from the datamart and as
 * not excluded.
 */
using GALRIRIX.FA.Interop.Services.Datamart.Model;
using GALRIRIX.FA.Interop.Services.Master.Models;
using System;


namespace GALRIRIX.FA.Interop.Services.Datamart
{
    /// <summary>
    /// Обертка над данными ВитриныДанных с целью приведения к согласованному 
    /// для использования в конкурсной массе формату данных
    /// </summary>
    public class DatamartMassObjectAdapter
    {
        /// <summary>
        /// The type tests run in order, starting with Объект. Any other IЭлементКатегории
        /// implementation falls through to null, so callers must check the result.
        /// </summary>
        public MassObjectModel PrepareForFA<T>(T item) where T : IЭлементКатегории
        {
            if(item is Объект)
            {
                var vitrinaObject = item as Объект;

                // Objects keep their own ID as GroupID and take the pledge flag, quantity, unit
                // and subgroup from the source. Стоимость, Залог and Количество must be non-null,
                // or the member access throws.
                return new MassObjectModel()
                {
                    GroupID = vitrinaObject.ID_Объекта,
                    Name = vitrinaObject.Наименование,
                    PriceBalance = vitrinaObject.Стоимость.Первоначальная,
                    PricePermanent = vitrinaObject.Стоимость.Остаточная,
                    PriceEstimation = vitrinaObject.Стоимость.Оценочная,
                    Exclude = false,
                    Mortagee = vitrinaObject.Залог.Объект_залога,
                    Quantity = vitrinaObject.Количество.Единиц,
                    Unit = vitrinaObject.Количество.Мера,
                    Gname = vitrinaObject.Подгруппа,
                    FromDatamart = true
                };
            }
            else if (item is Задолженность)
            {
                var vitrinaObject = item as Задолженность;

                // Receivables get an empty GroupID, a fixed quantity of one piece and a fixed
                // group name. The name embeds the original amount and the debtor name, so Дебитор
                // must be non-null. For example, an amount of 1500 owed by debtor X gives
                // "Задолженность 1500 рублей от X".
                return new MassObjectModel()
                {
                    GroupID = Guid.Empty,
                    Name = string.Format("Задолженность {0} рублей от {1}", vitrinaObject.Сумма_задолженности, vitrinaObject.Дебитор.Наименование),
                    PriceBalance = vitrinaObject.Сумма_задолженности,
                    PricePermanent = vitrinaObject.Сумма_задолженности_текущая,
                    PriceEstimation = vitrinaObject.Оценочная_стоимость,
                    Exclude = false,
                    Mortagee = false,
                    Quantity = 1,
                    Unit = "шт.",
                    Gname = "Дебиторская задолженность",
                    FromDatamart = true
                };
            }
            else if (item is Имущество)
            {
                var vitrinaObject = item as Имущество;

                // Property held by third parties also gets an empty GroupID, one piece and no
                // pledge. Its three prices come from Стоимость, which must be non-null.
                return new MassObjectModel()
                {
                    GroupID = Guid.Empty,
                    Name = vitrinaObject.Наименование,
                    PriceBalance = vitrinaObject.Стоимость.Первоначальная,
                    PricePermanent = vitrinaObject.Стоимость.Остаточная,
                    PriceEstimation = vitrinaObject.Стоимость.Оценочная,
                    Exclude = false,
                    Mortagee = false,
                    Quantity = 1,
                    Unit = "шт.",
                    Gname = "Имущество должника, находящееся у третьих лиц",
                    FromDatamart = true
                };
            }

            return null;
        }
    }
}
