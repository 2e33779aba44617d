using System;
using System.Windows;

namespace WelraDex
{
    /// <summary>
    /// The message boxes WelraDex shows to the user.
    /// </summary>
    public static class PMMessages
    {
        private const string CAPTION = Constants.PLUGIN_NAME;
        private const string DEFAULT_ERROR_MESSAGE = "An unexpected error occurred. Please try again or contact support if the issue persists.";

        /// <summary>
        /// Shows an error message.
        /// </summary>
        public static MessageBoxResult ShowErrorMessage(string message, MessageBoxButton buttons = MessageBoxButton.OK)
        {
            return MessageBox.Show(message, CAPTION, buttons, MessageBoxImage.Error);
        }

        /// <summary>
        /// Logs the exception and shows an error message.
        /// </summary>
        public static MessageBoxResult ShowErrorMessage(Exception e, string message, MessageBoxButton buttons)
        {
            Logger.Log(e, Logger.Type.ERROR);
            return ShowErrorMessage(message, buttons);
        }

        /// <summary>
        /// Shows the message of an import error, when it was given one.
        /// </summary>
        public static MessageBoxResult ShowErrorMessage(ImportErrorException e)
        {
            if (!e.HasMessage) return MessageBoxResult.None;
            return ShowErrorMessage(e.Message);
        }

        /// <summary>
        /// Shows a general error message.
        /// </summary>
        public static MessageBoxResult ShowErrorMessage()
        {
            return ShowErrorMessage(DEFAULT_ERROR_MESSAGE);
        }

        /// <summary>
        /// Shows a warning.
        /// </summary>
        public static MessageBoxResult ShowWarning(string message, MessageBoxButton buttons = MessageBoxButton.OK)
        {
            return MessageBox.Show(message, CAPTION, buttons, MessageBoxImage.Warning);
        }

        /// <summary>
        /// Shows an information message.
        /// </summary>
        public static MessageBoxResult ShowInfo(string message, MessageBoxButton buttons)
        {
            return MessageBox.Show(message, CAPTION, buttons, MessageBoxImage.Information);
        }

        /// <summary>
        /// Shows that an operation succeeded.
        /// </summary>
        public static MessageBoxResult ShowSuccess(string message)
        {
            return MessageBox.Show(message, CAPTION, MessageBoxButton.OK, MessageBoxImage.Information);
        }
    }
}
