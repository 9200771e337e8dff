using System;
using System.Collections.Generic;
using System.Threading;
using RalnoRa.Interfaces;
using RalnoRa.Utils;

namespace RalnoRa.Framework
{
    /// <summary>
    /// Static front for dialogs and notifications. Every call goes to the pluggable Dispatcher;
    /// with none set, each call returns a neutral fallback (MessageResult.None, false, null or an
    /// empty string) instead of throwing.
    /// </summary>
    public static class MessageDispatcher
    {
        /// <summary>
        /// Stays null until a host assigns Dispatcher, so every member checks it before use.
        /// </summary>
        private static IMessageDispatcher _dispatcher;

        /// <summary>
        /// Gets or sets the dispatcher.
        /// </summary>
        /// <value>The dispatcher.</value>
        public static IMessageDispatcher Dispatcher
        {
            get { return _dispatcher; }
            set { _dispatcher = value; }
        }

        /// <summary>
        /// Displays a messagebox that has a message and that returns a result.
        /// </summary>
        /// <param name="messageBoxText">A System.String that specifies the text to display.</param>
        /// <returns>A System.Windows.MessageBoxResult value that specifies which message box button is clicked by the user.</returns>
        public static MessageResult Show(string messageBoxText)
        {
            if (_dispatcher != null)
                return _dispatcher.Show(messageBoxText);

            // With no dispatcher nothing is shown, so callers must treat None as "no answer" and
            // not as a button press.
            return MessageResult.None;
        }

        /// <summary>
        /// Displays a messagebox that has a message and title bar caption; and that returns a result.
        /// </summary>
        /// <param name="messageBoxText">A System.String that specifies the text to display.</param>
        /// <param name="caption">A System.String that specifies the text to display in the title bar of the message box.</param>
        /// <returns>A System.Windows.MessageBoxResult value that specifies which message box button is clicked by the user.</returns>
        public static MessageResult Show(string messageBoxText, string caption)
        {
            if (_dispatcher != null)
                return _dispatcher.Show(messageBoxText, caption);

            return MessageResult.None;
        }

        /// <summary>
        /// Displays a messagebox that has a message, title bar caption, and button; and that returns a result.
        /// </summary>
        /// <param name="messageBoxText">A System.String that specifies the text to display.</param>
        /// <param name="caption">A System.String that specifies the text to display in the title bar of the message box.</param>
        /// <param name="button">A System.Windows.MessageBoxButton value that specifies the buttons to display in the message box.</param>
        /// <returns>A System.Windows.MessageBoxResult value that specifies which message box button is clicked by the user.</returns>
        public static MessageResult Show(string messageBoxText, string caption, MessageButton button)
        {
            if (_dispatcher != null)
                return _dispatcher.Show(messageBoxText, caption, button);

            return MessageResult.None;
        }

        /// <summary>
        /// Displays a messagebox that has a message, title bar caption, button, and image; and that returns a result.
        /// </summary>
        /// <param name="messageBoxText">A System.String that specifies the text to display.</param>
        /// <param name="caption">A System.String that specifies the text to display in the title bar of the message box.</param>
        /// <param name="button">A System.Windows.MessageBoxButton value that specifies the buttons to display in the message box.</param>
        /// <param name="image">A System.Windows.MessageBoxImage value that specifies the icon to display in the message box. This icon also determines the sound that is used when the messagebox is displayed.</param>
        /// <returns>A System.Windows.MessageBoxResult value that specifies which message box button is clicked by the user.</returns>
        public static MessageResult Show(string messageBoxText, string caption, MessageButton button, MessageImage image)
        {
            if (_dispatcher != null)
                return _dispatcher.Show(messageBoxText, caption, button, image);

            return MessageResult.None;
        }

        /// <summary>
        /// Displays a messagebox in front of the specified window. The messagebox displays a message, title bar caption, button, and icon; and it returns a result.
        /// </summary>
        /// <param name="messageBoxText">A System.String that specifies the text to display.</param>
        /// <param name="caption">A System.String that specifies the text to display in the title bar of the message box.</param>
        /// <param name="button">A System.Windows.MessageBoxButton value that specifies the buttons to display in the message box.</param>
        /// <param name="icon">A System.Windows.MessageBoxImage value that specifies the icon to display in the message box. This icon also determines the sound that is used when the messagebox is displayed.</param>
        /// <param name="defaultResult">A System.Windows.MessageBoxResult value that specifies the default result of the messagebox.</param>
        /// <returns>A System.Windows.MessageBoxResult value that specifies which message box button is clicked by the user.</returns>
        public static MessageResult Show(string messageBoxText, string caption, MessageButton button, MessageImage icon, MessageResult defaultResult)
        {
            if (_dispatcher != null)
                return _dispatcher.Show(messageBoxText, caption, button, icon, defaultResult);

            return MessageResult.None;
        }

