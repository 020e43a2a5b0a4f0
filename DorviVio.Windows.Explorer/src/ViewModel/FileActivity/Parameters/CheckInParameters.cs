/*
 * Carries check-in notes and a check-out flag on top of the base file activity item parameters.
 */
using DorviVio.Windows.FileActivity.ViewModel.FileActivity.Parameters;

namespace DorviVio.Windows.Explorer.ViewModel.FileActivity.Parameters
{
    public class CheckInParameters : FileActivityItemParameters
    {
        /// <summary>
        /// Check in notes
        /// </summary>
        public string Notes { get; set; }

        /// <summary>
        /// Stays false unless a caller sets it, like any unset bool property.
        /// </summary>
        public bool RetainCheckOut { get; set; }
    }
}
