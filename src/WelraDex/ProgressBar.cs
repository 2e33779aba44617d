using System;
using System.Drawing;
using System.Windows.Forms;

namespace WelraDex
{
    /// <summary>
    /// A small window with a main and a sub progress bar, each with a label. Shown by ProgressHelper.
    /// </summary>
    public class ProgressBar : Form
    {
        /// <summary>
        /// Which of the two bars a progress report is for.
        /// </summary>
        public enum Preference { Main, Sub }

        private readonly Bar main;
        private readonly Bar sub;

        public ProgressBar()
        {
            Text = Constants.PLUGIN_NAME;
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            ControlBox = false;
            ShowInTaskbar = false;
            TopMost = true;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(400, 116);

            main = new Bar(this, 10);
            sub = new Bar(this, 62);
        }

        /// <summary>
        /// Starts a bar anew: none done of total (a running marquee when total is null).
        /// The format is filled with the number done ({0}) and the total ({1}).
        /// </summary>
        public void SetProgress(Preference preference, string format, double? total)
        {
            Get(preference).Start(format, total);
        }

        /// <summary>
        /// Counts one more done on a bar.
        /// </summary>
        public void Increment(Preference preference)
        {
            Get(preference).Increment();
        }

        /// <summary>
        /// Zeroes both bars.
        /// </summary>
        public void Reset()
        {
            main.Start("", 0);
            sub.Start("", 0);
        }

        private Bar Get(Preference preference) => preference == Preference.Main ? main : sub;

        /// <summary>
        /// One progress bar with its label.
        /// </summary>
        private class Bar
        {
            private readonly Label label;
            private readonly System.Windows.Forms.ProgressBar bar;
            private string format = "";
            private double? total;
            private int done;

            public Bar(Form form, int top)
            {
                label = new Label { Location = new Point(10, top), Size = new Size(380, 18) };
                bar = new System.Windows.Forms.ProgressBar { Location = new Point(10, top + 20), Size = new Size(380, 20) };
                form.Controls.Add(label);
                form.Controls.Add(bar);
            }

            public void Start(string format, double? total)
            {
                this.format = format ?? "";
                this.total = total;
                done = 0;
                if (total == null)
                {
                    bar.Style = ProgressBarStyle.Marquee;
                }
                else
                {
                    bar.Style = ProgressBarStyle.Continuous;
                    bar.Maximum = (int)total.Value;
                    bar.Value = 0;
                }
                UpdateLabel();
            }

            public void Increment()
            {
                done++;
                if (total != null) bar.Value = Math.Min(done, bar.Maximum);
                UpdateLabel();
            }

            private void UpdateLabel()
            {
                label.Text = string.Format(format, done, total);
            }
        }
    }
}