        /// <summary>
        /// Espone un oggetto di tipo MessageDialog
        /// </summary>
        /// <param name="messageBoxText">A System.String that specifies the text to display.</param>
        /// <param name="caption">A System.String that specifies the text to display in the title bar of the message box.</param>
        /// <param name="button">A System.Windows.MessageBoxButton value that specifies the buttons to display in the message box.</param>
        /// <param name="icon">A System.Windows.MessageBoxImage value that specifies the icon to display in the message box. This icon also determines the sound that is used when the messagebox is displayed.</param>
        /// <param name="defaultResult">A System.Windows.MessageBoxResult value that specifies the default result of the messagebox.</param>
        /// <returns></returns>
        public static MessageResult ShowWin8Style(string messageBoxText, string caption, MessageButton button, MessageImage icon, MessageResult defaultResult)
        {
            if (_dispatcher != null)
                return _dispatcher.ShowWin8Style(messageBoxText, caption, button, icon, defaultResult);

            return MessageResult.None;
        }

        /// <summary>
        /// The Success icon is always used here, so this message is also subject to the user's
        /// ShowInfoMessages preference.
        /// </summary>
        public static void ViewMessage(string title, string description)
        {
            if (_dispatcher != null)
                ViewMessage(ViewMessageImage.Success, title, description);
        }

        /// <summary>
        /// Displays a viewmessage in front of the specified window. The viewmessage displays a title and description.
        /// </summary>
        /// <param name="icon">A ViewMessageImage value that specifies the icon to display in the message. This icon can be Error, Info, Success, Warning.</param>
        /// <param name="title">A System.String that specifies the text to display in the title bar of the message box.</param>
        /// <param name="description">A System.String that specifies the text to display.</param>
        public static void ViewMessage(ViewMessageImage icon, string title, string description)
        {
            // Success messages count as informational and are shown only when the current user,
            // their preferences and ShowInfoMessages are all present and set. Error, Info and
            // Warning always go through.
            if (icon == ViewMessageImage.Success)
            {
                // A missing user or missing preferences suppresses the message instead of
                // throwing.
                if (_dispatcher != null && SystemSettings.CurrentUser != null && SystemSettings.CurrentUser.Preferences != null && SystemSettings.CurrentUser.Preferences.ShowInfoMessages)
                    _dispatcher.ViewMessage(icon, title, description);
            }
            else
            {
                if(_dispatcher != null)
                    _dispatcher.ViewMessage(icon, title, description);
            }
        }

        /// <summary>
        /// Displays a viewmessage in front of the specified window. The viewmessage displays a title and description.
        /// </summary>
        /// <param name="icon">A ViewMessageImage value that specifies the icon to display in the message. This icon can be Error, Info, Success, Warning.</param>
        /// <param name="title">A System.String that specifies the text to display in the title bar of the message box.</param>
        /// <param name="description">A System.String that specifies the text to display.</param>
        public static void ViewMessage(string title, string description, string hyperLink, DelegateCommand<CommandParameter> delegateCommand, ViewMessageImage icon)
        {
            if(_dispatcher != null)
                _dispatcher.ViewMessage(title, description, hyperLink, delegateCommand, icon);
        }     

        /// <summary>
        /// Displays a user controll to validate the password in front of the application window.
        /// </summary>
        /// <param name="title">User title.</param>
        /// <param name="description">User description.</param>
        /// <param name="password">Valid password to match entered user password</param>
        /// <returns></returns>
        public static bool ValidateFunctionPassword(string title, string description, string password)
        {
            return ValidateFunctionPassword(title, description, password, true, false);
        }

        /// <summary>
        /// Displays a user controll to validate the password in front of the application window.
        /// </summary>
        /// <param name="title">User title.</param>
        /// <param name="description">User description.</param>
        /// <param name="password">Valid password to match entered user password</param>
        /// <param name="usePasswordBox">true to use PasswordBox othwerwise false to use  TextBox.</param>
        /// <returns></returns>
        public static bool ValidateFunctionPassword(string title, string description, string password, bool usePasswordBox)
        {
            return ValidateFunctionPassword(title, description, password, usePasswordBox, false);
        }

        /// <summary>
        /// Displays a user controll to validate the password in front of the application window.
        /// </summary>
        /// <param name="title">User title.</param>
        /// <param name="description">User description.</param>
        /// <param name="password">Valid password to match entered user password</param>
        /// <param name="usePasswordBox">true to use PasswordBox othwerwise false to use TextBox.</param>
        /// <param name="useHash">true to compare the hash of the entered string otherwise false to compare the two passwords as is.</param>
        /// <returns></returns>
        public static bool ValidateFunctionPassword(string title, string description, string password, bool usePasswordBox, bool useHash)
        {
            if (_dispatcher != null)
                return _dispatcher.ValidateFunctionPassword(title, description, password, usePasswordBox, useHash);

            // No dispatcher means no prompt, so validation fails closed and returns false.
            return false;
        }

