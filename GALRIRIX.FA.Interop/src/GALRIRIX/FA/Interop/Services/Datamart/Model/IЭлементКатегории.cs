namespace GALRIRIX.FA.Interop.Services.Datamart.Model
{
    /// <summary>
    /// Элемент категории конкурсной массы Витрины: объект, дебиторская задолженность или имущество у третьих лиц
    /// </summary>
    public interface IЭлементКатегории
    {
    }
}
