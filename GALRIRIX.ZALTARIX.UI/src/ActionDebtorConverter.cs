/*
 * Radio-button converter for FActionDebtor values; adds nothing to the generic base.
 */
namespace GALRIRIX.ZALTARIX.UI
{
    public class ActionDebtorConverter : RadioButtonConverter<FActionDebtor>
    {
    }
}
