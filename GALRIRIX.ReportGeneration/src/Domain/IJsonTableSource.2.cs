using System.Collections.Generic;
using GALRIRIX.ReportGeneration.Domain;


namespace GALRIRIX.ReportGeneration.Domain
{
    public interface IJsonTableSource
    {
        /// <summary>
        /// Converts the balances into a JsonTable using the given table properties.
        /// </summary>
        JsonTable ToJsonTable(IList<PrimaryBalanse> balances, TableOfBalance props, bool IsSimplified);
    }
}
