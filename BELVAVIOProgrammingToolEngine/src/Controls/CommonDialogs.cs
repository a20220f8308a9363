/*
 * Static helpers that show standard message boxes of four kinds: error, information, warning and
 * confirmation. Each Show method formats the message with string.Format and its args, takes the
 * title from the string resources, and fixes the icon for its kind. Each ShowLocalized method
 * first looks up the message template by resource ID, then delegates to the matching Show method.
 * Overloads without a button argument default to OK, except confirmation, which defaults to Yes
 * and No.
 */
using System.Windows;

namespace SequenceTool.Controls
{
    public class CommonDialogs
    {
        public static MessageBoxResult ShowError(string message, params string[] args)
        {
            return ShowError(message, MessageBoxButton.OK, args);
        }

        public static MessageBoxResult ShowError(string message, MessageBoxButton button, params string[] args)
        {
            // Titles are looked up in the current UI culture's resources on every call, so they
            // follow language changes.
            string title = Strings.ResourceManager.GetString("Control_CommonDialogs_ErrorTitle");
            MessageBoxImage icon = MessageBoxImage.Exclamation;

            // Placeholders in the message must have matching args: a {1} with a single arg throws
            // FormatException, and literal braces must be doubled.
            return MessageBox.Show(string.Format(message, args), title, button, icon);
        }

        public static MessageBoxResult ShowInformation(string message, params string[] args)
        {
            return ShowInformation(message, MessageBoxButton.OK, args);
        }

        public static MessageBoxResult ShowInformation(string message, MessageBoxButton button, params string[] args)
        {
            string title = Strings.ResourceManager.GetString("Control_CommonDialogs_InformationTitle");
            MessageBoxImage icon = MessageBoxImage.Asterisk;

            return MessageBox.Show(string.Format(message, args), title, button, icon);
        }

        public static MessageBoxResult ShowWarning(string message, params string[] args)
        {
            return ShowWarning(message, MessageBoxButton.OK, args);
        }

        public static MessageBoxResult ShowWarning(string message, MessageBoxButton button, params string[] args)
        {
            string title = Strings.ResourceManager.GetString("Control_CommonDialogs_WarningTitle");
            MessageBoxImage icon = MessageBoxImage.Warning;

            return MessageBox.Show(string.Format(message, args), title, button, icon);
        }

        public static MessageBoxResult ShowConfirmation(string message, params string[] args)
        {
            return ShowConfirmation(message, MessageBoxButton.YesNo, args);
        }

        public static MessageBoxResult ShowConfirmation(string message, MessageBoxButton button, params string[] args)
        {
            // The returned MessageBoxResult, such as Yes or No, is the caller's only way to read
            // the user's choice.
            string title = Strings.ResourceManager.GetString("Control_CommonDialogs_ConfirmTitle");
            MessageBoxImage icon = MessageBoxImage.Question;

            return MessageBox.Show(string.Format(message, args), title, button, icon);
        }

        public static MessageBoxResult ShowLocalizedError(string stringID, params string[] args)
        {
            return ShowLocalizedError(stringID, MessageBoxButton.OK, args);
        }

        public static MessageBoxResult ShowLocalizedError(string stringID, MessageBoxButton button, params string[] args)
        {
            // If the resource ID is not found, GetString returns null and string.Format then
            // throws ArgumentNullException.
            return ShowError(Strings.ResourceManager.GetString(stringID), button, args);
        }

        public static MessageBoxResult ShowLocalizedInformation(string stringID, params string[] args)
        {
            return ShowLocalizedInformation(stringID, MessageBoxButton.OK, args);
        }

        public static MessageBoxResult ShowLocalizedInformation(string stringID, MessageBoxButton button, params string[] args)
        {
            return ShowInformation(Strings.ResourceManager.GetString(stringID), button, args);
        }

        public static MessageBoxResult ShowLocalizedWarning(string stringID, params string[] args)
        {
            return ShowLocalizedWarning(stringID, MessageBoxButton.OK, args);
        }

        public static MessageBoxResult ShowLocalizedWarning(string stringID, MessageBoxButton button, params string[] args)
        {
            return ShowWarning(Strings.ResourceManager.GetString(stringID), button, args);
        }

        /// <summary>
        /// Takes no format arguments, so the referenced template must contain no placeholders; it
        /// always shows Yes and No buttons.
        /// </summary>
        public static MessageBoxResult ShowLocalizedConfirmation(string stringID)
        {
            return ShowLocalizedConfirmation(stringID, MessageBoxButton.YesNo, new string[] { });
        }

        public static MessageBoxResult ShowLocalizedConfirmation(string stringID, MessageBoxButton button, params string[] args)
        {
            return ShowConfirmation(Strings.ResourceManager.GetString(stringID), button, args);
        }
    }
}
