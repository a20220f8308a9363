using Suite.Module.Calibration.ViewModels.DataViewModels;
using System.Windows;
using System.Windows.Controls;

namespace Suite.Module.Calibration.Selectors
{
    /// <summary>
    /// Combines two styles and lets viewmodel select.
    /// </summary>
    public class CalibrationStyleSelector : StyleSelector
    {
        /// <summary>
        /// Gets or sets the style that is used when instrument is selected.
        /// </summary>
        public Style SelectedCalibrationStyle { get; set; }

        /// <summary>
        /// Gets or sets the style that is used when instrument is not selected.
        /// </summary>
        public Style CalibrationStyle { get; set; }

        /// <summary>
        /// Returns fitting style for "masterdetailview".
        /// </summary>
        /// <param name="item"> The data object for which to select the style. </param>
        /// <param name="container"> The data-bound object. </param>
        /// <returns> Returns a <see cref="T:System.Windows.Style"/> for the <paramref name="container"/>, or null. </returns>
        public override Style SelectStyle(object item, DependencyObject container)
        {
            // Items that are not calibration entries get no style from this selector.
            ICalibrationDataViewModel dataContext = item as ICalibrationDataViewModel;
            if (dataContext == null)
            {
                return null;
            }

            // The style is chosen only when the container is styled, so a later change to
            // IsSelected needs the style to be selected again.
            if (dataContext.IsSelected)
            {
                return this.SelectedCalibrationStyle;
            }
            else
            {
                return this.CalibrationStyle;
            }
        }
    }
}