        /// <summary>
        /// ritorna la password inserita dall'utente
        /// </summary>
        /// <param name="title">User title.</param>
        /// <param name="description">User description.</param>
        /// <returns></returns>
        public static string ValidatePassword(string title, string description)
        {
            if (_dispatcher != null)
                return _dispatcher.ValidatePassword(title, description);

            // An empty string is returned when no prompt could be shown, so it cannot be told
            // apart from an empty entry.
            return "";
        }
        /// <summary>
        /// Displays a messagebox in front of the specified window. The messagebox displays a message, title bar caption,  
        /// button, and icon, with a ListView with details.
        /// </summary>
        /// <typeparam name="T">Type of the element to display in the ListView</typeparam>
        /// <param name="messageBoxText">A System.String that specifies the text to display.</param>
        /// <param name="caption">A System.String that specifies the text to display in the title bar of the message box.</param>
        /// <param name="listDetails">A List<T> that specifies the detail to show in the ListView</typeparam></param>
        /// <param name="columns">A List<Column> that specifies the columns information for the entities to show in the ListView</typeparam></param>
        /// <param name="button">A System.Windows.MessageBoxButton value that specifies the buttons to display in the message box.</param>
        /// <param name="icon">A System.Windows.MessageBoxImage value that specifies the icon to display in the message box. This icon also determines the sound that is used when the messagebox is displayed.</param>
        /// <param name="isExpanded">A bool value that specifies whether or not the messagebox should be expanded at start.</param>
        /// <returns></returns>
        public static MessageResult ShowMessageList<T>(string messageBoxText, string caption, List<T> listDetails, System.Collections.ObjectModel.ObservableCollection<Column> columns, MessageButton button, ViewMessageImage icon, bool isExpanded = false)
        {
            if (_dispatcher != null)
                return _dispatcher.ShowMessageList<T>(messageBoxText, caption, listDetails, columns, button, icon, isExpanded);

            return MessageResult.None;
        }

        /// <summary>
        /// Displays a messagebox in front of the specified window. The messagebox displays a message, title bar caption,  
        /// button, and icon, with a ListView with details.
        /// </summary>
        /// <typeparam name="T">Type of the element to display in the ListView</typeparam>
        /// <param name="messageBoxText">A System.String that specifies the text to display.</param>
        /// <param name="caption">A System.String that specifies the text to display in the title bar of the message box.</param>
        /// <param name="listDetails">A List<T> that specifies the detail to show in the ListView</typeparam></param>
        /// <param name="button">A System.Windows.MessageBoxButton value that specifies the buttons to display in the message box.</param>
        /// <param name="icon">A System.Windows.MessageBoxImage value that specifies the icon to display in the message box. This icon also determines the sound that is used when the messagebox is displayed.</param>
        /// <returns></returns>
        public static MessageResult ShowMessageList<T>(string messageBoxText, string caption, List<T> listDetails, MessageButton button, ViewMessageImage icon)
        {
            // The cast to the collection type picks the overload that takes columns. A bare null
            // here would be ambiguous.
            if (_dispatcher != null)
                return _dispatcher.ShowMessageList<T>(messageBoxText, caption, listDetails, (System.Collections.ObjectModel.ObservableCollection<Column>)null, button, icon, false);

            return MessageResult.None;
        }

        /// <summary>
        /// Displays a messagebox in front of the specified window. The messagebox displays a message, title bar caption,  
        /// button, and icon, with a ListView with details.
        /// </summary>
        /// <typeparam name="T">Type of the element to display in the ListView</typeparam>
        /// <param name="messageBoxText">A System.String that specifies the text to display.</param>
        /// <param name="caption">A System.String that specifies the text to display in the title bar of the message box.</param>
        /// <param name="listDetails">A List<T> that specifies the detail to show in the ListView</typeparam></param>
        /// <returns></returns>
        public static MessageResult ShowMessageList<T>(string messageBoxText, string caption, List<T> listDetails)
        {
            if (_dispatcher != null)
                return _dispatcher.ShowMessageList<T>(messageBoxText, caption, listDetails);

            return MessageResult.None;
        }

