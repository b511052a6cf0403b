/*
 * A date picker that blanks the watermark of its text box each time it renders, finding the text
 * box in the control template and setting its non-public Watermark property by reflection.
 */
using System.Windows.Controls;
using System.Reflection;
using System.Windows.Controls.Primitives;

namespace GALRIRIX.UIBase.Controls
{
    public class FADatePicker : DatePicker
    {
        private DatePickerTextBox _DatePickerTB;
        protected override void OnRender(System.Windows.Media.DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            RemoveWatermark(); 
        }

        private DatePickerTextBox DatePickerTB
        {
            get
            {
                // A found text box is cached, but a null result is not, so the template search
                // repeats on later calls until the text box exists.
                return this._DatePickerTB ?? (this._DatePickerTB = this.Template.FindName("PART_TextBox", this) as DatePickerTextBox);
            }
        }

        private void RemoveWatermark()
        {
            this.SetWatermark(string.Empty);
        }

        private void SetWatermark(string watermark)
        {
            var propInfo = typeof(DatePickerTextBox).GetProperty("Watermark", BindingFlags.Instance | BindingFlags.NonPublic);
            // If either lookup fails, nothing is changed.
            if (propInfo != null &&  this.DatePickerTB != null)
            {
                propInfo.SetValue(this.DatePickerTB, watermark, null);
            }
        }
    }
}
