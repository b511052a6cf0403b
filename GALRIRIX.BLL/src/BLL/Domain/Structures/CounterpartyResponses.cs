using System.Collections.Generic;

namespace GALRIRIX.BLL.Domain.Structures
{
    /// <summary>
    /// Признак ответа внешнего сервиса, по которому строится вывод анализа контрагентов
    /// </summary>
    public interface IUsedForCounterpartyAnalysisResponse
    {
    }

    /// <summary>
    /// Юридический адрес в ответах сервиса (поля не читаются программой)
    /// </summary>
    public class LegalAddress
    {
    }

    /// <summary>
    /// Найденные предприятия в ответе сервиса company (CompanyRequestParams.data)
    /// </summary>
    public class data
    {
        public int total { get; set; }
        public List<item> items { get; set; }
    }
}
