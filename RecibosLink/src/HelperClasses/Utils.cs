/*
 * Holds small static UI helpers; its one method shows a WPF message box, with an OK button and no
 * icon by default.
 */
using System.Windows;
using RecibosLink.Properties;

namespace RecibosLink.HelperClasses
{
    public static class Utils
    {
        /// <summary>A message box titled with the application name.</summary>
        public static MessageBoxResult ShowMessage(string message, MessageBoxButton button = MessageBoxButton.OK, MessageBoxImage image = MessageBoxImage.None) =>
            MessageBox.Show(message, Resources.ApplicationName, button, image);
    }
}
