/*
 * UI messaging contract. It covers message boxes with progressively longer overloads, Win8-style
 * boxes, view messages, password prompts, and list and option pickers. It also covers a waiting
 * dialog, data requests, entity lookup, a save-file prompt, and Invoke for running an Action.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using RalnoRa.Utils;

namespace RalnoRa.Framework
{
    public interface IMessageDispatcher
    {
        /// <summary>
        /// The shorter Show overloads leave the caption, buttons, icon and default result to the
        /// implementation.
        /// </summary>
        MessageResult Show(string messageBoxText);
        MessageResult Show(string messageBoxText, string caption);
        MessageResult Show(string messageBoxText, string caption, MessageButton button);
        MessageResult Show(string messageBoxText, string caption, MessageButton button, MessageImage icon);
        MessageResult Show(string messageBoxText, string caption, MessageButton button, MessageImage icon, MessageResult defaultResult);
        MessageResult ShowWin8Style(string messageBoxText, string caption, MessageButton button, MessageImage icon, MessageResult defaultResult);
        void ViewMessage(string title, string description);
        void ViewMessage(ViewMessageImage icon, string title, string description);
        void ViewMessage(string title, string description, string hyperLink, DelegateCommand<CommandParameter> delegateCommand, ViewMessageImage icon);
        /// <summary>
        /// Returns a Boolean verdict on the password, whereas ValidatePassword returns a string.
        /// </summary>
        Boolean ValidateFunctionPassword(string title, string description, string password, bool usePasswordBox);
        Boolean ValidateFunctionPassword(string title, string description, string password, bool usePasswordBox, bool useHash);
        string ValidatePassword(string title, string description);
        /// <summary>
        /// columns describe how the list items are displayed; isExpanded defaults to false.
        /// </summary>
        MessageResult ShowMessageList<T>(string messageBoxText, String caption, List<T> listDetails, System.Collections.ObjectModel.ObservableCollection<Column> columns, MessageButton button, ViewMessageImage icon, bool isExpanded = false);
        MessageResult ShowMessageList<T>(string messageBoxText, String caption, List<T> listDetails);
        /// <summary>
        /// The selected parameter is optional and defaults to null.
        /// </summary>
        MessageOption ShowOptionsMessage(bool allowCancel, string title, string caption, string message, List<MessageOption> options, MessageOption selected = null);
        List<MessageMultipleOption> ShowMultipleOptionsMessage(bool allowCancel, string title, string caption, List<MessageMultipleOption> options);
        /// <summary>
        /// Returns a CancellationTokenSource that the caller keeps; caption defaults to null and
        /// topmost to true.
        /// </summary>
        CancellationTokenSource ShowWaitingDialog(string caption = null, Boolean topmost = true);
        /// <summary>
        /// With params, callers can pass any number of BaseRequestItem values; the result is a
        /// Boolean.
        /// </summary>
        Boolean RequestData(string title, int width, int height, params BaseRequestItem[] values);
        /// <summary>
        /// T must be a reference type, so null is a possible result; columns and title are
        /// optional.
        /// </summary>
        T FindEntity<T>(List<T> list, List<Column> columns = null, string title = null) where T : class;
        string ShowSaveFile(string folderPath, string fileName, string ext);
        void Invoke(Action action);
    }
}
