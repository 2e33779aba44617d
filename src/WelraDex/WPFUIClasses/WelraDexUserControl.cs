using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace WelraDex
{
    /// <summary>
    /// Base of the import settings controls: saves the settings and, when opened for an import, runs it.
    /// </summary>
    public class WelraDexUserControl : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// The import to run after the settings are saved; null when the settings are only edited.
        /// </summary>
        protected Action callback;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Tells the bindings that a property changed.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Checks the entered values before they are saved; shows what is wrong and answers false.
        /// </summary>
        protected virtual bool Validate()
        {
            return true;
        }

        /// <summary>
        /// Writes the entered values to the settings.
        /// </summary>
        protected virtual void OnSave(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// The Save button: validates and saves the settings, closes the window, then runs the import if there is one.
        /// </summary>
        protected void SaveSettings(object sender, RoutedEventArgs e)
        {
            if (!Validate()) return;

            OnSave(sender, e);
            Window.GetWindow(this)?.Close();
            callback?.Invoke();
        }

        /// <summary>
        /// Selects the text of a text box when it gets the focus.
        /// </summary>
        protected void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            GF.TextBox_GotFocus(sender, e);
        }

        /// <summary>
        /// Checks that every length is above 0; otherwise shows the message and answers false.
        /// </summary>
        protected bool IsValidLengths(List<double> lengths, string message)
        {
            if (lengths.All(length => length > 0)) return true;

            PMMessages.ShowErrorMessage(message, MessageBoxButton.OK);
            return false;
        }
    }
}
