using System.Windows.Forms;

namespace WelraDex
{
    /// <summary>
    /// Shows the progress of an import in one ProgressBar window, opened on the first report and
    /// kept until Close().
    /// </summary>
    public static class ProgressHelper
    {
        private static ProgressBar window;

        /// <summary>
        /// Starts a bar of the progress window, opening the window if needed.
        /// </summary>
        /// <param name="title">The window title; null keeps the current one.</param>
        /// <param name="format">The bar's label, filled with the number done ({0}) and the total ({1}).</param>
        /// <param name="total">How many steps the bar counts; null for a running (marquee) bar.</param>
        /// <param name="preference">The bar to start.</param>
        public static void ShowProgress(string title, string format, double? total, ProgressBar.Preference preference = ProgressBar.Preference.Main)
        {
            if (window == null)
            {
                window = new ProgressBar();
                window.Show();
            }
            if (title != null) window.Text = title;
            window.SetProgress(preference, format, total);
            Application.DoEvents();
        }

        /// <summary>
        /// Counts one more step done on a bar.
        /// </summary>
        public static void Increment(ProgressBar.Preference preference)
        {
            if (window == null) return;
            window.Increment(preference);
            Application.DoEvents();
        }

        /// <summary>
        /// Zeroes both bars.
        /// </summary>
        public static void Reset()
        {
            if (window == null) return;
            window.Reset();
            Application.DoEvents();
        }

        /// <summary>
        /// Closes the progress window.
        /// </summary>
        public static void Close()
        {
            if (window == null) return;
            window.Close();
            window = null;
        }
    }
}
