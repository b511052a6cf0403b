/*
 * Contract for turning a list of balances and table settings into a JSON table.
 */
using System.Collections.Generic;
using GALRIRIX.Tpl;

namespace GALRIRIX.ReportGeneration.Domain
{
    public interface IJsonTableSource
    {
        JsonTable ToJsonTable(IList<PrimaryBalanse> balances, TableOfBalance props, bool IsSimplified);
    }
}
