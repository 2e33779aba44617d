/*
 * Shows a modal picker listing the dates found for a region, headed by an entry for the most
 * recent date, and returns the user's choice as a string. The combo box is bound through the
 * ValidDates dependency property, with the control as its own data context.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace WelraDex
{
    /// <summary>
    /// Interaction logic for dateselection.xaml
    /// </summary>
    public partial class DateSelection : UserControl
    {

        public static string ShowWindow(IList<string> dates)
        {
            var popup = new DateSelection(dates);
            var window = GF.GetWindow();
            window.Title = "Dates found for this region";
            window.Content = popup;
            window.ShowDialog();
            // Null when the window is closed without pressing confirm.
            return popup.SelectedDate;
        }

        public string SelectedDate { get; private set; }

        public ObservableCollection<string> ValidDates
        {
            get { return (ObservableCollection<string>)GetValue(ValidDatesProperty); }
            set { SetValue(ValidDatesProperty, value); }
        }

        public static readonly DependencyProperty ValidDatesProperty =
           DependencyProperty.Register("ValidDates", typeof(ObservableCollection<string>), typeof(DateSelection));

        DateSelection(IList<string> dates)
        {
            InitializeComponent();

            SelectedDate = null;
            DataContext = this;
            ObservableCollection<string> list = new ObservableCollection<string>();
            list.Add("Use most recent date");
            foreach (var date in dates) list.Add(date);
            ValidDates = list;
        }

        private void ConfirmBtn_Click(object sender, RoutedEventArgs e)
        {
            // Index 0 is the "Use most recent date" entry and becomes today's local date as
            // yyyy-MM-dd; other entries pass through unchanged.
            SelectedDate = DatesCbx.SelectedIndex == 0 ? DateTime.Now.ToString("yyyy-MM-dd") : (string)DatesCbx.SelectedItem;
            Window.GetWindow(this).Close();
        }
    }
}
