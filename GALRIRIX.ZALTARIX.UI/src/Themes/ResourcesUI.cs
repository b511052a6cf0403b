/*
 * BAImages holds image key strings, such as the ImgCalc key; ResourcesUI and Resources declare no
 * members.
 */
using System.Windows;
using System.Windows.Markup;
using GALRIRIX.UIBase;
using GALRIRIX.UIKernel;
using System.Windows.Controls;
using GALRIRIX.BLL;

namespace GALRIRIX.ZALTARIX.UI.Themes
{
    public class ResourcesUI
    {
    }

    public class Resources
    {
    }

    public class BAImages
    {
        public const string ImgCalc = "ImgCalc";
    	public const string ImgPropCard = "ImgPropCard";
    }
}