        /// <summary>
        ///  Metodo per mostrare un messaggio con opzioni selezionabili.
        /// </summary>
        /// <param name="allowCancel">Indica se premendo su ESC si vuole generare un evento a cui l'utente è in ascolto.</param>
        /// <param name="title">Titolo principale del messaggio.</param>
        /// <param name="caption">Titolo secondario del messaggio.</param>
        /// <param name="message">Messaggio principale.</param>
        /// <param name="options">Liste delle opzioni selezionabili.</param>
        /// <param name="selected">Opzione selezionata di base.</param>
        /// <returns></returns>
        public static MessageOption ShowOptionsMessage(bool allowCancel, string title, string caption, string message, List<MessageOption> options, MessageOption selected = null)
        {
            if (_dispatcher != null)
                return _dispatcher.ShowOptionsMessage(allowCancel, title, caption, message, options, selected);

            // Null means either no dispatcher or no choice was made. Callers must handle both the
            // same way.
            return null;
        }

        /// <summary>
        /// Metodo per mostrare un messaggio con opzioni selezionabili con possibilità di scelta multipla.
        /// </summary>
        /// <param name="allowCancel">Indica se premendo su ESC si vuole generare un evento a cui l'utente è in ascolto.</param>
        /// <param name="title">Titolo principale del messaggio.</param>
        /// <param name="caption">Titolo secondario del messaggio.</param>
        /// <param name="options">Liste delle opzioni selezionabili.</param>
        /// <returns></returns>
        public static List<MessageMultipleOption> ShowMultipleOptionsMessage(bool allowCancel, string title, string caption, List<MessageMultipleOption> options)
        {
            if (_dispatcher != null)
                return _dispatcher.ShowMultipleOptionsMessage(allowCancel, title, caption, options);

            return null;
        }

        /// <summary>
        /// The returned source controls the waiting dialog. It is null when no dispatcher is set,
        /// so callers must null-check it before cancelling.
        /// </summary>
        public static CancellationTokenSource ShowWaitingDialog(string caption = null, bool topmost = true)
        {
            if (_dispatcher != null)
            {
                return _dispatcher.ShowWaitingDialog( caption, topmost);
            }
            return null;
        }

        public static CancellationTokenSource ShowWaitingDialogWithCancelOp(Action cancelOperation, string caption = null, bool topmost = true)
        {
            // Only dispatchers that also implement IExtendedWaitingDialog support a cancel
            // callback. For any other dispatcher, including none, this returns null and shows
            // nothing.
            if (_dispatcher is IExtendedWaitingDialog extendedDialog)
            {
                return extendedDialog.ShowWithCancellationAction(cancelOperation, caption, topmost);
            }

            return null;
        }

        /// <summary>
        /// Displays a user control to request input data (Form).
        /// Supported data types:
        /// 1. string
        /// 2. password (string)
        /// 3. bool (checkbox)
        /// 4. int
        /// 5. float
        /// 6. decimal
        /// 7. PickupEntity (picker). Picker types are in <see cref="PickerIds"/> and enumerated in <see cref="PickersType"/>
        /// </summary>
        public static bool RequestData(string title, params BaseRequestItem[] values)
        {
            // A width and height of 0 are passed, leaving the size up to the dispatcher.
            if (_dispatcher != null)
                return _dispatcher.RequestData(title, 0, 0, values);

            return false;
        }

        /// <summary>
        /// Displays a user control to request input data (Form).
        /// Supported data types:
        /// 1. string
        /// 2. password (string)
        /// 3. bool (checkbox)
        /// 4. int
        /// 5. decimal
        /// 6. float
        /// 7. PickupEntity (picker). Picker types are in <see cref="PickerIds"/> and enumerated in <see cref="PickersType"/>       
        /// </summary>
        public static bool RequestData(string title, int width, int height, params BaseRequestItem[] values)
        {
            if (_dispatcher != null)
                return _dispatcher.RequestData(title, width, height, values);

            return false;
        }

        public static T FindEntity<T>(List<T> list, List<Column> columns = null, string title = null) where T: class
        {
            if (_dispatcher != null)
                return _dispatcher.FindEntity(list, columns, title);

            return null;
        }

        public static string ShowSaveFile(string folderPath, string fileName, string ext)
        {
            if (_dispatcher != null)
                return _dispatcher.ShowSaveFile(folderPath, fileName, ext);

            return null;
        }

        /// <summary>
        /// Notifications go to NotificationManager, not the dispatcher, so they work even when no
        /// dispatcher is set.
        /// </summary>
        public static void Notify(string title, string message, MessageImage image, NotificationTarget target = NotificationTarget.Terminal, int targetValue = 0)
        {
            var notification = new TextNotification(title, message, image);
            // Target is applied only when targetValue is positive. With 0 or a negative value, the
            // notification keeps its default target and the target argument is ignored.
            if (targetValue > 0)
            {
                notification.Target = target;
                notification.TargetValue = targetValue;
            }

            NotificationManager.Notify(notification);
        }

        /// <summary>
        /// Like the other members, this one does nothing when no dispatcher is set.
        /// </summary>
        public static void Invoke(Action action)
        {
            if (_dispatcher != null)
                _dispatcher.Invoke(action); 
        }
    }
}
