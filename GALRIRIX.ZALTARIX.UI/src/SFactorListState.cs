/*
 * Screen state holding a private list of complex factor descriptions.
 */
using System.Collections.Generic;
using GALRIRIX.BLL;
using GALRIRIX.UIBase;
using System.Windows;

namespace GALRIRIX.ZALTARIX.UI
{
    public class SFactorListState : SBaseState
    {
        List<ComplexFactorInfo> Factors { get; set; }
    }
}
